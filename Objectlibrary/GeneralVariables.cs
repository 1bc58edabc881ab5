#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Objectlibrary
{
    /// <summary>
    /// Settings and input shared by the whole game.
    /// </summary>
    public static class GeneralVariables
    {
        /// <summary>
        /// What a view asks of the game. Leaving the menu by Back plays the game, and its Exit
        /// quits it.
        /// </summary>
        public enum MENUMESSAGES
        {
            NOTHING = 1,
            PLAYGAME,
            QUITGAME,
            POPVIEW = PLAYGAME,
            EXIT = QUITGAME,
            START_SHOWSTARTWINDOW
        }

        public static bool hasAICars = true;
        public static int aiCarCount = 3;
        // Trees a 2500 cells of tree ground.
        public static int treeDensity = 25;

        // The game has a single player, so it is chosen from the start.
        public static bool playerChoosed = true;

        // Amplitudes for the sound categories, from 0 (silent) to 1.
        public static float radioVolume = 0.5f;
        public static float effectVolume = 0.5f;

        public static KeyboardState currentKeyboardState;
        public static GamePadState currentGamePadState;
        public static GamePadState lastGamePadState;
        static KeyboardState lastKeyboardState;

        /// <summary>
        /// Reads the keyboard and the pad, once a frame.
        /// </summary>
        public static void update()
        {
            lastKeyboardState = currentKeyboardState;
            lastGamePadState = currentGamePadState;
            currentKeyboardState = Keyboard.GetState();
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
        }

        public static bool controllerStateChanged()
        {
            return currentKeyboardState != lastKeyboardState || currentGamePadState != lastGamePadState;
        }

        public static void raiseRadioVolume() { radioVolume = step(radioVolume, 0.1f); }
        public static void lowerRadioVolume() { radioVolume = step(radioVolume, -0.1f); }
        public static void raiseEffectVolume() { effectVolume = step(effectVolume, 0.1f); }
        public static void lowerEffectVolume() { effectVolume = step(effectVolume, -0.1f); }

        // Rounded to the tenth, so the menu shows 0.7 and not 0.70000005.
        static float step(float volume, float change)
        {
            return (float)Math.Round(MathHelper.Clamp(volume + change, 0, 1), 1);
        }
    }
}
