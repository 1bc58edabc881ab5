#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A box spanning min..max around position, turned by orientation.
    /// </summary>
    public class OoBoundingBox
    {
        Vector3 position;
        Vector3 min;
        Vector3 max;
        // GameModel.updateBB turns it with the model.
        internal Matrix orientation;

        public OoBoundingBox(Vector3 p, Vector3 mi, Vector3 ma, Matrix o)
        {
            position = p;
            min = mi;
            max = ma;
            orientation = o;
        }

        public Vector3 getPosition() { return position; }
        public Vector3 getMin() { return min; }
        public Vector3 getMax() { return max; }
        public Matrix getOrientation() { return orientation; }
        public void setPosition(Vector3 p) { position = p; }
        public void setMinMax(Vector3 mi, Vector3 ma) { min = mi; max = ma; }

        /// <summary>
        /// Separating axis test: the boxes meet unless one of their face normals, or a cross
        /// product of two of their edges, parts them. Touching counts as meeting.
        /// </summary>
        public bool intersects(OoBoundingBox other)
        {
            Vector3[] axes = { orientation.Right, orientation.Up, orientation.Backward,
                               other.orientation.Right, other.orientation.Up, other.orientation.Backward };
            Vector3 half = (max - min) / 2, otherHalf = (other.max - other.min) / 2;
            // Each box's half sides, as vectors in the world.
            Vector3[] sides = { axes[0] * half.X, axes[1] * half.Y, axes[2] * half.Z,
                                axes[3] * otherHalf.X, axes[4] * otherHalf.Y, axes[5] * otherHalf.Z };
            Vector3 distance = other.getCenter() - getCenter();
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 6 ? axes[i] : Vector3.Cross(axes[(i - 6) / 3], axes[3 + (i - 6) % 3]);
                // Parallel edges give no axis of their own.
                if (axis.LengthSquared() < 1e-6f)
                    continue;
                float reach = 0;
                foreach (Vector3 side in sides)
                    reach += Math.Abs(Vector3.Dot(side, axis));
                if (Math.Abs(Vector3.Dot(distance, axis)) > reach)
                    return false;
            }
            return true;
        }

        Vector3 getCenter()
        {
            return position + Vector3.TransformNormal((min + max) / 2, orientation);
        }
    }
}
