/*
 * Draws one level's preview as a background sprite with a frame sprite on top, both centred on
 * position and scaled by vectScale, switching the background to a grayscale shader when locked or
 * a tint shader when pressed. Hit-testing uses the frame sprite's size and the resolution ratio,
 * not vectScale. Update is empty, so unlike the base button a pressed flag stays set until other
 * code clears it. MoveHorizontally lets a caller slide the button sideways.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace DarkStarsAnd
{
    class LevelSelectButton : Button
    {
        private bool locked;
        private Vector2 vectScale;
        private bool tripped;
        private int levelIndex;
        private Texture2D levelButtonBoxSprite;
        float glowMaxOpacity;
        float glowMinOpacity;
        float glowOpacity;
        float glowFadeSpeed;
        Effect grayscaleShader;
        Effect washoutEffect;

        #region Properties

        public bool Tripped
        {
            get { return tripped; }
            set { tripped = value; }
        }

        public bool Locked 
        {
            get { return locked; }
            set { locked = value; }
        }

        public Vector2 Position 
        {
            get { return position; }
            set { position = value; }
        }

        public int LevelIndex
        {
            get { return levelIndex; }
        }

        #endregion

        /// <summary>
        /// The base image constructor runs first and supplies the contentManager used below to load
        /// the frame sprite and both effects.
        /// </summary>
        public LevelSelectButton(Vector2 newPosition, Texture2D newSprite, float opac, Vector2 newVectScale, int levelIndex, bool newLocked) : base(newPosition, newSprite)
        {
            position = newPosition;
            this.levelIndex = levelIndex;
            locked = newLocked;
            // The passed texture is stored as the background drawn beneath the frame.
            backgroundSprite = newSprite;
            vectScale = newVectScale;
            levelButtonBoxSprite = contentManager.Load<Texture2D>("Buttons/levelPreviewSprite");
            glowMaxOpacity = 1f;
            glowMinOpacity = 0f;
            glowOpacity = 0f;
            glowFadeSpeed = 3f;
            washoutEffect = contentManager.Load<Effect>("Effects/TintShader");
            grayscaleShader = contentManager.Load<Effect>("Effects/GrayscaleShader");
        }

        public void MoveHorizontally(float speed)
        {
            // The amount is added as given on each call, with no scaling by elapsed time.
            position.X += speed;
        }

        //Determines whether or not the cursor is hovering over the button
        public override bool CheckMouseOver(Vector2 coordinates)
        {
            // Half-extents are 0.75 of the frame sprite's size times resScale: a 200-pixel-wide
            // frame at resScale 1 is hit within ±150 horizontally.
            if (coordinates.X > position.X - levelButtonBoxSprite.Width * .75f * resScale && coordinates.Y > position.Y - levelButtonBoxSprite.Height * .75f * resScale &&
                coordinates.X < position.X + levelButtonBoxSprite.Width * .75f * resScale && coordinates.Y < position.Y + levelButtonBoxSprite.Height * .75f * resScale)
            {
                highlighted = true;
                return true;
            }
            return false;
        }

        public override void Update(GameTime gameTime)
        {
        }

        //Draw the button using the sprite batch passed in:
        public override void Draw(SpriteBatch spriteBatch)
        {
            
        	if(locked)
            {
                // An applied effect pass shades the next sprite only if the caller began the batch
                // in Immediate mode. End then Begin restarts the batch with the default sprite
                // shader, so the frame drawn below is not grayscaled. The batch is left begun in
                // Immediate mode with alpha blending and point clamping, ready for the caller's
                // own End.
                grayscaleShader.CurrentTechnique.Passes[0].Apply();
				spriteBatch.Draw(backgroundSprite, position, null, Color.FloralWhite, 
					0, new Vector2(backgroundSprite.Width / 2, backgroundSprite.Height / 2), vectScale, 
					SpriteEffects.None, 0);

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);
            }
            else if (pressed)
            {
                // Same pattern as the locked case but with the tint effect; locked takes
                // precedence over pressed.
                washoutEffect.CurrentTechnique.Passes[0].Apply();
                spriteBatch.Draw(backgroundSprite, position, null, Color.FloralWhite,
                    0, new Vector2(backgroundSprite.Width / 2, backgroundSprite.Height / 2), vectScale,
                    SpriteEffects.None, 0);

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);
            }
            else
            {
                // Origins use integer division, so a sprite 101 pixels wide is centred at 50.
                spriteBatch.Draw(backgroundSprite, position, null, Color.FloralWhite,
                    0, new Vector2(backgroundSprite.Width / 2, backgroundSprite.Height / 2), vectScale,
                    SpriteEffects.None, 0);
            }
            spriteBatch.Draw(levelButtonBoxSprite, position, null, Color.FloralWhite, 
                0, new Vector2(levelButtonBoxSprite.Width / 2, levelButtonBoxSprite.Height / 2), vectScale, SpriteEffects.None, 0);
            
        }
    }
}
