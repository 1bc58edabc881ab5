#region Using Statements
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A billboard: a textured quad that is turned to the camera.
    /// </summary>
    public class Tree
    {
        public Quad quad;
        public Texture2D texture;
        public float alphaLevel;

        public Tree(Quad q, Texture2D t)
        {
            quad = q;
            texture = t;
            alphaLevel = 1f;
        }
    }
}
