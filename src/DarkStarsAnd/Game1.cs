/*
 * Hosts the game loop. LoadContent places the sprite batch, graphics device and content manager in
 * GameServices, then creates the state manager and pushes the main menu. Every Update and Draw is
 * handed to the state manager before the base class runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    class Game1 : Game
    {
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private GameStateManager stateManager;
        private Activity1 activity;

        public Game1(Activity1 newActivity)
        {
            activity = newActivity;
            graphics = new GraphicsDeviceManager(this);
            // a portrait window at the play window's ratio of 0.6
            graphics.PreferredBackBufferWidth = 432;
            graphics.PreferredBackBufferHeight = 720;
            // Asks for portrait only, so the width stays the shorter side.
            graphics.SupportedOrientations = DisplayOrientation.Portrait;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            GameServices.AddService<SpriteBatch>(spriteBatch);
            GameServices.AddService<GraphicsDevice>(GraphicsDevice);
            GameServices.AddService<ContentManager>(Content);

            // Made after the three services are registered, so it and anything it creates can look
            // them up; the activity is passed on to it.
            stateManager = new GameStateManager(Content, GraphicsDevice, activity);
            GameServices.AddService<GameStateManager>(stateManager);
            stateManager.PushGameState(new MainMenuState(this));
        }

        protected override void Update(GameTime gameTime)
        {
            stateManager.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            stateManager.Draw(spriteBatch);
            base.Draw(gameTime);
        }
    }
}
