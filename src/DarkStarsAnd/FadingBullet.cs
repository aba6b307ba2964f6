using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    /// <summary>
    /// A bullet that loses opacity at a set rate and shrinks away once disabled. It goes inactive
    /// when faded out, shrunk to nothing, or well off screen.
    /// </summary>
    class FadingBullet : Bullet
    {
        float fadeSpeed;
        /// <summary>
        /// Creates a bullet that fades out
        /// </summary>
        /// <param name="newPlayer">The player this bullet belongs to</param>
        /// <param name="newPosition">The position to start at</param>
        /// <param name="newDirection">The direction to start moving in</param>
        /// <param name="newFadeSpeed">The opacity lost per second</param>
        /// <param name="newSpeed">The speed to move at in pixels per second</param>
        /// <param name="newScale">The scale to draw the bullet at</param>
        /// <param name="newOpacity">The starting opacity of the bullet</param>
        /// <param name="newSprite">The sprite to draw this bullet's hitbox with</param>
        /// <param name="newAnimation">The animation to play for this bullet. If null, just uses the sprite.</param>
        /// <param name="newGraphicsDevice">The graphics device to render bullets with</param>
        public FadingBullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection, float newFadeSpeed, float newSpeed, float newScale, float newOpacity, Texture2D newSprite, Animation newAnimation, GraphicsDevice newGraphicsDevice)
            : base(newPlayer, newPosition, newDirection, newSpeed, newScale, newOpacity, newSprite, newAnimation, newGraphicsDevice)
        {
            fadeSpeed = newFadeSpeed;
        }

        /// <summary>
        /// Updates the bullet
        /// </summary>
        /// <param name="gameTime">GameTime object for framerate independance</param>
        public override void Update(GameTime gameTime)
        {
            if (!isDisabled && scale < maxScale)
            {
                // Grows at 0.008 per millisecond, which is 8 per second. The clamp below trims any
                // overshoot past maxScale.
                scale += (float)(.008 * gameTime.ElapsedGameTime.Milliseconds);
            }

            if (isDisabled)
            {
                // Disabled bullets shrink and fade at 4 per second on top of the normal fade, so
                // one at scale 1 is gone in a quarter second.
                scale -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                opacity -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                if (scale <= 0)
                {
                    isActive = false;
                }
            }

            // fadeSpeed is opacity lost per second: 0.5 from full opacity lasts about 2 seconds.
            opacity -= fadeSpeed * (gameTime.ElapsedGameTime.Milliseconds) / 1000;

            position += direction * speed * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
            if (scale > maxScale)
            {
                scale = maxScale;
            }
            if (animation != null)
            {
                //update the animation
                animation.Update(gameTime, position, radianHeading);
            }

            // Allows a margin of a quarter of the play window on every side: at width 800 the
            // bullet survives from x -200 to 1000.
            if (position.X > _width * 1.25 || position.X < _width * -.25 || position.Y > _height * 1.25 || position.Y < _height * -.25)
            {
                isActive = false;
            }

            if (opacity <= 0)
            {
                isActive = false;
            }
        }
    }
}
