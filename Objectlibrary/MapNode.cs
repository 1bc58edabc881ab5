#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A node of the A* search over the map: G is the cost from the root, F adds the distance
    /// left to the target, number counts the steps from the root.
    /// </summary>
    public class MapNode
    {
        public Vector2 position;
        public MapNode parent;
        public int number;
        public float G;
        public float F;
        Vector2 target;

        public MapNode(MapNode p, Vector2 pos, float cost, Vector2 t, Vector2 direction)
        {
            position = pos;
            target = t;
            setParent(p, cost);
        }

        /// <summary>
        /// Links the node to newParent, a step that costs cost, and recomputes G, F and number.
        /// </summary>
        public void setParent(MapNode newParent, float cost)
        {
            parent = newParent;
            number = 0;
            G = cost;
            if (parent != null)
            {
                number = parent.number + 1;
                G += parent.G;
            }
            F = G + (target - position).Length();
        }
    }
}
