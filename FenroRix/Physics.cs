using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objectlibrary;

namespace FenroRix{
    /// <summary>
    /// Moves cars over the terrain with four spring-loaded wheels, resolves box collisions against
    /// activePhysicsList, and does ray picking. A terrain must be added before any update.
    /// </summary>
    class Physics{
        public List<GameModel> activePhysicsList;
        private List<Car> cars;
        private Terrain terrain;
        public float distance;
        public bool boundingSphereCollision;
        public bool triangleCollision;

        // the gravity acceleration is 1G: 9.81 m/s^2
        public float gravity = 9.81f;

        //This is what changes
        public float? collisionDistance = null;
        Vector3 collisionNormal = Vector3.Zero;

        public Physics() {
            activePhysicsList = new List<GameModel>();
            cars = new List<Car>();
            distance = 0f;
        }

        /// <summary>
        /// Adding gamemodel here. The gamemodel will be added into the active list,
        /// which is subject to collision everytime there is a collision-dependent gamemodel moving around.
        /// Simple gamemodel is subject to collisions triggered by the collision-dependent gamemodel.
        /// Simple gamemodel triggers nothing.
        /// </summary>
        /// <param name="gm"></param>
        public void add(GameModel gm) {
            activePhysicsList.Add(gm);
        }

        /// <summary>
        /// Add a car into the active list.
        /// </summary>
        /// <param name="gm"></param>
        public void add(Car gm){
            cars.Add(gm);
        }

        /// <summary>
        /// Add terrain.
        /// </summary>
        /// <param name="t"></param>
        public void add(Terrain t) {
            terrain = t;
        }
        
