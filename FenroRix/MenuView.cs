/*
 * Runs the pause menu. A two-stage fade brings in one background image, fades it out, swaps to a
 * second image and fades that in, and only then does the menu overlay appear. Update advances the
 * fade on a 50 ms tick. Once a player has been chosen and hasLoaded is true, it also turns
 * keyboard or gamepad input into a cursor move, a volume change or a status value. pollView hands
 * that status out and restores sound when the menu is left, while Draw uses the same status to
 * choose between the menu overlay and the scrolling credits. setActive resets the status, stops
 * the radio and mutes, so it belongs at each opening of the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Objectlibrary;

namespace FenroRix
{
    class MenuView : GameView
    {
        #region Fields
        Matrix viewMatrix;
        Matrix projectionMatrix;
        TimeSpan lastChecked;
        Texture2D backGround;
        Texture2D menuButtons;
        Texture2D[] bgImages;
        Texture2D[] mbImages;
        /// <summary>
        /// The order of the values is the order of the rows on screen: drawMenu multiplies the
        /// value by 42 pixels to place the pointer, and Update steps through the values with
        /// integer arithmetic.
        /// </summary>
        private enum MenuPosition
        {
            Back = 0,
            RadioVolume = 1,
            EffectVolume = 2,
            Credits = 3,
            Exit = 4,
        }
        /// <summary>
        /// Must equal the number of MenuPosition values, because moving down wraps when the value
        /// reaches this count, e.g. Exit (4) + 1 = 5 returns to Back.
        /// </summary>
        short menuPositionCount = 5;
        /// <summary>
        /// This class only ever sets it false; input handling and the menu overlay both wait until
        /// it is true.
        /// </summary>
        public bool hasLoaded;
        bool firstRun;
        MenuPosition menuPosition = MenuPosition.Back;
        /// <summary>
        /// Alpha of the background and the buttons, from 0 to about 1; fadingConstant (+1 or -1)
        /// gives the direction, and firstFade marks the first fade-in and fade-out.
        /// </summary>
        float fadingValue;
        float fadingTime;
        short fadingConstant;
        bool firstFade;
        /// <summary>
        /// Counts how many frames the credits have scrolled; see drawCredits.
        /// </summary>
        short creditCounter;
        #endregion

        #region Constructors
        public MenuView(Game owner, GraphicsDeviceManager g, ContentManager c, SoundManager s): base(owner,g,c,s)
        {
            viewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, 50), new Vector3(0, 0, 0), Vector3.Up);
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, 10000.0f);

            hasLoaded = false;
            firstRun = true;
            fadingTime = 0;
            fadingValue = 0;
            fadingConstant = 1;
            firstFade = true;
        }
        #endregion
        #region GameView methods
        /// <summary>
        /// Index 0 of each pair is the first-stage image. backGround and menuButtons start there
        /// and are switched to index 1 later: the background when the first fade ends, the buttons
        /// in pollView.
        /// </summary>
        public override void loadContent()
        {
            bgImages = new Texture2D[2];
            bgImages[0] = Content.Load<Texture2D>("Textures\\TalveVan");
            bgImages[1] = Content.Load<Texture2D>("Textures\\Screen");
            backGround = bgImages[0];
            mbImages = new Texture2D[2];
            mbImages[0] = Content.Load<Texture2D>("Textures\\Menut");
            mbImages[1] = Content.Load<Texture2D>("Textures\\Menut_Back");
            menuButtons = mbImages[0];
        }
        /// <summary>
        /// Clears the last status so a POPVIEW or EXIT left from a previous visit is not reported
        /// again, silences the radio, and restarts the credits from the bottom.
        /// </summary>
        public override void setActive()
        {
            status = GeneralVariables.MENUMESSAGES.NOTHING;
            sounds.stopRadio();
            sounds.mute();
            creditCounter = 0;
        }

        public override void Update(GameTime gameTime)
        {
            //Update screen fading values
            fadingTime += gameTime.ElapsedGameTime.Milliseconds;
            // The value steps by 0.05 on every tick longer than 50 ms, so each full rise or fall
            // takes about 20 ticks, roughly a second.
            if (fadingTime > 50)
            {
                fadingTime = 0;
                // During the first fade the value may move in either direction; afterwards it only
                // rises, and it stops once it reaches 1.
                if (fadingValue < 1 || firstFade == true)
                    fadingValue += 0.05f * fadingConstant;
                // At the top of the first fade the direction flips to fading out.
                if (fadingValue >= 1&&firstFade==true)
                    fadingConstant = -1;
                // Reaching zero ends the first fade: the direction turns upward again and the
                // second image fades in from zero.
                if (fadingValue <= 0)
                {
                    fadingConstant = 1;
                    firstFade = false;
                    //Change to main menu....
                    backGround = bgImages[1];
                }
            }

            // Input is ignored until a player has been chosen and hasLoaded is set; the fade above
            // runs regardless.
            if (GeneralVariables.playerChoosed == true&&hasLoaded==true)
            {
                KeyboardState keyboard = GeneralVariables.currentKeyboardState;
                GamePadState currentState = GeneralVariables.currentGamePadState;
                GamePadState lastState = GeneralVariables.lastGamePadState;
                if (GeneralVariables.controllerStateChanged())
                {
                    //Check if big screen is shown
                    if (keyboard.IsKeyDown(Keys.Space) || currentState.IsButtonDown(Buttons.B))
                    {
                        // Space or B only closes the credits; on the menu itself these keys do
                        // nothing.
                        if (status == GeneralVariables.MENUMESSAGES.START_SHOWSTARTWINDOW)
                            status = GeneralVariables.MENUMESSAGES.NOTHING;
                    }
                    // Selection and navigation are blocked while the credits are shown. If Space
                    // or B has just closed them, this block still runs in the same update.
                    if (status != GeneralVariables.MENUMESSAGES.START_SHOWSTARTWINDOW)
                    {
                        //Select menu item
                        if (keyboard.IsKeyDown(Keys.Enter) || currentState.IsButtonDown(Buttons.A))
                        {
                            // RadioVolume and EffectVolume have no action on select; left and
                            // right change them instead.
                            if (menuPosition == MenuPosition.Back)
                                status = GeneralVariables.MENUMESSAGES.POPVIEW;
                            if (menuPosition == MenuPosition.Exit)
                                status = GeneralVariables.MENUMESSAGES.EXIT;
                            if (menuPosition == MenuPosition.Credits)
                                status = GeneralVariables.MENUMESSAGES.START_SHOWSTARTWINDOW;
                        }
                        //Move between states
                        if (keyboard.IsKeyDown(Keys.Down) || currentState.IsButtonDown(Buttons.DPadDown) || (currentState.IsButtonDown(Buttons.LeftThumbstickDown) && lastState.IsButtonUp(Buttons.LeftThumbstickDown)))
                        {
                            // Reached on Down, on D-pad down, or on a fresh thumbstick push (down
                            // now and up in lastGamePadState); keys and the D-pad are checked as
                            // held.
                            sounds.menuSound();
                            menuPosition += 1;
                            // Wraps past the last row, e.g. Exit (4) + 1 = 5 equals
                            // menuPositionCount, so the cursor returns to Back.
                            if ((int)menuPosition == menuPositionCount)
                                menuPosition = MenuPosition.Back;
                        }
                        if (keyboard.IsKeyDown(Keys.Up) || currentState.IsButtonDown(Buttons.DPadUp) || (currentState.IsButtonDown(Buttons.LeftThumbstickUp) && lastState.IsButtonUp(Buttons.LeftThumbstickUp)))
                        {
                            sounds.menuSound();
                            menuPosition -= 1;
                            // The cast lets Back (0) - 1 show as -1, which wraps to Exit.
                            if ((int)menuPosition < 0)
                                menuPosition = MenuPosition.Exit;
                        }
                        // Left and right act only on the two volume rows. After lowering, the
                        // value is read back from GeneralVariables, so the sound manager gets
                        // whatever value GeneralVariables now holds.
                        if (keyboard.IsKeyDown(Keys.Left) || currentState.IsButtonDown(Buttons.DPadLeft)||(currentState.IsButtonDown(Buttons.LeftThumbstickLeft)&&lastState.IsButtonUp(Buttons.LeftThumbstickLeft)))
                        {
                            if (menuPosition == MenuPosition.EffectVolume)
                            {
                                GeneralVariables.lowerEffectVolume();
                                sounds.changeEffectVolume(GeneralVariables.effectVolume);
                                sounds.menuSound();
                            }
                            if (menuPosition == MenuPosition.RadioVolume)
                            {
                                GeneralVariables.lowerRadioVolume();
                                sounds.changeRadioVolume(GeneralVariables.radioVolume);
                                sounds.menuSound();
                            }
                        }
                        // Mirrors the left branch, raising the volume instead of lowering it.
                        if (keyboard.IsKeyDown(Keys.Right) || currentState.IsButtonDown(Buttons.DPadRight)||(currentState.IsButtonDown(Buttons.LeftThumbstickRight)&&lastState.IsButtonUp(Buttons.LeftThumbstickRight)))
                        {
                            if (menuPosition == MenuPosition.EffectVolume)
                            {
                                GeneralVariables.raiseEffectVolume();
                                sounds.changeEffectVolume(GeneralVariables.effectVolume);
                                sounds.menuSound();
                            }
                            if (menuPosition == MenuPosition.RadioVolume)
                            {
                                GeneralVariables.raiseRadioVolume();
                                sounds.changeRadioVolume(GeneralVariables.radioVolume);
                                sounds.menuSound();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// status is not cleared here, so repeated calls return the same value and redo the unmute
        /// until setActive resets it.
        /// </summary>
        public override GeneralVariables.MENUMESSAGES pollView()
        {
            //Restore sound and switch button image when leaving the menu
            if (status == GeneralVariables.MENUMESSAGES.POPVIEW)
            {
                firstRun = false;
                menuButtons = mbImages[1];
                sounds.unMute();
            }
            return status;
        }

        public override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            // Blending is on so that fadingValue, used as alpha, makes the background and the
            // buttons translucent during the fades.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            spriteBatch.Begin();
            Vector2 position=Vector2.Zero;
            // During the first fade the image is centred using the display mode width; e.g. a
            // 1024-wide image on a 1280-wide display starts at x = 128. Afterwards it is drawn
            // from the top-left corner.
            if (firstFade == true)
            {
                position = new Vector2((graphics.GraphicsDevice.DisplayMode.Width / 2)-(backGround.Width/2),0);
            }
            spriteBatch.Draw(backGround, position, new Color(Color.White,fadingValue));
            // Credits replace the menu while the status is START_SHOWSTARTWINDOW.
            if (status!=GeneralVariables.MENUMESSAGES.START_SHOWSTARTWINDOW)
                drawMenu();
            if(status==GeneralVariables.MENUMESSAGES.START_SHOWSTARTWINDOW)
                drawCredits();
            spriteBatch.End();
        }
        public void drawMenu()
        {
            string pointImage = "o";
            // Shown only after the second fade has finished rising, so the buttons never appear
            // over the first image.
            if (firstFade == false&&fadingValue>=1&&GeneralVariables.playerChoosed==true&&hasLoaded==true)
            {
                spriteBatch.Draw(menuButtons, Vector2.Zero, new Color(Color.White, fadingValue));
                // Each string is drawn twice, first in black one pixel right and down, then in
                // white, which gives a drop shadow.
                spriteBatch.DrawString(spriteFont, "" + GeneralVariables.radioVolume, new Vector2(316, 341), Color.Black);  //Radio volume
                spriteBatch.DrawString(spriteFont, "" + GeneralVariables.radioVolume, new Vector2(315, 340), Color.White);  //Radio volume
                spriteBatch.DrawString(spriteFont, "" + GeneralVariables.effectVolume, new Vector2(316, 383), Color.Black);  //Effect volume
                spriteBatch.DrawString(spriteFont, "" + GeneralVariables.effectVolume, new Vector2(315, 382), Color.White);  //Effect volume
                // Rows are 42 pixels apart from y = 297. Back puts the pointer at 297, RadioVolume
                // at 339 (level with the radio number at 340), and EffectVolume at 381 (level with
                // the effect number at 382).
                spriteBatch.DrawString(spriteFont, pointImage, new Vector2(180, 298 + (int)menuPosition * 42), Color.Black);  //Pointer
                spriteBatch.DrawString(spriteFont, pointImage, new Vector2(179, 297 + (int)menuPosition * 42), Color.White);  //Pointer
            }
        }
        public void drawCredits()
        {
            // The counter rises once per Draw call while the credits are shown and wraps after
            // 1300. The text therefore starts at y = 768 and climbs one pixel per frame to about y
            // = -532, then starts again from the bottom.
            creditCounter++;
            if (creditCounter > 1300)
                creditCounter = 0;
            String press = "Press <Space> or B-button to go back to pause menu...";
            String creditText = "FenroRix v. ASSEMBLY 2009\n";
            // A second column is built alongside the first, each name line matching a heading
            // line. The blank runs are kept equal, five line breaks each before the greetings, so
            // the rows stay aligned.
            String creditText2 = "by talveVan & brameTix\n";
            creditText    += "Graphic programming\n";
            creditText2 += "pixelfox / talveVan\n";
            creditText    += "2D-graphics and 3d-modeling\n";
            creditText2 += "Modeler3000 / talveVan\n";
            creditText    += "Game logics and other programming\n";
            creditText2 += "logicbyte / talveVan\n";
            creditText    += "Main theme\n";
            creditText2 += "tunesmith / brameTix\n";
            creditText    += "Other music, sounds and radio programs\n";
            creditText2 += "soundwave / talveVan\n";
            creditText += "\n";
            creditText2 += "\n";
            creditText += "\n\n\n\nGREETINGS TO:\n";
            creditText2 += "\n\n\n\n\n";
            creditText += "Other brameTix members\n";
            creditText2 += "friendgroup\n";
            spriteBatch.DrawString(spriteFont, press, new Vector2(125, 1), Color.Black);
            spriteBatch.DrawString(spriteFont, press, new Vector2(124, 0), Color.White);
            // Both columns are drawn at scale 2 and the same y, at x = 125 and x = 775.
            spriteBatch.DrawString(spriteFont, creditText, new Vector2(126, 769-creditCounter), Color.Black,0,new Vector2(0,0),2,SpriteEffects.None,0.0f);
            spriteBatch.DrawString(spriteFont, creditText, new Vector2(125, 768-creditCounter), Color.White,0,new Vector2(0,0),2,SpriteEffects.None,0.0f);
            spriteBatch.DrawString(spriteFont, creditText2, new Vector2(776, 769-creditCounter), Color.Black, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(spriteFont, creditText2, new Vector2(775, 768-creditCounter), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0.0f);
        }
        #endregion
    }
}
