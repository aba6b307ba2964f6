using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace DarkStarsAnd
{
    class RevolvingBullet : Bullet
    {

        #region Fields

        protected float revolveSpeed;
        protected float radians;
        protected float radius;
        protected Vector2 originalPosition;
        Vector2 displacement;
        List<Vector2> prevPositions;
        int maxPrevPosListSize;
        int positionsToRemove;

        
        #endregion
        #region Properties
        public override bool IsActive
        {
            get 
            {
                // This tests the centre of revolution, not the drawn position. It allows a margin
                // of 66% of the screen past each edge. With _width 480, X stays active from -316.8
                // to 796.8.
                if (!isActive || originalPosition.X > _width * 1.66 || originalPosition.X < _width * -.66 || originalPosition.Y > _height * 1.66 || originalPosition.Y < _height * -.66)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Creates a bullet
        /// </summary>
        /// <param name="newPlayer">The player this bullet belongs to</param>
        /// <param name="newPosition">The position to start at</param>
        /// <param name="newDirection">The direction to start moving in</param>
        /// <param name="newRadius">The radius to revolve at</param>
        /// <param name="newRevolveSpeed">The revolve speed in degrees per second</param>
        /// <param name="newSpeed">The speed to move at in pixels per second</param>
        /// <param name="newScale">The scale to draw the bullet at</param>
        /// <param name="newSprite">The sprite to draw this bullet's hitbox with</param>
        /// <param name="newAnimation">The animation to play for this bullet. If null, just uses the sprite.</param>
        /// <param name="newGraphicsDevice">The graphics device to render bullets with</param>
        public RevolvingBullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection, float newRadius, float newRevolveSpeed, float newSpeed, float newScale, float newOpacity, Texture2D newSprite, Animation newAnimation, GraphicsDevice newGraphicsDevice)
            : base(newPlayer, newPosition, newDirection, newSpeed, newScale, newOpacity, newSprite, newAnimation, newGraphicsDevice)
        {
            radius = newRadius;
            // Stored in radians because the parameter is in degrees per second and the angle below
            // accumulates radians.
            revolveSpeed = MyMathHelper.DegreesToRadians(newRevolveSpeed);

            originalPosition = position;

            
            position += displacement;
            radians = 0;
            

            prevPositions = new List<Vector2>();
            maxPrevPosListSize = 2;
            positionsToRemove = 0;
        }

        /// <summary>
        /// Updates the bullet
        /// </summary>
        /// <param name="gameTime">GameTime object for framerate independance</param>
        public override void Update(GameTime gameTime)
        {

            if (!isDisabled && scale < maxScale)
            {
                // Growth is 0.008 per ms, so a 16 ms frame adds 0.128. The clamp further down
                // handles overshoot past maxScale.
                scale += (float)(.008 * gameTime.ElapsedGameTime.Milliseconds);
            }

            if (isDisabled)
            {
                // A disabled bullet shrinks and fades at 4 per second, and its animation fades at
                // 2 per second. Whichever reaches zero first deactivates it.
                scale -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                opacity -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                if (animation != null)
                {
                    animation.Opacity -= 2f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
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

            // The centre moves in a straight line at speed pixels per second. The drawn bullet
            // circles this centre.
            originalPosition += direction * speed * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);

            radians += revolveSpeed * (gameTime.ElapsedGameTime.Milliseconds) / 1000;
            position = MyMathHelper.RotateAboutOrigin(gameTime, originalPosition, revolveSpeed, radius, radians);

            // The clamp comes after growth because one frame's step can pass maxScale.
            if (scale > maxScale)
            {
               scale = maxScale;
            }
            if (animation != null)
            {
                //update the animation
                animation.Update(gameTime, position, radianHeading);
            }
        }
        /// <summary>
        /// Draws the bullet using it's animation, or the bullet's sprite if no animation is set
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch to draw the bullet with</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (animation != null)
                animation.Draw(spriteBatch);
            else
                spriteBatch.Draw(sprite, position, null, Color.White * this.opacity, radianHeading, Origin, scale, SpriteEffects.None, 0);
        }
        #endregion
    }
}
