/*
 * A flat textured rectangle in 3D, described by a center, normal, up vector, width and height. The
 * constructor derives the four corners and fills four vertices and six indices that make two
 * triangles. setNormal recomputes the corners for a new normal and refills the same arrays.
 * Because Quad is a struct holding array references, copies share one Vertices and one Indexes
 * array, so refilling through one copy changes what every copy sees.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Objectlibrary
{
    public struct Quad
    {
        /// <summary>
        /// Origin is the center of the rectangle, not a corner.
        /// </summary>
        public Vector3 Origin;
        public Vector3 UpperLeft;
        public Vector3 LowerLeft;
        public Vector3 UpperRight;
        public Vector3 LowerRight;
        public Vector3 Normal;
        public Vector3 Up;
        public Vector3 Left;
        public float Width;
        public float Height;
        /// <summary>
        /// A copy of the construction-time origin.
        /// </summary>
        public Vector3 baseOrigin;

        /// <summary>
        /// Stored in the order lower-left, upper-left, lower-right, upper-right, which the indices
        /// rely on.
        /// </summary>
        public VertexPositionNormalTexture[] Vertices;

        public int[] Indexes;

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            Vertices = new VertexPositionNormalTexture[4];
            Indexes = new int[6];

            Origin = origin;
            baseOrigin = origin;
            Normal = normal;
            Up = up;
            Width = width;
            Height = height;

            // Left is not normalized, so corners come out at the given size only when normal and
            // Up are unit length and perpendicular.
            Left = Vector3.Cross(normal, Up);
            // With origin 0, normal (0,0,1), up (0,1,0), width 4 and height 2: Left is (-1,0,0),
            // upper-left (-2,1,0), upper-right (2,1,0), lower-left (-2,-1,0) and lower-right
            // (2,-1,0).
            Vector3 uppercenter = (Up * height / 2) + origin;
            UpperLeft = uppercenter + (Left * width / 2);
            UpperRight = uppercenter - (Left * width / 2);
            LowerLeft = UpperLeft - (Up * height);
            LowerRight = UpperRight - (Up * height);

            FillVertices();
        }

        private void FillVertices()
        {
            Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
            Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
            Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
            Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

            // Provide a normal for each vertex
            for (int i = 0; i < Vertices.Length; i++)
                Vertices[i].Normal = Normal;


            // Set the position and texture coordinate for each vertex
            Vertices[0].Position = LowerLeft;
            // V grows downward, so the upper edge maps to V = 0 and the lower edge to V = 1.
            Vertices[0].TextureCoordinate = textureLowerLeft;
            Vertices[1].Position = UpperLeft;
            Vertices[1].TextureCoordinate = textureUpperLeft;
            Vertices[2].Position = LowerRight;
            Vertices[2].TextureCoordinate = textureLowerRight;
            Vertices[3].Position = UpperRight;
            Vertices[3].TextureCoordinate = textureUpperRight;

            // Set the index buffer for each vertex, using clockwise winding
            Indexes[0] = 0;
            // The triangles 0-1-2 and 2-1-3 share the diagonal from upper-left to lower-right.
            Indexes[1] = 1;
            Indexes[2] = 2;
            Indexes[3] = 2;
            Indexes[4] = 1;
            Indexes[5] = 3;
        }

        /// <summary>
        /// Rebuilds the corners and vertices around the current Origin and Up with the new normal,
        /// as the constructor does; texture coordinates and indices keep their values.
        /// </summary>
        public void setNormal(Vector3 normal)
        {
            Normal = normal;
            // Up is kept as it is, so a new normal that is not perpendicular to it shortens Left
            // and narrows the quad.
            Left = Vector3.Cross(normal, Up);
            Vector3 uppercenter = (Up * Height / 2) + Origin;
            UpperLeft = uppercenter + (Left * Width / 2);
            UpperRight = uppercenter - (Left * Width / 2);
            LowerLeft = UpperLeft - (Up * Height);
            LowerRight = UpperRight - (Up * Height);
            
            // The arrays are refilled in place, so a held Vertices reference sees the new
            // positions.
            FillVertices();

            

        }


        


    }
}
