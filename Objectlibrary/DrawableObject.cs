#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A model, drawn as itself near the camera and as its billboard (tree) far away.
    /// </summary>
    public class DrawableObject
    {
        public GameModel gameModel;
        public Tree tree;
        public bool is3D;

        public DrawableObject(GameModel gm, Texture2D t)
        {
            gameModel = gm;
            Vector3 size = gm.bbMax - gm.bbMin;
            tree = new Tree(new Quad(gm.position, Vector3.Forward, Vector3.Up, size.X, size.Y), t);
        }
    }
}
