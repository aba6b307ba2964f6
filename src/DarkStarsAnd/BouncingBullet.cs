/*
 * A projectile that reflects off the play window edges a set number of times, fading with each
 * bounce, and then travels straight on. Update grows or shrinks it, reflects its direction at the
 * edges, moves it by elapsed time, and records the heading that Draw uses to point the sprite
 * along its path, so Update must run before Draw each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class BouncingBullet : Bullet
    {

        ////////////////////////
        /// VARIABLES ///
        ////////////////////////
        


        //Bullet Construction Variables
        //How many times a bullet can bounce, and skip its movement vector.
        int bounces;

        //The bullet will fade as it nears its max. This stores the max.
        int originalBounces;



        public BouncingBullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection,
            float newSpeed, int newBounces, float newScale, float newOpacity, Texture2D newSprite, Animation newAnimation,
            GraphicsDevice newGraphicsDevice) : base(newPlayer, newPosition, newDirection, newSpeed, newScale, newOpacity, newSprite, newAnimation, newGraphicsDevice)
        {
            // bounces counts down with each reflection, while originalBounces keeps the starting
            // count as the fixed denominator of the fade fraction.
            bounces = newBounces;
            originalBounces = bounces;
        }


        public override void Update(GameTime gameTime)
        {

            if (!isDisabled && scale < maxScale)
            {
                // Grows by 0.008 per elapsed millisecond scaled by resScale, so a 16 ms frame at
                // resScale 1 adds 0.128.
                scale += 0.008f * gameTime.ElapsedGameTime.Milliseconds * resScale;
            }
            // Once disabled, scale and opacity drop by 4 per second, and the bullet deactivates
            // when either scale or the animation's opacity reaches zero.
            if (isDisabled)
            {
                //Temporary Scale Subtraction
                scale -= 4.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;
                opacity -= 4.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;

                if (animation != null)
                {
                    animation.Opacity -= 4.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;

                    //Probably Redundant
                    if (animation.Opacity <= 0.0f)
                    {
                        isActive = false;
                    }

                }

                //If scale < 0        
                if (scale <= 0.0f)
                {
                    isActive = false;
                }
            }

            // Each edge crossed flips one direction component and spends a bounce, so a corner hit
            // spends two in one frame; at zero the bullet stops reflecting.
            if (bounces > 0)
            {
                if (position.X >= _width)
                {
                    direction.X = -direction.X;
                    bounces--;
                    if (bounces > 0)
                    {
                        // Fades by the share of bounces still left: starting with 4, the bounces
                        // leave 3, 2 and 1 and cut opacity by 0.75, 0.5 and 0.25, while the last
                        // bounce, leaving 0, cuts nothing.
                        opacity -= ((float)bounces / originalBounces);
                    }
                }
                if (position.X <= playWindowOrigin.X)
                {
                    direction.X = -direction.X;
                    bounces--;
                    if (bounces > 0)
                    {
                        opacity -= ((float)bounces / originalBounces);
                    }
                }

                if (position.Y >= _height)
                {
                    direction.Y = -direction.Y;
                    bounces--;
                    if (bounces > 0)
                    {
                        opacity -= ((float)bounces / originalBounces);
                    }
                }
                if (position.Y <= playWindowOrigin.Y)
                {
                    direction.Y = -direction.Y;
                    bounces--;
                    if (bounces > 0)
                    {
                        opacity -= ((float)bounces / originalBounces);
                    }
                }
            }

            // Moves after any reflection, so a bullet at an edge heads back inward within the same
            // frame.
            position += direction * speed * gameTime.ElapsedGameTime.Milliseconds / 1000;

            if (animation != null)
            {
                animation.Update(gameTime, position, radianHeading);

            }
            
            // The heading comes from this frame's actual movement rather than from direction,
            // using the same Atan2(-x, y) convention as the base constructor, so the sprite turns
            // to match after each bounce.
            Vector2 rotationVector = position - prevPosition;
            bulletRadFacing = (float)Math.Atan2(-rotationVector.X, rotationVector.Y);
            prevPosition = position;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (animation != null)
            {
                animation.Draw(spriteBatch);
            }
            else
            {
                spriteBatch.Draw(sprite, position, null, Color.White * opacity, bulletRadFacing,
                Origin, scale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
