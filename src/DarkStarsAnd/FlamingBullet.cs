using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    /// <summary>
    /// A fireball that grows, leaves a spark every frame and sheds a small fading fireball every 50
    /// ms, including while it is disabled and fading out.
    /// </summary>
    class FlamingBullet : Bullet
    {
        private float msSinceSparked;
        private float msSparkThreshold;
        private float msSinceFired;
        private float msFiredThreshold;
        private Texture2D sparkSheet;
        private Texture2D fireballSprite;
        private FieldManager fieldManager;
        /// <summary>
        /// Creates a fireball bullet 
        /// </summary>
        /// <param name="newPlayer">The player this bullet belongs to</param>
        /// <param name="newPosition">The position to start at</param>
        /// <param name="newDirection">The direction to start moving in</param>
        /// <param name="newSpeed">The speed to move at in pixels per second</param>
        /// <param name="newScale">The scale to draw the bullet at</param>
        /// <param name="newSprite">The sprite to draw this bullet's hitbox with</param>
        /// <param name="newAnimation">The animation to play for this bullet. If null, just uses the sprite.</param>
        /// <param name="newGraphicsDevice">The graphics device to render bullets with</param>
        public FlamingBullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection, float newSpeed, float newScale, float newOpacity, Texture2D newSprite, Texture2D newSparkSprite, Texture2D newFireballSprite, Animation newAnimation, GraphicsDevice newGraphicsDevice, FieldManager newFieldManager)
            : base(newPlayer, newPosition, newDirection, newSpeed, newScale, newOpacity, newSprite, newAnimation, newGraphicsDevice)
        {
            sparkSheet = newSparkSprite;
            fieldManager = newFieldManager;
            fireballSprite = newFireballSprite;
            msSinceFired = 0;
            msSinceSparked = 0;
            msFiredThreshold = 50;
            msSparkThreshold = 0;

        }

        /// <summary>
        /// Updates the bullet
        /// </summary>
        /// <param name="gameTime">GameTime object for framerate independance</param>
        public override void Update(GameTime gameTime)
        {
            // Milliseconds is only the 0-999 part of the elapsed TimeSpan, so deltaTime and both
            // timers count just that part.
            float deltaTime = (float)gameTime.ElapsedGameTime.Milliseconds / 1000;


            msSinceFired += gameTime.ElapsedGameTime.Milliseconds;
            msSinceSparked += gameTime.ElapsedGameTime.Milliseconds;

            position += direction * speed * deltaTime;

            if (!isDisabled && scale < maxScale)
            {
                // Grows by 30 per second and is clamped so it never passes maxScale.
                scale += 30 * deltaTime;
                if (scale > maxScale)
                {
                    scale = maxScale;
                }
            }
            // One spark per frame, offset by up to 15 scaled pixels on each axis.
            fieldManager.ExplosionAnimations.Add(new Animation(position + new Vector2(MyMathHelper.RandomFloat(-15 * resScale, 15 * resScale), MyMathHelper.RandomFloat(-15 * resScale, 15 * resScale)), sparkSheet, Color.Orange, new Vector2(8, 1), 200, new Vector2(resScale, resScale), 0, 1f, false, "middle"));

            if (msSinceFired >= msFiredThreshold)
            {
                // A random heading in whole degrees.
                int degrees = MyMathHelper.RandomInt(0, 360);
                fieldManager.Bullets.Add(new FadingBullet(player, position, MyMathHelper.RadiansToVector2(MyMathHelper.DegreesToRadians(degrees)), .5f, MyMathHelper.RandomFloat(12f, 16f), 2f, 1f, fireballSprite, null, graphicsDevice));
                // Reset to 0 rather than reduced by the threshold, so leftover time is dropped and
                // at most one fireball spawns per frame.
                msSinceFired = 0;
            }

            if (isDisabled)
            {
                // At 4 per second, a scale of 2 reaches 0 in half a second. Whichever runs out
                // first, scale or animation opacity, ends the bullet.
                scale -= 4 * deltaTime;
                opacity -= 4 * deltaTime;
                if (animation != null)
                {
                    animation.Opacity -= 4 * deltaTime;
                    if (animation.Opacity <= 0)
                    {
                        isActive = false;
                    }
                }
                if (scale <= 0)
                {
                    isActive = false;
                }
            }

            if (animation != null)
            {
                //update the animation
                animation.Update(gameTime, position, radianHeading);
            }

            // Bullets get a quarter-screen margin before removal. A width of 1280 removes them
            // past X 1600 or below X -320.
            if (position.X > _width * 1.25 || position.X < 0 + _width * -.25 || position.Y > _height * 1.25 || position.Y < 0 + _height * -.25)
            {
                isActive = false;
            }

            prevPosition = position;
        }
    }
}
