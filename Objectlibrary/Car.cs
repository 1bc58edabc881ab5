/*
 * A player-driven car on top of GameModel. The constructor loads four tire models and four rim
 * models, places four springs at the wheel corners and sets the bounding box over that footprint.
 * It takes the first part of each part type and derives the live stats from the base stats and
 * those parts. Each frame, updatePosition turns keyboard and gamepad input into a steering angle,
 * a forward vector and a drive force. It does this only while a spring reports x > 0. getSpeed
 * supplies the signed speed that both steering and braking depend on.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Objectlibrary
{
    public class Car : GameModel
    {

        /// <summary>
        /// Base stats come from the constructor and, unlike the fields marked
        /// ContentSerializerIgnore, are kept by the content serializer; updateAttributes rebuilds
        /// power, brakes, handling, maxSpeed and mass from them.
        /// </summary>
        public float massBase, powerBase, brakesBase, handlingBase, maxSpeedBase;
        [ContentSerializerIgnore]
        public float power;
        [ContentSerializerIgnore]
        public float brakes;
        [ContentSerializerIgnore]
        public float handling;
        [ContentSerializerIgnore]
        public float maxSpeed;
        [ContentSerializerIgnore]
        public float turnSpeed;
        [ContentSerializerIgnore]
        public CarPart[] parts;
        [ContentSerializerIgnore]
        CarPartList partList;
        [ContentSerializerIgnore]
        GamePadState currentGamePadState;
        [ContentSerializerIgnore]
        KeyboardState currentKeyboardState;

        /// <summary>
        /// Ranges from -1 to 1: the keyboard sets whole values, and the gamepad sets the right
        /// trigger minus the left trigger.
        /// </summary>
        [ContentSerializerIgnore]
        public float gasPedal;
        [ContentSerializerIgnore]
        public float brakePedal;

        [ContentSerializerIgnore]
        public float turnDirection;

        /// <summary>
        /// These initializers run before the constructor body, so the wheel corners it builds sit
        /// at X ±7.25 and Z ±11.
        /// </summary>
        [ContentSerializerIgnore]
        public float shaftWidth = 14.5f;
        [ContentSerializerIgnore]
        public float wheelbase = 22;
        [ContentSerializerIgnore]
        public float wheelRadius = 20;

        /// <summary>
        /// Index order matches tires and rims: 0 is -X/-Z, 1 is -X/+Z, 2 is +X/-Z, 3 is +X/+Z, and
        /// -Z is the initial forward.
        /// </summary>
        [ContentSerializerIgnore]
        public Spring[] springs;
        [ContentSerializerIgnore]
        public Vector3[] wheelPositions;
        /// <summary>
        /// Player 0 steers with the arrow keys and every other index with WASD; the value is also
        /// cast to PlayerIndex to pick the gamepad.
        /// </summary>
        [ContentSerializerIgnore]
        int playerIndex;
        [ContentSerializerIgnore]
        public float speedLimiter;
        [ContentSerializerIgnore]
        public bool isDrifting;
        /// <summary>
        /// Follows the flattened forward vector while not drifting, and keeps its last value while
        /// drifting.
        /// </summary>
        [ContentSerializerIgnore]
        public Vector3 driftingDirection;
        [ContentSerializerIgnore]
        public long scores;
        [ContentSerializerIgnore]
        public bool isOnGround;

        [ContentSerializerIgnore]
        public GameModel[] tires,rims;
        [ContentSerializerIgnore]
        public float wheelRotationAmount;

   

        /// <summary>
        /// Same as the named constructor, with an empty name.
        /// </summary>
        public Car(Model m, Vector3 p, float ma,float po,  float b, float h, float ms, CarPartList cpl, int pi, ContentManager c): this(m,"",p,ma,po,b,h,ms,cpl,pi,c)
        {
        }


        /// <summary>
        /// ma, po, b, h and ms are the base mass, power, brakes, handling and max speed; cpl
        /// supplies parts, pi the player and c loads the wheel models; the base constructor
        /// receives model, name, position and mass.
        /// </summary>
        public Car(Model m, String n, Vector3 p, float ma, float po, float b, float h, float ms, CarPartList cpl, int pi, ContentManager c) : base(m,n,p,ma)
        {
            playerIndex = pi;
            powerBase = po;
            brakesBase = b;
            handlingBase = h;
            parts = new CarPart[CarPart.carPartCount];
            partList = cpl;
            maxSpeedBase = ms;
            massBase = ma;
            speedLimiter = 1f;
            isDrifting = false;
            wheelRotationAmount = 0f;
            // Tires and rims sit at the spring corners, raised 2 units, in the same index order.
            tires = new GameModel[]
            {
               new GameModel(c.Load<Model>("Models\\Cars\\FatTyreLeft"), new Vector3(-shaftWidth/2,2,-wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\FatTyreLeft"), new Vector3(-shaftWidth/2,2,wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\FatTyreRight"), new Vector3(shaftWidth/2,2,-wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\FatTyreRight"), new Vector3(shaftWidth/2,2,wheelbase/2),0f)
            };
            rims = new GameModel[]
            {
               new GameModel(c.Load<Model>("Models\\Cars\\PimpRimLeft"), new Vector3(-shaftWidth/2,2,-wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\PimpRimLeft"), new Vector3(-shaftWidth/2,2,wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\PimpRimRight"), new Vector3(shaftWidth/2,2,-wheelbase/2),0f),
               new GameModel(c.Load<Model>("Models\\Cars\\PimpRimRight"), new Vector3(shaftWidth/2,2,wheelbase/2),0f)
            };

            // Each spring carries a quarter of the base mass ma: for ma = 1000 that is 250;
            // updateAttributes later changes mass but not these springs.
            springs = new Spring[]{ new Spring(new Vector3(-shaftWidth/2,0,-wheelbase/2),4000,400,ma/4) ,
                new Spring(new Vector3(-shaftWidth/2,0,wheelbase/2),4000,400,ma/4) ,
                new Spring(new Vector3(shaftWidth/2,0,-wheelbase/2),4000,400,ma/4) ,
                new Spring(new Vector3(shaftWidth/2,0,wheelbase/2),4000,400,ma/4) };

            // The box covers the wheel footprint: X -7.25 to 7.25, Y 0 to 15, Z -11 to 11.
            bbMin = new Vector3(-shaftWidth / 2, 0, -wheelbase / 2);
            bbMax = new Vector3(shaftWidth / 2, 15, wheelbase / 2);
            

            bb.setPosition(position);
            
            bb.setMinMax(bbMin,bbMax);

            wheelPositions = new Vector3[4];


            // Takes the first entry of each type's list, so every type's list must hold at least
            // one part or this line fails.
            for (int i = 0; i < CarPart.carPartCount; i++)
            {
                parts[i] = partList.carPartsByType[i].First.Value;
            }

            // Must run after parts is filled, since updateAttributes reads each entry.
            updateAttributes();
            

            orientation.Forward = new Vector3(0, 0, -1);
            orientation.Up = new Vector3(orientation.Forward.X, orientation.Forward.Y, orientation.Forward.Z + 0.1f);
            orientation.Up.Normalize();

            previousPosition = position;

            scores = 0;
        }

        /// <summary>
        /// Does nothing here; a subclass can override it.
        /// </summary>
        public virtual void addStuff() { }

        /// <summary>
        /// Leaves parts, springs, tires and rims unassigned, so updateAttributes and updatePosition
        /// need them set before use.
        /// </summary>
        public Car() : base() { }

        /// <summary>
        /// Sets facing, forward vector and force from input; the shown code does not move position
        /// itself.
        /// </summary>
        public override void updatePosition()
        {
            

            
            if (!isDrifting)
            {
                driftingDirection = orientation.Forward;
                // Flattening to the XZ plane keeps the drift direction horizontal before it is
                // normalized.
                driftingDirection.Y = 0;
                driftingDirection.Normalize();
            }

            // Input is read only when some spring has x > 0; otherwise pedals, facing and force
            // keep last frame's values.
            bool isSpinning = false;

            for (int i = 0; i < 4; i++)
            {
                if (springs[i].x>0)
                {
                    isSpinning = true;
                }
            }


            if (isSpinning)
            {
                // The keyboard state comes from the shared GeneralVariables, while the gamepad is
                // polled for this car's own index.
                currentKeyboardState = GeneralVariables.currentKeyboardState;
                currentGamePadState = GamePad.GetState((PlayerIndex)playerIndex);

                // Zeroed every frame so released keys and sticks stop acting.
                gasPedal = 0;
                brakePedal = 0;
                turnDirection = 0;
                isDrifting = false;


                if (playerIndex == 0)
                {
                    if (currentKeyboardState.IsKeyDown(Keys.Left))
                    {
                        turnDirection = -1;
                    }
                    // When both arrow keys are held, this later check wins and the car turns
                    // right.
                    if (currentKeyboardState.IsKeyDown(Keys.Right))
                    {
                        turnDirection = 1;
                    }

                    if (currentKeyboardState.IsKeyDown(Keys.Up))
                    {
                        gasPedal = 1f;
                    }
                    // Down sets a negative pedal, giving reverse force instead of braking; it
                    // overrides Up when both are held.
                    if (currentKeyboardState.IsKeyDown(Keys.Down))
                    {
                        gasPedal = -1;
                    }

                    // Drifting is available only to player 0's keyboard.
                    if (currentKeyboardState.IsKeyDown(Keys.Space))
                    {
                        isDrifting = true;
                    }
                    if (currentKeyboardState.IsKeyDown(Keys.LeftControl))
                    {
                        brakePedal = 1;
                    }
                }
                else {
                    if (currentKeyboardState.IsKeyDown(Keys.A))
                    {
                        turnDirection = -1;
                    }
                    if (currentKeyboardState.IsKeyDown(Keys.D))
                    {
                        turnDirection = 1;
                    }

                    if (currentKeyboardState.IsKeyDown(Keys.W))
                    {
                        gasPedal = 1f;
                    }

                    // For the WASD player, S brakes instead of reversing.
                    if (currentKeyboardState.IsKeyDown(Keys.S))
                    {
                        brakePedal = 1;
                    }
                }
                // Q or the Y button rights the car: up becomes world up, and each spring and the
                // vertical velocity of each wheel reset.
                if (currentKeyboardState.IsKeyDown(Keys.Q) || currentGamePadState.IsButtonDown(Buttons.Y))
                {
                    orientation.Up = new Vector3(0, 1, 0);
                    for (int i = 0; i < 4; i++)
                    {
                        springs[i].reset();
                        velocity[i].Y = 0;
                    }
                }

                //controler controls

                // The pad's stick and triggers count only where they report something, so the
                // keyboard's steering and throttle stay in effect where the pad reports zero.
                if (currentGamePadState.ThumbSticks.Left.X != 0)
                    turnDirection = currentGamePadState.ThumbSticks.Left.X;
                // The trigger difference gives a throttle with sign: right 0.8 and left 0.3 give
                // 0.5, and equal triggers leave the keyboard value.
                if (currentGamePadState.Triggers.Right - currentGamePadState.Triggers.Left != 0)
                    gasPedal = currentGamePadState.Triggers.Right - currentGamePadState.Triggers.Left;
                


                if (currentGamePadState.Buttons.X == ButtonState.Pressed)
                {
                    brakePedal = 1;
                }

                

                // Turn rate is proportional to signed speed, so steering flips in reverse:
                // handling 100 at speed 27.5 gives 100·27.5/5500 = 0.5.
                turnSpeed = (handling * getSpeed() / 5500f);

                if (getSpeed() > 55)
                {
                    // Above 55 the rate falls off linearly: with maxSpeed 36, maxSpeed/0.36 = 100,
                    // so at speed 100 the factor is 1 − 45/90 = 0.5.
                    turnSpeed = (handling * 55 * (1f - ((getSpeed() - 55) / ((maxSpeed / 0.36f - 55) * 2))) / 5500f);
                }
      
                

                previousFacingDirection = facingDirection;
                // A positive turnDirection lowers the yaw angle held in facingDirection.Y.
                facingDirection.Y -= turnDirection * turnSpeed;

                // Forward is rebuilt from yaw alone, which drops any pitch or roll.
                orientation.Forward = Matrix.CreateRotationY(facingDirection.Y).Forward;

                // Power is scaled by 1000: power 5 at full gas gives 5000.
                force = gasPedal * (power * 1000);

                // Braking opposes the sign of speed (brakes 3 removes 3000 going forward), and at
                // exactly zero speed no brake force applies.
                if (getSpeed() > 0)
                {
                    force -= brakePedal * brakes * 1000;
                }
                if (getSpeed() < 0)
                {
                    force += brakePedal * brakes * 1000;
                }
                
            }
        }

        /// <summary>
        /// Averages the magnitudes of the four wheel velocities, vertical part included, and makes
        /// the result negative when wheel 0 moves against forward: magnitudes 10, 10, 12 and 8 give
        /// 10, or -10.
        /// </summary>
        public float getSpeed()
        {
            float speed = 0;
            for (int i = 0; i < 4; i++)
            {
                speed += velocity[i].Length();
            }
            if (Vector3.Dot(velocity[0], orientation.Forward) < 0)
            {
                return speed/=-4f;
            }
            else
            {
                return speed/=4f;
            }
        }

        /// <summary>
        /// Adds every part's amounts first, then applies every modifier, so modifiers scale the
        /// added amounts too: base power 100 plus parts adding 10 and 20, with modifiers 1.1 and
        /// 1.0, gives 130 × 1.1 = 143.
        /// </summary>
        public void updateAttributes()
        {
            handling = handlingBase;
            power = powerBase;
            maxSpeed = maxSpeedBase;
            mass = massBase;
            brakes = brakesBase;

            foreach(CarPart cp in parts)
            {
                handling += cp.handlingAmount;
                power += cp.powerAmount;
                mass += cp.massAmount;
                maxSpeed += cp.maxSpeedAmount;
                brakes += cp.brakesAmount;
            }

            foreach (CarPart cp in parts)
            {
                handling *= cp.handlingModifier;
                power *= cp.powerModifier;
                mass *= cp.massModifier;
                maxSpeed *= cp.maxSpeedModifier;
                brakes *= cp.brakesModifier;
            }
        }



    }
}