        /// <summary>
        /// Move car by a chunk of units.
        /// </summary>
        /// <param name="car"></param>
        /// <param name="t"></param>
        public void moveCar(Car car, float t){
            // horizontal direction of the car:
            Vector3 hDirection=new Vector3(car.orientation.Forward.X,0,car.orientation.Forward.Z);

            // new velocity of each wheel
            Vector3[] newVelocity = new Vector3[4];

            // set the vector length to 1.
            hDirection.Normalize();

            // update car position (the time when starting the function)
            updateCarPosition(car);

            // hDirection position after the time has passed and the car is in the rightposition.
            // used for constant velocity motion.
            Vector3 hDirectionPos = new Vector3(car.orientation.Forward.X, 0, car.orientation.Forward.Z);
            hDirectionPos.Normalize();

            car.isOnGround=false;
            for (int i = 0; i < 4; i++) {
                // gravity will always affect Y position.
                newVelocity[i].Y = car.velocity[i].Y + -98.1f * t; 

                // acceleration of any spring
                Vector3 pos= car.position + Vector3.Transform(car.springs[i].positionOffset, car.orientation);

                // coded to check if the tire is touching the ground
                if (pos.Y < terrain.getHeight(pos) + car.springs[i].length)
                {
                    // spring force
                    float FSpring = car.springs[i].update();
                    // repulsive force from spring * constant t
                    newVelocity[i] += FSpring / car.mass * t * car.orientation.Up;

                    // newVHVelocity is the triggering velocity from the spring
                    var newVHVelocity = new Vector3(car.velocity[i].X, 0, car.velocity[i].Z).Length() * hDirectionPos *0.9975f;
                    // Keeps the sign of the horizontal velocity, so a car rolling backwards keeps
                    // moving backwards along its new heading.
                    if (Vector3.Dot(car.velocity[i], hDirection) < 0f) { newVHVelocity *= -1; }
                    // Calculate the effect of drifting on the new velocity vector.
                    if(car.isDrifting){
                        // While drifting, a quarter of the speed follows the heading and three
                        // quarters follows driftingDirection. Both parts are damped by 0.9975.
                        newVHVelocity = newVHVelocity/4;
                        newVHVelocity += new Vector3(car.velocity[i].X, 0, car.velocity[i].Z).Length() * car.driftingDirection *0.9975f*3/4;
                    }
                    
                    // Friction forces affecting velocity:
                    newVelocity[i] += newVHVelocity;

                    // Accelerator on each wheel (force acting on the car)
                    newVelocity[i] += car.force / car.mass * car.orientation.Forward * t;

                    // Velocity control so that the car doesn't accelerate ad infinitum
                    // vector of new velocity (decompose into horizontal plane)
                    var xz = new Vector3(newVelocity[i].X,0,newVelocity[i].Z);
                    // maxSpeed is divided by 0.36 to convert it into internal units. For example,
                    // maxSpeed 36 gives a forward cap of 100, and the reverse cap of maxSpeed/2.16
                    // gives 16.7, one sixth of the forward cap.
                    if (Vector3.Dot(car.velocity[i], hDirectionPos) > 0f && xz.Length() > car.maxSpeed/0.36f){newVelocity[i] = new Vector3(0, newVelocity[i].Y, 0) + (car.maxSpeed/0.36f) * xz / xz.Length();}

                    // to make sure the car doesnt go backwards too fast
                    if (Vector3.Dot(car.velocity[i], hDirectionPos) < 0f && xz.Length() > car.maxSpeed / 2.16f) { newVelocity[i] = new Vector3(0, newVelocity[i].Y, 0) + (car.maxSpeed / 2.16f) * xz / xz.Length(); }

                    // Looks up the terrain color map pixel under the wheel; Z is negated because
                    // the map rows run along negative Z. A green channel below 16 marks dirt. A
                    // position off the map reads the nearest pixel on its edge.
                    if (terrain.mapColors[(int)MathHelper.Clamp(pos.X / terrain.mapScale, 0, terrain.mapWidth - 1) + (int)MathHelper.Clamp(-pos.Z / terrain.mapScale, 0, terrain.mapLength - 1) * terrain.mapWidth].G < 16){
                        // Dirt slowdown grows with speed. At full speed each wheel loses 1/60 of
                        // its horizontal velocity per step.
                        float slowFactor = (car.getSpeed() / car.maxSpeed )/60;    // *** to have slow down when driving on dirt
                        newVelocity[i].X -= newVelocity[i].X * slowFactor;
                        newVelocity[i].Z -= newVelocity[i].Z * slowFactor;
                    }
                    car.isOnGround = true;
                }
                else
                {
                    // in case of air time, need to keep the velocity of the car
                    // while it goes around.
                 
                    if (Vector3.Dot(car.velocity[i], hDirection) > 0f) { 
                        // In the air, horizontal speed is carried over and redirected along the
                        // current heading. Both branches can add when the two heading vectors
                        // differ.
                        newVelocity[i] += new Vector3(car.velocity[i].X, 0, car.velocity[i].Z).Length() * hDirection; }
                    
                    if (Vector3.Dot(car.velocity[i], hDirectionPos) < 0f) { 
                        newVelocity[i] += new Vector3(car.velocity[i].X, 0, car.velocity[i].Z).Length() * hDirection* -1; }

                    // For airtimes
                    car.scores += 10;
                }
            }

            // check the average change of velocities on 4 wheels
            Vector3 v = new Vector3();
            
            for (int i = 0; i < 4; i++) { v += newVelocity[i] / 4.0f; }

            // check collision with door.
            v = checkCollision(car.bb, v * t) / t;

            // reset the velocity.
            car.centerVelocity = Vector3.Zero;
            // Every wheel shares the averaged horizontal velocity, but each keeps its own vertical
            // velocity for the suspension.
            for (int i = 0; i < 4; i++) { car.velocity[i].X = v.X; car.velocity[i].Y = newVelocity[i].Y;
                                          car.velocity[i].Z = v.Z; car.centerVelocity += newVelocity[i]/4.0f; }
            //move car
            car.position += v * t;
            // The speed ratio is 0 to 1 at the forward cap, so this adds up to 5 points per frame.
            car.scores += (int) (car.getSpeed() / ((car.maxSpeed/0.36)) * 5);

            car.wheelRotationAmount += v.Length() * t / car.wheelRadius * 
                Math.Sign(Vector3.Dot(car.centerVelocity, hDirectionPos));

            // Wraps the wheel angle into the range -2π to 2π so the float does not lose precision
            // over long races.
            car.wheelRotationAmount = (float) (car.wheelRotationAmount % (2 * Math.PI));
        }

