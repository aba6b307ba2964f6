/*
 * Owns a stack of game states and runs only the topmost one each frame. Update forwards to that
 * state when the stack is not empty. Draw has the state render into an off-screen target sized to
 * the play window, then stretches that target onto the device screen inside a rectangle fitted to
 * a 0.6 width-to-height ratio, nudged by a random offset on any frame when Shaken is set. The same
 * static rectangle lets GetTouchScale map screen touches back into play-window coordinates, so the
 * constructor must run before any state calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Android.Media;
using Android.Util;

namespace DarkStarsAnd 
{
    class GameStateManager
    {
        // Android call
        Activity1 andAct;

        // set up the scaling according to the device, can be changeable
        // RenderTarget to show onscreen
        RenderTarget2D renderTarget;
        // Device to save (how the game will appear on screen)
        GraphicsDevice device;
        ContentManager contentManager;
        /// <summary>
        /// dst is where the play-window target lands on the screen; it is static and set only in
        /// the constructor, so GetTouchScale has no usable mapping before a manager exists.
        /// </summary>
        static Rectangle dst, bounds;

        static int _width;
        static int _height;

        //origin and dest rectangle
        Vector2 origin;

        //graphics pieces
        Texture2D wrapperBackgroundSprite;
        Texture2D wrapperBackground2Sprite;
        Texture2D scoreboxSprite;
        Texture2D adContainerSprite;

        //text pieces
        SpriteFont font;

        float resScale;

        /// <summary>
        /// Only the top of this stack is updated and drawn; states beneath it sit untouched until
        /// the ones above are popped.
        /// </summary>
        Stack<GameState> stateStack = new Stack<GameState>();

        int wrapWidth, wrapHeight;

        // test
        int score = 0;

        // menustart toggle
        bool menuStartTrigger;

        // Soul Release things
        Texture2D soulSheet;
        List<Animation> souls;
        static bool soulRelease = false;

        // Screen shake
        private static bool shaken = false;

        // property
        public static bool Shaken { get { return shaken; } set { shaken = value; } }


        // FPS Calculations
        int tickindex = 0;
        int ticksum = 0;
        int[] ticklist;
        int MAXSAMPLES = 100;
        int dt;




        public GameStateManager(ContentManager newContentManager, GraphicsDevice newDevice, Activity1 newAndAct)
        {
            andAct = newAndAct;
            this.device = newDevice;
            contentManager = newContentManager;

            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;

            origin = Resolution.TargetPlayWindowOrigin;
            renderTarget = new RenderTarget2D(device, _width, _height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            //width based resolution ratio scaling
            resScale = Resolution.GetResolutionRatio();
            score = 0;
            adContainerSprite = contentManager.Load<Texture2D>("Menus/adContainerSprite");
            // menustart toggle
            menuStartTrigger = false;

            // fps calculation arrays everything
            ticklist = new int[MAXSAMPLES];

            // ad screen scale
            bounds = device.Viewport.Bounds;
            // Picks whether to fill the screen width or height. Example: 1080x1920 gives 0.5625,
            // at or under 0.6, so height = (int)(1080 / 0.6 + 0.5) = 1800 and dst = (0, 0, 1080,
            // 1800); 1200x1920 gives 0.625, so width = 1152, left = (1200 - 1152) / 2 = 24 and dst
            // = (24, 0, 1152, 1920).
            float resolutionRatio = ((float)bounds.Width / bounds.Height);
            float gameRatio = (.6f);
            if (resolutionRatio <= gameRatio)
            {
                // scale to fit width
                int height = (int)((bounds.Width / gameRatio) + .5f);//adding .5f for rounding
                int top = (bounds.Height - height) / 2;
                //scaled up
                dst = new Rectangle(0, 0, bounds.Width, height); 
            }
            else
            {
                // scale to fit height
                int width = (int)((bounds.Height * gameRatio) + .5f);
                int left = (bounds.Width - width) / 2;
                // scaled up
                dst = new Rectangle(left, 0, width, bounds.Height);
            }
            font = contentManager.Load<SpriteFont>("SpriteFonts/TestFont");
            andAct.CreateBannerAd();
        }



        /// <summary>
        /// Removes the horizontal offset and scales both axes by _width / dst.Width; Y gets no
        /// offset since dst.Y is always 0. Example: _width 360 and dst (24, 0, 1152, 1920) turn a
        /// touch at (600, 960) into (576 * 0.3125, 960 * 0.3125) = (180, 300).
        /// </summary>
        public static Vector2 GetTouchScale(Vector2 input)
        {
            return new Vector2((input.X - dst.X) * ((float)_width / dst.Width), input.Y * ((float)_width / dst.Width));
        }



        // return the current gameState
        public GameState getGameState()
        {
            // Peek throws InvalidOperationException on an empty stack, so check isEmpty first when
            // the stack may be empty.
            return stateStack.Peek();
        }



        // remove the top pushed gameState
        public GameState PopGameState()
        {
            return stateStack.Pop();
        }


        // add a new pushed gameState
        public void PushGameState(GameState gameState)
        {
            stateStack.Push(gameState);
        }



        /// <summary>
        /// Pops the top state and pushes that same object back, leaving the stack in the same
        /// order; an empty stack throws from Pop.
        /// </summary>
        public void ReplaceGameState()
        {
            GameState temp = stateStack.Pop();
            stateStack.Push(temp);
        }



        public void Update(GameTime gameTime)
        {
            if (!isEmpty())
            {
                stateStack.Peek().Update(gameTime);
            }
            


            // Milliseconds is only the millisecond part of the elapsed TimeSpan, so it stays
            // within 0 to 999.
            dt = gameTime.ElapsedGameTime.Milliseconds;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Cleared before the target switch, so screen area outside dst stays black.
            device.Clear(Color.Black);

            device.SetRenderTarget(renderTarget);
            // A state's Draw may End and re-Begin this batch, as the main menu does for its reset
            // screenshot, so it must leave a batch open for the End below.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);

            stateStack.Peek().Draw(spriteBatch);
            // Drawn after the state, so this dark bar covers the top 33 * resScale pixels of the
            // play window.
            spriteBatch.Draw(adContainerSprite, new Rectangle(0, 0, _width, (int)(33 * resScale)), null, Color.DarkGray, 0.0f, new Vector2(0, 0), SpriteEffects.None, 0);

            spriteBatch.End();



            device.SetRenderTarget(null);

            // DRAW STACK-BASED SCREEN SHAKES
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            Vector2 shakeDir;
            Rectangle tempBackDest;
            if (shaken)
            {
                // Shake bound is 5% of the play-window width times resScale, used for both axes.
                float shakesize = (_width * .05f) * resScale;

                shakeDir = new Vector2(MyMathHelper.RandomInt((int)(-shakesize), (int)shakesize), MyMathHelper.RandomInt((int)(-shakesize), (int)(shakesize)));
                // Clearing the flag here means each time Shaken is set the picture moves for a
                // single frame only.
                shaken = false;
            }
            else
            {
                shakeDir = new Vector2(0, 0);
            }
            
            // Rectangle is a struct, so offsetting this copy leaves dst unchanged for later frames
            // and for GetTouchScale.
            tempBackDest = dst;
            tempBackDest.X += (int)shakeDir.X;
            tempBackDest.Y += (int)shakeDir.Y;
            spriteBatch.Draw(renderTarget, tempBackDest, Color.White);
            spriteBatch.End();
        }

        public bool isEmpty()
        {
            if (stateStack.Count() == 0)
            {
                return true;
            }

            return false;
        }

        public GameState GetState()
        {
            return stateStack.Peek();
        }
    }
}
