/*
 * Base class for screens run by the GameStateManager. Its constructor fetches the shared
 * SpriteBatch, GraphicsDevice, state manager and ContentManager from GameServices. It also loads
 * the two common fonts and records the play window size and resolution ratio. Subclasses get all
 * of these by passing the game through base(...). Update, Draw and UpdateSaveFile are empty hooks
 * for subclasses to override.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd
{
    class GameState
    {
        /// <summary>
        /// Subclasses call Update on this at the start of their own Update. That fills
        /// InputSnapshots with the current frame's input before Contains checks read it.
        /// </summary>
        public InputTranslator 
            inputTranslator;
        protected List<InputSnapshot>
            inputSnapshots;
        protected SpriteBatch
            spriteBatch;
        protected GraphicsDevice
            graphicsDevice;
        protected GameStateManager
            stateManager;
        protected ContentManager
            contentManager;
        protected Game1
            game;
        protected MouseState
            oldState,
            newState;
        protected KeyboardState
            newKeyState,
            oldKeyState;
        protected GamePadState
            newPadState,
            oldPadState;
        protected SpriteFont
            testFont,
            deathMessageFont;
        protected Texture2D
            wrapperBackgroundSprite;
        protected List<bool>
            modList;
        private Vector2 
            playOrigin,
            playSize,
            playDim;
        protected int
            _width,
            _height;
        protected float
            resScale;
        public GameState(Game1 game1)
        {
            inputTranslator = new InputTranslator();
            inputSnapshots = new List<InputSnapshot>();
            spriteBatch = GameServices.GetService<SpriteBatch>();
            graphicsDevice = GameServices.GetService<GraphicsDevice>();
            stateManager = GameServices.GetService<GameStateManager>();
            contentManager = GameServices.GetService<ContentManager>();
            game = game1;
            testFont = contentManager.Load<SpriteFont>("SpriteFonts/TestFont");
            deathMessageFont = contentManager.Load<SpriteFont>("SpriteFonts/deathMessageFont");
            // Subclasses multiply this ratio into their sprite and text scales.
            resScale = Resolution.GetResolutionRatio();
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;
        }

        public virtual void Update(GameTime gameTime)
        {

        }
        public virtual void UpdateSaveFile(int levelIndex, int soulScore, int mawScore)
        {

        }
        /// <summary>
        /// Pops this state on a Back input. It reads whatever inputTranslator last collected, so it
        /// must be called after inputTranslator.Update.
        /// </summary>
        public void CheckBack()
        {
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots))
            {
                stateManager.PopGameState();
            }
        }
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
