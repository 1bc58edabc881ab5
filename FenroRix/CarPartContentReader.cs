/*
 * Rebuilds a CarPart from compiled XNA content by reading its stored values from the ContentReader
 * one after another and setting them on a new instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;

namespace FenroRix
{
    /// <summary>
    /// Handles only CarPart values. Each amount and modifier pair is stored as a double and
    /// narrowed to float when read.
    /// </summary>
    public class CarPartContentReader : ContentTypeReader<CarPart>
    {
        /// <summary>
        /// Fields are read in a fixed order: a string name, an int type, then ten doubles. Changing
        /// this order breaks existing content files.
        /// </summary>
        protected override CarPart Read(ContentReader input, CarPart existingInstance)
        {
            // existingInstance is ignored, so every call returns a new part. The int is cast
            // straight to carPartType, so stored numbers must match that enum's values.
            CarPart part = new CarPart() { 
                name = input.ReadObject<string>(),
                type = (CarPart.carPartType)input.ReadObject<int>(),
                massAmount = (float)input.ReadObject<double>(),
                massModifier = (float)input.ReadObject<double>(),
                powerAmount = (float)input.ReadObject<double>(),
                powerModifier = (float)input.ReadObject<double>(),
                brakesAmount = (float)input.ReadObject<double>(),
                brakesModifier = (float)input.ReadObject<double>(),
                handlingAmount = (float)input.ReadObject<double>(),
                handlingModifier = (float)input.ReadObject<double>(),
                maxSpeedAmount = (float)input.ReadObject<double>(),
                maxSpeedModifier = (float)input.ReadObject<double>()};
            return part;
        }
    }
}
