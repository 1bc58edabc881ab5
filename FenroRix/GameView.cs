using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Objectlibrary;

namespace FenroRix{

    /// <summary>
    /// This is the GameView aka GameState abstract class.
    /// </summary>
    abstract class GameView : DrawableGameComponent{
        public GraphicsDeviceManager graphics;
        
        public SpriteBatch spriteBatch;
        public SpriteFont spriteFont;
        public ContentManager Content;
        public List<Car>cars;
        public int carIndex;//index for cars
        public SoundManager sounds;

        public GeneralVariables.MENUMESSAGES status;
        
        public GameView(Game owner, GraphicsDeviceManager g, ContentManager c,SoundManager s) : base(owner) {
            graphics = g;
            Content = c;
            sounds = s;
            spriteBatch= new SpriteBatch(graphics.GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("Arial");
            
            // Status starts at NOTHING, which is 1, since 0 breaks the game's menu handling.
            status = GeneralVariables.MENUMESSAGES.NOTHING;//keep the return to be error-resistant. if this returns 0 the game will break.
        }

        /// <summary>
        /// Copy of Load content of DrawablegameObject
        /// </summary>
        /// <param name="c">A list of the cars and its index that are applicable to the State.</param>
        public virtual void loadContent(List<Car>c,int ci) {cars = c;carIndex = ci; }//add this in the Constructor to define the car
        public virtual void loadContent() { }//to be overridden. for default menus. Menus do not apply any variables.

        /// <summary>
        /// Polled each frame by the owner to find out which view to switch to.
        /// </summary>
        public virtual GeneralVariables.MENUMESSAGES pollView() { return status;}
        //MUST BE OVERRIDED
        public abstract void setActive();
    }
}
