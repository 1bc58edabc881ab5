#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// A model placed in the world: where it is, how it faces and moves, and the box that physics
    /// tests it with. Base of Car.
    /// </summary>
    public class GameModel
    {
        public Model model;
        public String name;
        public Vector3 position;
        public Vector3 previousPosition;
        public float mass;
        // One velocity a wheel, four.
        public Vector3[] velocity;
        public Vector3 centerVelocity;
        public float force;
        public Matrix orientation;
        public Matrix modelMatrix;
        // Y is the heading angle.
        public Vector3 facingDirection;
        public Vector3 previousFacingDirection;
        public OoBoundingBox bb;
        public Vector3 bbMin;
        public Vector3 bbMax;
        public Effect effect;
        public AudioEmitter emitter;
        public float alphaLevel;

        public GameModel(Model m, String n, Vector3 p, float ma) : this()
        {
            model = m;
            name = n;
            position = p;
            previousPosition = p;
            mass = ma;

            // The box spans the bounding spheres of all the meshes.
            bbMin = new Vector3(float.MaxValue);
            bbMax = new Vector3(float.MinValue);
            foreach (ModelMesh mesh in m.Meshes)
            {
                bbMin = Vector3.Min(bbMin, mesh.BoundingSphere.Center - new Vector3(mesh.BoundingSphere.Radius));
                bbMax = Vector3.Max(bbMax, mesh.BoundingSphere.Center + new Vector3(mesh.BoundingSphere.Radius));
            }
            bb = new OoBoundingBox(position, bbMin, bbMax, orientation);
        }

        public GameModel(Model m, Vector3 p, float ma) : this(m, "", p, ma)
        {
        }

        /// <summary>
        /// An empty model, for the content readers.
        /// </summary>
        public GameModel()
        {
            velocity = new Vector3[4];
            orientation = Matrix.Identity;
            modelMatrix = Matrix.Identity;
            emitter = new AudioEmitter();
            alphaLevel = 1f;
        }

        public virtual void updatePosition() { }

        /// <summary>
        /// Puts the box where the model is and turns it the way the model faces.
        /// </summary>
        public void updateBB()
        {
            bb.setPosition(position);
            bb.orientation = orientation;
        }

        /// <summary>
        /// Turns the model to face along normal.
        /// </summary>
        public void setNormal(Vector3 normal)
        {
            modelMatrix = Matrix.CreateWorld(Vector3.Zero, normal, Vector3.Up);
        }
    }
}
