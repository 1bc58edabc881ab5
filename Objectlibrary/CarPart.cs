#region Using Statements
using System;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A part fitted in one of a car's slots. Car.updateAttributes adds every Amount to the car's
    /// base values, then multiplies them by every Modifier.
    /// </summary>
    public class CarPart
    {
        public enum carPartType
        {
            ENGINE,
            GEARBOX,
            BRAKES,
            TIRES,
            RIMS
        }

        // One slot a type.
        public static int carPartCount = Enum.GetValues(typeof(carPartType)).Length;

        public String name;
        public carPartType type;
        public float massAmount, massModifier;
        public float powerAmount, powerModifier;
        public float brakesAmount, brakesModifier;
        public float handlingAmount, handlingModifier;
        public float maxSpeedAmount, maxSpeedModifier;
    }
}
