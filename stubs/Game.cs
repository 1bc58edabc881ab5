// A stand-in for the XNA Framework 3.1's game loop (see README.md): fixed steps of 1/60 s at
// real-time pace, each an Update and a Draw, with no window. After each Draw, what the frame's
// SpriteBatch calls drew is printed when it differs from the last frame printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        internal static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalRealTime { get; private set; }

        internal void advance()
        {
            // Real time is the fixed step as well, unlike XNA, which measures it by the wall
            // clock.
            ElapsedGameTime = ElapsedRealTime = Step;
            TotalGameTime = TotalRealTime = TotalGameTime + Step;
        }
    }

    public class GameComponent
    {
        /// <summary>
        /// The game is ignored here; XNA's GameComponent keeps it in its Game property.
        /// </summary>
        public GameComponent(Game game) { }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public virtual void Draw(GameTime gameTime) { }
    }

    public class GameComponentCollection : List<GameComponent>
    {
    }

    public class GraphicsDeviceManager
    {
        GraphicsDevice device;

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }

        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.graphicsDeviceManager = this;
        }

        /// <summary>
        /// Made on first use, with the preferred back-buffer size.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get
            {
                if (device == null)
                    device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
                return device;
            }
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        bool exiting;

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; private set; }

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager(null);
        }

        /// <summary>
        /// Runs steps until Exit is called or the stand-in keyboard's input ends.
        /// </summary>
        public void Run()
        {
            // A new run reads its input afresh.
            Keyboard.framesLeft = 0;
            Initialize();
            GameTime gameTime = new GameTime();
            Stopwatch clock = Stopwatch.StartNew();
            string lastPrinted = "";
            for (long frame = 1; !exiting && Keyboard.nextFrame(); frame++)
            {
                gameTime.advance();
                Update(gameTime);
                if (exiting)
                    break;
                GraphicsDevice device = graphicsDeviceManager.GraphicsDevice;
                device.drawn.Clear();
                Draw(gameTime);
                string drawn = string.Concat(device.drawn.ConvertAll(line => "\n  " + line));
                if (drawn != lastPrinted)
                {
                    lastPrinted = drawn;
                    Console.WriteLine("frame " + frame + drawn);
                }
                TimeSpan ahead = gameTime.TotalRealTime - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                    Thread.Sleep(ahead);
            }
            UnloadContent();
        }

        public void Exit() { exiting = true; }

        /// <summary>
        /// Initializes the components, then loads the content.
        /// </summary>
        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components.ToArray())
                component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in Components.ToArray())
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in Components.ToArray())
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                    drawable.Draw(gameTime);
            }
        }

        /// <summary>
        /// Nothing is released here, unlike XNA, whose Dispose frees the graphics device and the
        /// content.
        /// </summary>
        public void Dispose() { }
    }
}
