// A stand-in for the XNA Framework 3.1's input (see README.md). The keyboard reads standard
// input, a line at a time: "FRAMES [KEY ...]" holds those keys down for FRAMES frames. The game
// pad is never connected.
using System;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys { A, D, Q, S, W, Up, Down, Left, Right, Enter, Space, Escape, LeftControl, F1, F2, F5 }

    public enum ButtonState { Released, Pressed }

    public enum Buttons
    {
        A, B, X, Y, Back, Start, DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftThumbstickUp, LeftThumbstickDown, LeftThumbstickLeft, LeftThumbstickRight
    }

    public struct KeyboardState : IEquatable<KeyboardState>
    {
        // One bit a key that is down.
        int down;

        public KeyboardState(params Keys[] keys)
        {
            down = 0;
            foreach (Keys key in keys)
                down |= 1 << (int)key;
        }

        public bool IsKeyDown(Keys key) { return (down & 1 << (int)key) != 0; }

        public static bool operator ==(KeyboardState a, KeyboardState b) { return a.down == b.down; }
        public static bool operator !=(KeyboardState a, KeyboardState b) { return a.down != b.down; }
        public bool Equals(KeyboardState other) { return this == other; }
        public override bool Equals(object obj) { return obj is KeyboardState && this == (KeyboardState)obj; }
        public override int GetHashCode() { return down; }
    }

    public static class Keyboard
    {
        static KeyboardState state;
        internal static int framesLeft;

        public static KeyboardState GetState() { return state; }

        /// <summary>
        /// Moves to the next frame, reading the next line when the last one's frames are over;
        /// false when the input has ended.
        /// </summary>
        internal static bool nextFrame()
        {
            while (framesLeft <= 0)
            {
                string line = Console.In.ReadLine();
                if (line == null)
                    return false;
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                framesLeft = int.Parse(words[0]);
                state = new KeyboardState(words.Skip(1).Select(word => Enum.Parse<Keys>(word)).ToArray());
            }
            framesLeft--;
            return true;
        }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadButtons
    {
        public ButtonState X;
    }

    /// <summary>
    /// A pad that isn't connected: nothing pressed, sticks and triggers at zero.
    /// </summary>
    public struct GamePadState
    {
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
        public GamePadTriggers Triggers { get { return new GamePadTriggers(); } }
        public GamePadButtons Buttons { get { return new GamePadButtons(); } }

        public bool IsButtonDown(Buttons button) { return false; }
        public bool IsButtonUp(Buttons button) { return true; }

        public static bool operator ==(GamePadState a, GamePadState b) { return true; }
        public static bool operator !=(GamePadState a, GamePadState b) { return false; }
        public override bool Equals(object obj) { return obj is GamePadState; }
        public override int GetHashCode() { return 0; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }
}