        /// <summary>
        /// Collision Check:
        /// Check collision with the gamemodels in the physics list
        /// This isnt the best implementation since false collisions could occur if a door is 
        /// placed sideways (on z-axis).
        /// 
        /// This false collision occurs after the door move and the car is still on its way up
        /// Fix: reset the Y_Linear velocity on the car.
        /// </summary>
        /// <param name="bbOrig">the boundingBox</param>
        /// <param name="movingAmount">the movingAmount</param>
        /// <returns></returns>
        public Vector3 checkCollision(OoBoundingBox bbOrig, Vector3 movingAmount) {
            Vector3 t = movingAmount;
            OoBoundingBox bbTemp = new OoBoundingBox(bbOrig.getPosition() + movingAmount, bbOrig.getMin(), bbOrig.getMax(), bbOrig.getOrientation());

            for (int i = 0; i < activePhysicsList.Count; i++) {
                GameModel g = activePhysicsList[i];
                // A barrel the box touches is removed from the list and the move is tripled,
                // giving a speed boost. Only one object is handled per call.
                if (g.name == "Barrel.OBJ" && bbTemp.intersects(g.bb)) {
                    activePhysicsList.RemoveAt(i);
                    return movingAmount*3; 
                }
                // Backs the move off in tenths until the box is clear. After ten steps t is about
                // zero, so the loop stops at most there, without guaranteeing separation.
                while(bbTemp.intersects(g.bb) && t.Length() > movingAmount.Length() / 20){                   
                    t -= movingAmount / 10;
                    bbTemp.setPosition(bbOrig.getPosition() + t);
                }
            }
            return t;
        }


        /// <summary>
        /// Update the Cars position.
        /// </summary>
        /// <param name="gameTime"></param>
        public void updateCars(GameTime gameTime) {

            float t = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Car b in cars) {
                Vector3[] wheelPoints = new Vector3[4];
                moveCar(b, t);

                for (int i = 0; i < 4; i++) {
                    Vector3 pos =  b.position + Vector3.Transform(b.springs[i].positionOffset, b.orientation);
                    float h = terrain.getHeight(pos);
                    if (pos.Y < h)
                    {
                        pos.Y = h;
                        b.velocity[i].Y = Math.Max(0, b.velocity[i].Y);
                    }
                    // Spring compression is the gap the wheel sinks below its rest length, clamped
                    // between 0 and length.
                    b.springs[i].x = MathHelper.Clamp(b.springs[i].length - (pos.Y - h), 0, b.springs[i].length);
                    wheelPoints[i] = pos;
                    wheelPoints[i].Y += b.velocity[i].Y * t;
                }
                // calculating the height position of the car
                b.position.Y = 0;
                for (int i = 0; i < 4; i++) { b.position.Y += wheelPoints[i].Y / 4.0f; }

                // sort the wheel points by height (bubble sort)
                for (int i = 0; i < 4; i++) { for (int j = i; j < 4; j++) { if (wheelPoints[i].Y < wheelPoints[j].Y) { Vector3 temp = wheelPoints[i]; wheelPoints[i] = wheelPoints[j]; wheelPoints[j] = temp; } } }

                // calculate the normal of the plane
                Plane plane = new Plane(wheelPoints[0], wheelPoints[1], wheelPoints[2]);

                // set the normal
                b.orientation.Up = plane.Normal;
                b.orientation.Up.Normalize();// extra care

                // make sure the up vector points upwards.
                if(b.orientation.Up.Y<0){b.orientation.Up = -b.orientation.Up; }

                updateCarPosition(b);
            }
        }

        /// <summary>
        /// Update the game.
        /// </summary>
        /// <param name="gameTime"></param>
        public void update(GameTime gameTime) {
            updateCars(gameTime);
            foreach (GameModel gm in cars) { gm.updateBB(); }
            foreach (GameModel g in activePhysicsList) { g.updateBB(); }
            
        }

        // Re-orthogonalizes the local axes of the car.
        public void updateCarPosition(Car car) {
            // Forward and Right are rebuilt from the new Up so the orientation stays orthonormal.
            // Up must not be parallel to Forward.
            car.orientation.Right = Vector3.Cross(car.orientation.Forward, car.orientation.Up);
            car.orientation.Right = Vector3.Normalize(car.orientation.Right);
            car.orientation.Forward = Vector3.Cross(car.orientation.Up, car.orientation.Right);
            car.orientation.Forward = Vector3.Normalize(car.orientation.Forward);

            // keep the tires and rims aligned with the car body
            for (int i = 0; i < 4; i++) {
                car.tires[i].orientation = car.orientation;
                car.rims[i].orientation = car.orientation;
            }
        }



