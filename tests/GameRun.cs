using System;
using System.IO;
using System.Reflection;
using FenroRix;

namespace FenroRix.Tests
{
    /// <summary>
    /// Runs the game as a player does, from its start, on a key script fed to the stand-in
    /// keyboard, and keeps what the stand-in screen and speaker printed.
    /// </summary>
    class GameRun
    {
        public Game1 game;
        public string output;
        // The script's lines that the game never read, because it quit first.
        public string inputLeft;

        public GameRun(string script)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            StringWriter printed = new StringWriter();
            StringReader keys = new StringReader(script);
            Console.SetIn(keys);
            Console.SetOut(printed);
            try
            {
                using (game = new Game1())
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            output = printed.ToString();
            inputLeft = keys.ReadToEnd();
        }

        /// <summary>
        /// One of Game1's own fields, such as its cars or views.
        /// </summary>
        public T field<T>(string name)
        {
            return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }
    }
}
