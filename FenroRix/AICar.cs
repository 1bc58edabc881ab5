/*
 * Drives a computer-controlled car around a looping list of waypoints read from an XML file. On
 * each update, updatePosition moves on to the next waypoint once the car is within 400 units of
 * the current one. It then either keeps the stored path and moves current along it, or runs
 * findPath, a grid search over the terrain's surface map that stores the end node in nextTarget
 * and the first step in current. turnCar then steers toward current and sets throttle or brake
 * from targetSpeed, which it recomputes from how sharply the path ahead bends. addStuff must be
 * given the terrain before the first update, because findPath reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Objectlibrary;

namespace FenroRix
{
    public class AICar : Car
    {
        /// <summary>
        /// Search frontier and expanded nodes of findPath. findPath never empties them; they are
        /// reset only in the constructor and when a waypoint is reached.
        /// </summary>
        List<MapNode> openList;
        List<MapNode> closedList;
        /// <summary>
        /// Each waypoint's X and Y are world X and Z on the ground plane. They are visited in order
        /// and wrap back to the first.
        /// </summary>
        public Vector2[] wayPoints;
        public int positionIndex;
        /// <summary>
        /// Path node the car steers toward; after findPath it is the first step past the start
        /// node.
        /// </summary>
        public MapNode current;
        /// <summary>
        /// Last node of the most recent path; null forces a new search.
        /// </summary>
        public MapNode nextTarget;
        public Terrain terrain;
        public Vector3 direction;
        public bool isRunning;
        public float angle;
        /// <summary>
        /// Set at the end of turnCar and used for throttle and brake on the next call, so the first
        /// call compares against 0.
        /// </summary>
        public float targetSpeed;

        public AICar(Model m, String n, Vector3 p, float ma, float po, float b, float h, float ms, CarPartList cpl, int pi, ContentManager c, string path)
            : base(m, n, p, ma, po, b, h, ms, cpl, pi, c)
        {
            XmlDocument doc = new XmlDocument();
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            doc.Load(stream);
            stream.Close();
            List<Vector2> tempWayPointsList = new List<Vector2>();
            XmlNodeList nodeList = doc.GetElementsByTagName("Node");
            foreach (XmlElement node in nodeList)
            {
                // ChildNodes 1 and 2 of each Node element give X and Y; child 0 is not read. A
                // missing child or non-numeric text throws here.
                tempWayPointsList.Add(new Vector2(float.Parse(node.ChildNodes[1].InnerText), float.Parse(node.ChildNodes[2].InnerText)));
            }
            wayPoints = tempWayPointsList.ToArray();
            positionIndex = 0;
            openList = new List<MapNode>();
            closedList = new List<MapNode>();
            isRunning = true;
            targetSpeed = 0f;
        }

        public void addStuff(Terrain t)
        {
            this.terrain = t;
            base.addStuff();
        }

        public override void updatePosition()
        {
            // Waypoints lie on the XZ plane, so the car's Z pairs with the waypoint's Y.
            Vector2 distance = wayPoints[positionIndex] - new Vector2(position.X, position.Z);
            // A waypoint counts as reached within 400 units. The index then wraps (with 5
            // waypoints, index 4 goes to 0) and the search state is dropped so the next path
            // starts fresh.
            if (distance.Length() < 400)
            {
                positionIndex = ++positionIndex % wayPoints.Length;
                openList = new List<MapNode>();
                closedList = new List<MapNode>();
                nextTarget = null;
            }
            bool keepPath = true;
            // A new path is searched when none exists yet or when current's parent is nextTarget;
            // otherwise the stored path is reused.
            if (nextTarget == null || current == null || (current.parent != null && current.parent == nextTarget))
            {
                keepPath = false;
            }
            // Starting from the path's end, walks back through parents and stops at the first node
            // within 300 units of the car, at a number not above the old current's, or at the
            // start node.
            if (current != null && nextTarget != null)
            {
                int currentNumber = current.number;
                current = nextTarget;
                while (current.number > currentNumber && current.parent != null && (new Vector2(position.X, position.Z) - current.position).Length() > 300)
                {
                    current = current.parent;
                }
            }
            if (!keepPath)
            {
                findPath();
            }
            turnCar();
        }

        public void findPath()
        {
            bool exit = false;
            // Start node at the car with cost 0, heading along the car's forward vector. It is
            // added to whatever the open list already holds.
            openList.Add(new MapNode(null, new Vector2(position.X, position.Z), 0, wayPoints[positionIndex], new Vector2(orientation.Forward.X, orientation.Forward.Z)));
            while (!exit)
            {
                // Cheapest F first, so the node expanded next is the lowest-cost candidate, as in
                // A*.
                openList.Sort((n1, n2) => n1.F.CompareTo(n2.F));
                if (openList.Count != 0)
                {
                    current = openList[0];
                    openList.RemoveAt(0);
                    closedList.Add(current);
                }
                else
                {
                    // With an empty open list the loop ends after this pass, keeping the
                    // previously expanded node as current.
                    exit = true;
                }
                // Goal test: within 20 units of the waypoint, one grid step.
                if ((wayPoints[positionIndex] - current.position).Length() < 20)
                {
                    exit = true;
                }
                // Neighbours form the 3×3 block on a 20-unit grid around current; current itself
                // is skipped below because it is already in the closed list.
                Vector2 minPosition = current.position - new Vector2(20, 20);
                Vector2 maxPosition = current.position + new Vector2(20, 20);
                for (Vector2 positionTemp = minPosition; positionTemp.X <= maxPosition.X; positionTemp.X += 20f)
                {
                    for (positionTemp.Y = minPosition.Y; positionTemp.Y <= maxPosition.Y; positionTemp.Y += 20f)
                    {
                        // World Z is negative on the map, so negating it gives the row. A green
                        // value of 8 or more counts as road, the same cells Terrain gives its X
                        // texture weight.
                        float roadAmount = terrain.mapColors[(int)(positionTemp.X / terrain.mapScale) + (int)(-positionTemp.Y / terrain.mapScale) * terrain.mapWidth].G;
                        if ((roadAmount / 8) >= 1)
                        {
                            if (!closedList.Exists(n => n.position == positionTemp))
                            {
                                // Step cost is 10, or 150 when any cell in the 6×6 block around
                                // the point (offsets -3 to +2) has green below 16, so points near
                                // such cells cost more.
                                float roadmargin = 10;
                                for (int x = (int)(positionTemp.X / terrain.mapScale) - 3; x < (int)(positionTemp.X / terrain.mapScale) + 3; x++)
                                {
                                    for (int y = (int)(positionTemp.Y / terrain.mapScale) - 3; y < (int)(positionTemp.Y / terrain.mapScale) + 3; y++)
                                    {
                                        // Here y is negative on the map, so x - y * mapWidth is
                                        // the same row-major index as above.
                                        if (terrain.mapColors[x - y * terrain.mapWidth].G < 16)
                                        {
                                            roadmargin = 150;
                                        }
                                    }
                                }
                                // Positions are compared exactly. A node already open is
                                // reparented when reaching it through current is cheaper.
                                MapNode temp = openList.Find(n => n.position == positionTemp);
                                if (temp == null)
                                {
                                    openList.Add(new MapNode(current, positionTemp, roadmargin, wayPoints[positionIndex], positionTemp - current.position));
                                }
                                else
                                {
                                    if (temp.G > (current.G + roadmargin))
                                    {
                                        temp.setParent(current, roadmargin);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The last expanded node becomes the end of the path. Walking parents leaves current
            // right after the start: for S → A → B → end, current becomes A.
            nextTarget = current;
            while (current.parent != null && current.parent.parent != null)
            {
                current = current.parent;
            }
        }

        public void turnCar()
        {
            // Turn rate grows with speed up to 55, then falls linearly. With maxSpeed/0.36 = 255
            // and speed 155 the factor is 1 - 100/400 = 0.75; at top speed it is 0.5.
            turnSpeed = handling * getSpeed() / 5500;
            if (getSpeed() > 55)
            {
                turnSpeed = (handling * 55 * (1 - (getSpeed() - 55) / ((maxSpeed / 0.36f - 55) * 2)) / 5500);
            }
            // Aims at current at the car's own height, so only horizontal heading matters.
            direction = new Vector3(current.position.X, position.Y, current.position.Y) - position;
            if(direction == Vector3.Zero)
            {
                direction = orientation.Forward;
            }
            direction.Normalize();

            turnDirection = 0;
            Vector2 newForward = new Vector2(orientation.Forward.X, orientation.Forward.Z);
            if (newForward != Vector2.Zero)
            {
                newForward.Normalize();
            }
            double newAngle = Math.Atan2(newForward.Y, newForward.X);
            double directionAngle = Math.Atan2(direction.Z, direction.X);
            // Signed heading error in degrees, wrapped into -180..180; a raw 350 becomes -10.
            angle = (float)(-((newAngle - directionAngle) * 180 / Math.PI));
            if (angle > 180)
            {
                angle -= 360;
            }
            if (angle < -180)
            {
                angle += 360;
            }

            if (angle < 0)
            {
                turnDirection = -1;
            }
            if (angle > 0)
            {
                turnDirection = 1;
            }
            previousFacingDirection = facingDirection;

            // Turns at the full rate when the error is 45 degrees or more, and proportionally
            // below that.
            facingDirection.Y -= turnSpeed * MathHelper.Clamp(angle, -45, 45) / 45;
            orientation.Forward = Matrix.CreateRotationY(facingDirection.Y).Forward;
            orientation.Forward.Normalize();
            // Full throttle unless the car is faster than the previous target speed. Braking then
            // scales with the excess and reaches full brakes at 100 over.
            force = 1 * power * 1000;
            if (getSpeed() > targetSpeed)
            {
                force = -1 * brakes * 1000 * Math.Min(1, (getSpeed() - targetSpeed) / 100);
            }

            bool found = false;
            MapNode target = nextTarget;
            float curve = 0f;
            // Looks ahead only at nodes whose number is at most ten past current.
            while (target.number > current.number + 10)
            {
                target = target.parent;
            }
            while (!found && target.parent != null && target.number > current.number)
            {
                direction = new Vector3(target.position.X, position.Y, target.position.Y) - position;
                Vector3 tempVec = direction;
                direction.Normalize();
                // For each lookahead node, the bearing change times four in degrees is divided by
                // its distance. The largest result, times 100, becomes the curve.
                float angleDifference = (float)((Math.Atan2(direction.Z, direction.X) - Math.Atan2(newForward.Y, newForward.X)) * (4 * 180 / Math.PI));
                float targetCurve = (Math.Abs(angleDifference) % 360) / tempVec.Length();
                if (targetCurve * 100 > curve)
                {
                    curve = targetCurve * 100;
                }
                target = target.parent;
            }
            if (curve > 25f)
            {
                curve = 25f;
            }
            // Target speed falls linearly from maxSpeed/0.36 with no curve to 40/0.36 at the cap
            // of 25. A 30-degree change at 400 units gives 120/400 × 100 = 30, capped to 25, so
            // the target is about 111.
            targetSpeed = (maxSpeed / 0.36f - (maxSpeed - 40) / 0.36f * curve / 25);
        }
    }
}
