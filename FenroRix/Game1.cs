using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Objectlibrary;

namespace FenroRix
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        
        RacingGameView racingView;
        GameView menuView;
        TuningGameView tuningView;

        
        GameView currentView;
        List<Car> cars;
        List<GameModel> activeModels;
        List<GameModel> passiveModels;
        CarPartList carParts;
        int carIndex;
        KeyboardState previousKeyboardState;
        GamePadState previousGamePadState;
        SoundManager sounds;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;
            Content.RootDirectory = "Content";
            sounds = new SoundManager(this, Content);

            carIndex = 0;

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            cars = new List<Car>();
            activeModels = new List<GameModel>();
            passiveModels = new List<GameModel>();
            base.Initialize();
        }



        protected override void LoadContent()
        {
            loadCarParts();

            // The player car must be added first: index 0 is used for the rims swap, and the AI
            // loop in completeRacingGameView assumes every later entry is an AICar.
            cars.Add(new Car(Content.Load<Model>(@"Models\Cars\Eskortti2"), "Es'card", new Vector3(7875, 0, -17000), 1179, 127, 200f, 1f, 160f, carParts, 0, Content));
            if (GeneralVariables.hasAICars)
            {
                for (int i = 0; i < GeneralVariables.aiCarCount; i++)
                {
                    // Each AI car starts 3 units further along X and gets 20 more of the sixth
                    // argument, so car 0 has 187 and car 2 has 227.
                    cars.Add(new AICar(Content.Load<Model>(@"Models\Cars\Eskortti2"), "Another AI-Driver", 
                        new Vector3(7875+i*3, 0, -17000), 1179, 187+i*20, 200f, 1f, 220f, carParts, 0, Content, Content.RootDirectory + "/waypoints.xml")); 
                }
            }

            //Exchange the original rims with the sports rims
            cars[0].parts[(int)carParts.carPartsByType[(int)CarPart.carPartType.RIMS].First.Next.Value.type] = carParts.carPartsByType[(int)CarPart.carPartType.RIMS].First.Next.Value;
            

            // The terrain is prepared asynchronously; completeRacingGameView runs on terrainReady,
            // so the handler is attached before loadContent starts the work.
            racingView = new RacingGameView(this, graphics, Content, sounds);
            racingView.terrainReady += completeRacingGameView;
            racingView.loadContent(cars, carIndex);
            menuView = new MenuView(this, graphics, Content, sounds);
            menuView.loadContent();
            tuningView = new TuningGameView(this, graphics, Content, carParts, sounds);
            tuningView.loadContent(cars, carIndex);
            // The menu is the only view in Components at start; the racing view is added only when
            // PLAYGAME arrives.
            currentView = menuView;
            currentView.setActive();
            Components.Add(currentView);
            currentView.Draw(new GameTime());
            
        }


        /// <summary>
        /// Called once the terrain exists, so AI cars can be given the terrain and barrels placed
        /// at ground height.
        /// </summary>
        private void completeRacingGameView(object sender)
        {
            if (GeneralVariables.hasAICars)
            {
                // Starts from index 1 because index 0 is the player car.
                for (int i = 0; i < cars.Count - 1; i++)
                {
                    //Adding KI stuff to the car
                    ((AICar)cars[i + 1]).addStuff(racingView.terrain);
                }
                // Waypoints are read from the first AI car only, so all AI cars are taken to share
                // one route.
                Vector2[] waypoints = ((AICar)cars[1]).wayPoints;
                Vector3 tree;
                foreach (Vector2 point in waypoints)
                {
                    tree = new Vector3(point.X, 0, point.Y);
                    // The waypoint gives only X and Z; the height is taken from the terrain so the
                    // barrel sits on the ground.
                    tree.Y = racingView.terrain.getHeight(tree);
                    racingView.addTrees(new GameModel(Content.Load<Model>(@"Models\Barrel"), tree, 200));
                }

            }

            // Setting hasLoaded after the models are added lets the menu know the race can be
            // started.
            racingView.addModels(passiveModels, activeModels);
            ((MenuView)menuView).hasLoaded = true;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {

        }

        public void loadCarParts()
        {
            carParts = Content.Load<CarPartList>("carParts");
            // Fills carPartsByType, which LoadContent relies on for the rims swap.
            carParts.initialize();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // A view change takes effect in the same frame: the old view is removed from
            // Components before the new one is added.
            GeneralVariables.MENUMESSAGES message = currentView.pollView();
            if (message == GeneralVariables.MENUMESSAGES.PLAYGAME)
            {
                Components.Remove(currentView);
                currentView = racingView;
                currentView.setActive();
                Components.Add(currentView);
            }
            if (message == GeneralVariables.MENUMESSAGES.QUITGAME)
            {
                Exit();
            }
            GeneralVariables.update();
            KeyboardState keyboardState = GeneralVariables.currentKeyboardState;  
            GamePadState gamePadState = GeneralVariables.currentGamePadState;  
            
            // Keys act only when the input state changes, so a held key toggles or skips once
            // instead of every frame.
            if (keyboardState != previousKeyboardState || gamePadState != previousGamePadState)
            {
                if (keyboardState.IsKeyDown(Keys.F1)) //Debug
                {
                    racingView.watchingComputer = ! racingView.watchingComputer;
                }
                if (keyboardState.IsKeyDown(Keys.F5))
                {
                    sounds.nextTrack();
                }
                // F2 in the menu opens the garage.
                if (keyboardState.IsKeyDown(Keys.F2) && currentView == menuView)
                {
                    Components.Remove(currentView);
                    currentView = tuningView;
                    Components.Add(currentView);
                    currentView.setActive();
                }
                if (currentView == racingView || currentView == tuningView)
                {
                    // Escape also matches the Ctrl+Escape exit check below, so the game leaves the
                    // race and then exits in the same frame.
                    if (keyboardState.IsKeyDown(Keys.Escape) || gamePadState.IsButtonDown(Buttons.Start))
                    {
                        if (currentView == tuningView)
                            tuningView.restoreCars();
                        Components.Remove(currentView);
                        currentView = menuView;
                        Components.Add(currentView);
                        currentView.setActive();
                    }

                }
                if (keyboardState.IsKeyDown(Keys.LeftControl) && keyboardState.IsKeyDown(Keys.Escape) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    Exit();
                }
            }
            // Stored after handling so the next frame can detect changes.
            previousKeyboardState = keyboardState;
            previousGamePadState = gamePadState;

            sounds.Update(gameTime);
            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
