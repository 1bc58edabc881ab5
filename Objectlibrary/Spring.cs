#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A wheel's suspension at positionOffset from the car's centre. x is how far it is pressed
    /// in, from 0 up to length; Physics sets it every step.
    /// </summary>
    public class Spring
    {
        public Vector3 positionOffset;
        public float x;
        // The rest length, and so the travel of the wheel.
        public float length = 10;
        float stiffness;
        float damping;
        float previousX;

        public Spring(Vector3 p, float s, float d, float m)
        {
            positionOffset = p;
            stiffness = s;
            damping = d;
        }

        /// <summary>
        /// The push for this step: the compression against the stiffness, plus the damping against
        /// how much it was pressed in since the last step.
        /// </summary>
        public float update()
        {
            float push = stiffness * x + damping * (x - previousX);
            previousX = x;
            return push;
        }

        public void reset()
        {
            x = 0;
            previousX = 0;
        }
    }
}