        /// <summary>
        /// Realtime intersects a model. 
        /// NOTE: It reads all the triangles in the model in real time, 
        /// permanently sucking out all of the CPU speed
        /// can't run "complex" models.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="gm"></param>
        /// <returns></returns>
        public bool RayIntersectsModel(Ray ray,GameModel gm) {
            // The ray we pass into RayIntersectsTriangle must be in the same transform space as the modelInfo.
            // To put it into the same transform space as the modelInfo the ray is in we used an inverse transform matrix
            
            // For this we create the inverse transform matrix by inverting the model bone transform and the model translation
            // if you don't invert you would translate your ray by the same amount that the model is translated to

            Matrix m = Matrix.Invert(gm.modelMatrix * Matrix.CreateTranslation(gm.position));

            ray.Position = Vector3.Transform(ray.Position, m);
            ray.Direction = Vector3.TransformNormal(ray.Direction,m);

            // Once we've transformed the ray we can treat it normally when intersecting object space triangles.
            // However you still may not want to continue becasue calculating the intersection of all the triangles is still CPU expensive
            // That's where the bounding sphere comes in

            // First check if the ray intersects the bounding sphere, if it does then continue to RayIntersectsTriangle if it doesn't
            // then return false.

            Dictionary<String, Object> modelExtra = (Dictionary<String, Object>)gm.model.Tag;
            if (modelExtra == null) { throw new InvalidOperationException("Model.Tag is not set correctly. Make sure your model was built using the custom TrianglePickingProcessor."); }
            // The bounding sphere test rejects cheaply before the loop over all triangles.
            if (((BoundingSphere)modelExtra["BoundingSphere"]).Intersects(ray) == null) { boundingSphereCollision = false; return false; } else { boundingSphereCollision = true; }


                Vector3[] vertices = (Vector3[])modelExtra["Vertices"];

                // So if the ray hit the sphere we then just need to test it against all the triangles in the object space
                // I put the vertices in an array you could also use and indice array and index buffer but this is easier to read

                // Vertices are read in sets of three because we only want the intersection between the ray and a triangle face
                for (int i = 0; i < vertices.Length; i += 3) {
                    // Perform ray vs. triangle intersection in object space
                    float? distance = RayIntersectsTriangle(ref ray, ref vertices[i], ref vertices[i + 1], ref vertices[i + 2]);

                    if (distance != null) {
                        // collisionDistance and triangleCollision are never reset here, so the
                        // closest hit carries over between calls until the caller clears them.
                        // collisionNormal belongs to the last triangle hit, not the closest.
                        triangleCollision = true;

                        // Keep the closest intersection
                        if (collisionDistance > distance || collisionDistance == null) {
                            collisionDistance = distance;
                        }
                        Vector3 v1, v2, v3;
                        v1 = vertices[i];
                        v2 = vertices[i + 1];
                        v3 = vertices[i + 2];

                        Vector3 side1 = v1 - v3;
                        Vector3 side2 = v1 - v2;
                        collisionNormal = Vector3.Cross(side1, side2);
                        collisionNormal.Normalize();
                    }
                }


            // The ray hit the bounding sphere of the model.
            return true;
        }

        /// <summary>
        /// Ray vs. triangle intersection.
        /// warning: this trace collision can only trace 1 side, if you intersect from other side there will be no collision.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="vertex1"></param>
        /// <param name="vertex2"></param>
        /// <param name="vertex3"></param>
        /// <returns></returns>
        public float? RayIntersectsTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3) {
            Vector3 edge1;
            Vector3.Subtract(ref vertex2, ref vertex1, out edge1);

            Vector3 edge2;
            Vector3.Subtract(ref vertex3, ref vertex1, out edge2);

            Vector3 directionCrossEdge2;
            Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);

            float determinant;
            Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);

            // A determinant near zero means the ray runs parallel to the triangle plane.
            if (determinant > -float.Epsilon && determinant < float.Epsilon) { return null; }

            float num1 = 1f / determinant;

            Vector3 positionMinusVertex1;
            Vector3.Subtract(ref ray.Position, ref vertex1, out positionMinusVertex1);

            float u;
            Vector3.Dot(ref positionMinusVertex1, ref directionCrossEdge2, out u);
            u *= num1;

            if (u < 0 || u > 1) { return null; }

            Vector3 e;
            Vector3.Cross(ref positionMinusVertex1, ref edge1, out e);

            float v;
            Vector3.Dot(ref ray.Direction, ref e, out v);
            v *= num1;

            if (v < 0 || u + v > 1) { return null; }
            float w;

            Vector3.Dot(ref edge2, ref e, out w);
            w *= num1;
            // A negative w means the hit lies behind the ray origin. w is measured in the ray
            // direction's length units, which may not be normalized after TransformNormal.
            if (w < 0) { return null; }

            return w;
        }

    }
}
