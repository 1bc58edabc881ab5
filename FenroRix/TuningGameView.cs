/*
 * Runs a garage screen where the player cycles through cars and swaps each car's parts. setActive
 * snapshots every car's placement, then moves all cars to the origin at 0.4 scale. Update spins
 * the shown car and passes keyboard input to checkInput, which changes the car index, the cursor
 * row or a fitted part. Draw renders the background and cursor, the 3D model, then its stats and
 * part list. restoreCars uses the snapshot, so setActive has to have run first, and loadContent
 * before both, since they work over the cars it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objectlibrary;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;

namespace FenroRix
{
    class TuningGameView : GameView
    {
        #region Private fields

        Matrix viewMatrix;
        Matrix projectionMatrix;
        /// <summary>
        /// 0 selects the car; 1 to 5 select a part slot, used as index cursorPosition - 1 into
        /// carPartsByType and into the car's parts.
        /// </summary>
        int cursorPosition;
        /// <summary>
        /// The keyboard state at the end of the last checkInput; Update compares against it so that
        /// any change is handled at once.
        /// </summary>
        KeyboardState lastState;
        /// <summary>
        /// Real time of the last handled key press, used to space out the repeats of a held key.
        /// </summary>
        TimeSpan lastChecked;
        Texture2D backGround;
        Texture2D cursorImage;
        CarPartList carParts;
        // Where setActive found the cars, so that restoreCars can put them back.
        Vector3[] positions;
        Vector3[] facingDirections;
        Matrix[] orientations;
        Matrix[] modelMatrices;

        #endregion

        #region Constructors
        public TuningGameView(Game owner, GraphicsDeviceManager g, ContentManager c, CarPartList cpl, SoundManager s): base(owner,g,c,s)
        {
            // The camera sits above and behind the origin, where setActive places every car, and
            // looks slightly down at it.
            viewMatrix = Matrix.CreateLookAt(new Vector3(-5f, 82f,-150f), new Vector3(-5f, 62f, 0), Vector3.Up);
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, 10000.0f);
            lastState = Keyboard.GetState();
            carParts = cpl;
        }
        #endregion


        #region Update, input & draw methods
        public override void Update(GameTime gameTime)
        {
            //Update car model...
            Car currentCar = cars[carIndex];
            // Spins the shown car by 0.01 radians per update; the orientation is rebuilt from the
            // angle rather than rotated step by step.
            currentCar.facingDirection.Y -= 0.01f;
            currentCar.orientation = Matrix.CreateRotationY(currentCar.facingDirection.Y);

            KeyboardState state = GeneralVariables.currentKeyboardState;

            //Now check input from keyboard...
            if (state != lastState || (gameTime.TotalRealTime - lastChecked).Milliseconds > 200)
            {
                checkInput(gameTime, state);
                //Update part values to car
                currentCar.updateAttributes();
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // One cursor spot per cursorPosition: the car name at the top and five rows for the
            // part slots, 19 pixels apart.
            Vector2[] cursorPositions = { new Vector2(-15, 25), new Vector2(570,  73), 
                                          new Vector2(570,  92), new Vector2(570, 111),
                                          new Vector2(570, 130), new Vector2(570, 149) };
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
            spriteBatch.Begin();
            spriteBatch.Draw(backGround, new Vector2(0, 0), Color.White);
            spriteBatch.Draw(cursorImage, cursorPositions[cursorPosition], Color.White);
            spriteBatch.End();

            //Check when not to show that car drawn on front of the backgrond...
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            // SpriteBatch leaves depth testing off and blending on, so both are set back before
            // the 3D model is drawn.
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            //The first model...
            Car drawCar = cars[carIndex];

            // Absolute bone transforms place each mesh within the model. The world matrix below
            // then scales, turns and moves the whole car, in that order.
            Matrix[] transforms = new Matrix[drawCar.model.Bones.Count];
            drawCar.model.CopyAbsoluteBoneTransformsTo(transforms);

            Matrix gwm = drawCar.modelMatrix * drawCar.orientation * Matrix.CreateTranslation(drawCar.position);

            foreach (ModelMesh mesh in drawCar.model.Meshes)
            {
                // Each effect is cast to BasicEffect, so every mesh in a car model needs to use
                // one.
                foreach (BasicEffect currentEffect in mesh.Effects)
                {
                    currentEffect.World = transforms[mesh.ParentBone.Index] * gwm;
                    currentEffect.View = viewMatrix;
                    currentEffect.Projection = projectionMatrix;
                }
                mesh.Draw();
            }

            // String print
            String carName = drawCar.name;
            String carInfo = "Power: " + drawCar.power + "hp\n";
            carInfo += "Mass: " + drawCar.mass + "kg\n";
            carInfo += "Braking efficiency: " + drawCar.brakes + "\n";
            carInfo += "Handling rate: " + drawCar.handling + "\n";
            carInfo += "Max speed: " + drawCar.maxSpeed + "km/h\n";
            // This local string hides the carParts field for the rest of Draw.
            String carParts = "INSTALLED PARTS:\n\n";
            foreach (CarPart cp in drawCar.parts)
                carParts += cp.type + " - " + cp.name + "\n";
            // A second batch draws the text after the model, so the text lies on top of it.
            spriteBatch.Begin();
            spriteBatch.DrawString(spriteFont, carName, new Vector2(15, 20),  Color.Black, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(spriteFont, carName, new Vector2(14, 19),  Color.White, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(spriteFont, carInfo, new Vector2(15, 65),  Color.Black);
            spriteBatch.DrawString(spriteFont, carInfo, new Vector2(14, 64),  Color.White);
            spriteBatch.DrawString(spriteFont, carParts, new Vector2(585, 35), Color.Black);
            spriteBatch.DrawString(spriteFont, carParts, new Vector2(584, 34), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Reads the four arrow keys, and more than one may act in the same call. Each handled
        /// press sets lastChecked and plays the tap sound, and lastState is stored at the end for
        /// the change test in Update.
        /// </summary>
        public void checkInput(GameTime gameTime, KeyboardState state)
        {           
            //Up key changes the position of the cursor.
            if (state.IsKeyDown(Keys.Up))
            {
                // Wraps from the first row to the last: 0 - 1 = -1 becomes 5.
                if (--cursorPosition < 0)
                    cursorPosition = 5;
                lastChecked = gameTime.TotalRealTime;
                sounds.playEffect("tap");
            }

            //Down key changes the position the cursor.
            if (state.IsKeyDown(Keys.Down))
            {
                // 5 + 1 = 6 and 6 % 6 = 0, so moving down from the last row returns to the car
                // row.
                cursorPosition = ++cursorPosition % 6;
                lastChecked = gameTime.TotalRealTime;
                sounds.playEffect("tap");
            }

            //Right key changes the parts or cars...
            if (state.IsKeyDown(Keys.Right))
            {
                //Change the first cursor position...
                if (cursorPosition == 0)
                {
                    // With three cars, index 2 goes to 3 % 3 = 0.
                    carIndex = ++carIndex % cars.Count;
                    lastChecked = gameTime.TotalRealTime;
                }
                else
                {
                    // The slot's parts form a linked list, and at its last entry the part wraps to
                    // the first. The flag stops the Next step below from also running after a
                    // wrap, which would skip the first entry.
                    bool exists = false;
                    //Check if the last one..
                    if (carParts.carPartsByType[cursorPosition-1].Last.Value.Equals(cars[carIndex].parts[cursorPosition - 1]))
                    {
                        cars[carIndex].parts[cursorPosition - 1] = carParts.carPartsByType[cursorPosition - 1].First.Value;
                        exists = true;
                    }
                    if (!exists)
                    {
                        // Find locates the fitted part by equality, so the part in the slot has to
                        // be one of the list's entries.
                        cars[carIndex].parts[cursorPosition - 1] = carParts.carPartsByType[cursorPosition - 1].Find(cars[carIndex].parts[cursorPosition - 1]).Next.Value;
                    }

                    lastChecked = gameTime.TotalRealTime;
                }
                sounds.playEffect("tap");
            }

            //Left key changes the parts or cars...
            if (state.IsKeyDown(Keys.Left))
            {
                //Change the first cursor position...
                if (cursorPosition == 0)
                {
                    // Wraps from the first car to the last.
                    if (--carIndex < 0)
                        carIndex = cars.Count - 1;
                    lastChecked = gameTime.TotalRealTime;
                }
                else
                {
                    // Mirrors the right branch: at the first entry the part wraps to the last,
                    // otherwise it steps to Previous.
                    bool exists = false;
                    //Check if the first one..
                    if (carParts.carPartsByType[cursorPosition - 1].First.Value.Equals(cars[carIndex].parts[cursorPosition - 1]))
                    {
                        cars[carIndex].parts[cursorPosition - 1] = carParts.carPartsByType[cursorPosition - 1].Last.Value;
                        exists = true;
                    }
                    if (!exists)
                    {
                        cars[carIndex].parts[cursorPosition - 1] = carParts.carPartsByType[cursorPosition - 1].Find(cars[carIndex].parts[cursorPosition - 1]).Previous.Value;
                    }

                    lastChecked = gameTime.TotalRealTime;
                }
                sounds.playEffect("tap");
            }
            lastState = state;
        }
        public override void loadContent(List<Car> c, int ci)
        {
            // After the base call, each car in cars gets the loaded effect and an identity
            // orientation.
            base.loadContent(c, ci);
            foreach (Car car in cars)
            {
                car.effect = Content.Load<Effect>("carEffect");
                car.orientation = Matrix.Identity;
            }
            backGround = Content.Load<Texture2D>("TuningView-tausta");
            cursorImage = Content.Load<Texture2D>("TuningView-cursor");
        }
        #endregion

        public override void setActive()
        {
            // Vector3 and Matrix are value types, so these arrays hold copies that the changes
            // below and in Update cannot touch.
            positions = cars.Select(p => p.position).ToArray();
            facingDirections = cars.Select(p => p.facingDirection).ToArray();
            orientations = cars.Select(p => p.orientation).ToArray();
            modelMatrices = cars.Select(p => p.modelMatrix).ToArray();
            //Modify values
            foreach (Car p in cars)
            {
                // Every car is moved to the origin, where the camera looks, and shrunk to 0.4
                // scale for the garage view.
                p.position = new Vector3(0, 0, 0);
                p.modelMatrix = Matrix.Identity*Matrix.CreateScale(0.4f);
            }
        }

        /// <summary>
        /// Puts the cars back where setActive found them, at their own size, when the garage is
        /// left; the parts chosen here stay fitted.
        /// </summary>
        public void restoreCars()
        {
            // The arrays are matched by index, so the car list must have the same order and count
            // as when setActive ran.
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].position = positions[i];
                cars[i].facingDirection = facingDirections[i];
                cars[i].orientation = orientations[i];
                cars[i].modelMatrix = modelMatrices[i];
            }
        }
    }
}
