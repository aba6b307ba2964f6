/*
 * Steers a bullet toward a target point by turning its heading, which is kept in degrees in [0,
 * 360) with 0 pointing right and angles growing counter-clockwise on screen. Each frame it turns
 * at most turnRadius degrees per second in whichever direction is shorter. After
 * msDeactivationThreshold milliseconds alive it is disabled, then shrinks and fades until it goes
 * inactive. Update takes the target from the caller every frame; the constructor only seeds it
 * with the owning player's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;

namespace DarkStarsAnd
{
    class HomingBullet : Bullet
    {
        private float turnRadius;
        private float headingDegrees;
        private Vector2 targetPosition;
        private float msDeactivationThreshold;
        private float msSinceAlive;
        public override float Radius
        {
            // Collision radius is a quarter of the sprite width times resScale and does not follow
            // the drawn scale.
            get{ return (sprite.Width * resScale / 4); }
        }

        public HomingBullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection, float newSpeed, float newScale, float newOpacity, Texture2D newSprite, Animation newAnimation, GraphicsDevice newGraphicsDevice, float newDeactivationThreshold, float newTurnRadius)
            : base(newPlayer, newPosition, newDirection, newSpeed, newScale, newOpacity, newSprite, newAnimation, newGraphicsDevice)
        {
            turnRadius = newTurnRadius;
            targetPosition = player.Position;
            headingDegrees = MyMathHelper.Vector2ToRadians(newDirection);
            // Wraps a negative angle into [0, 2π) before converting to degrees.
            if (headingDegrees < 0)
                headingDegrees = (float)(2 * Math.PI + headingDegrees);

            headingDegrees = MathHelper.ToDegrees(headingDegrees);
            msDeactivationThreshold = newDeactivationThreshold;
            msSinceAlive = 0;
        }
        public override void Update(GameTime gameTime, Vector2 newTarget)
        {
            
            msSinceAlive += gameTime.ElapsedGameTime.Milliseconds;
            if(msSinceAlive >= msDeactivationThreshold)
            {
                // Nothing in this method clears isDisabled again, so once the threshold passes the
                // bullet only shrinks.
                isDisabled = true;
            }


            if (!isDisabled && scale < maxScale)
            {
                scale += (float)(.008 * gameTime.ElapsedGameTime.Milliseconds);
            }

            if (isDisabled)
            {
                // Shrinking and fading run at 4 per second, so a 16 ms frame takes 0.064 off scale
                // and opacity; either scale or the animation's opacity reaching 0 ends the bullet.
                scale -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                opacity -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
                if (animation != null)
                {
                    animation.Opacity -= 4f * (gameTime.ElapsedGameTime.Milliseconds) / 1000f;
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


            targetPosition = newTarget;

            // Y is negated because screen y grows downward, so a target 100 pixels straight above
            // gives atan2(100, 0), which is 90°.
            float targetDegrees = (float)Math.Atan2(-(targetPosition.Y - position.Y), targetPosition.X - position.X);
            if(targetDegrees < 0)
                targetDegrees =  (float)(2 * Math.PI + targetDegrees);

            targetDegrees = MathHelper.ToDegrees(targetDegrees);

            float clockWiseDist, counterClockWiseDist;

            // Clockwise means decreasing degrees. With heading 10 and target 350, clockwise is 20
            // and counter-clockwise 340, so the turn below goes clockwise and wraps below 0 to
            // near 360.
            if (targetDegrees > headingDegrees)
                clockWiseDist = headingDegrees + (360 - targetDegrees);
            else
                clockWiseDist = headingDegrees - targetDegrees;
            if (targetDegrees > headingDegrees)
                counterClockWiseDist = targetDegrees - headingDegrees;
            else
                counterClockWiseDist = (360 - headingDegrees) + targetDegrees;


            float seconds = (float)gameTime.ElapsedGameTime.Milliseconds / 1000;
            // turnRadius acts as a rate in degrees per second: 180 over a 16 ms frame gives a
            // 2.88° step.
            float headingToTurn = seconds * turnRadius;

            // Caps the step at the raw angle difference so a direct approach stops on the target
            // heading; across the 0/360 seam that raw difference is large, so the cap does not
            // apply there.
            if (Math.Abs(targetDegrees - headingDegrees) < headingToTurn)
                headingToTurn = Math.Abs(targetDegrees - headingDegrees);
            
            if (clockWiseDist < counterClockWiseDist)
            {
                //Clockwise is less
                
                headingDegrees -= headingToTurn;
                if (headingDegrees < 0)
                    headingDegrees = 360 + headingDegrees;
            }
            else
            {
                //counterClockWiseDist
                headingDegrees += headingToTurn;
                headingDegrees = headingDegrees % 360;
            }

            position.X += speed * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * (float)Math.Cos(MathHelper.ToRadians(headingDegrees));
            position.Y += speed * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000) * (float)-Math.Sin(MathHelper.ToRadians(headingDegrees));
            // Rotation used by the sprite path in Draw; the animation instead receives the
            // unnegated heading in radians.
            radianHeading = -MathHelper.ToRadians(headingDegrees) - MathHelper.PiOver2;
            // Second growth step on top of the 0.008 per ms above, so a 16 ms frame adds 0.208;
            // neither step is clamped to maxScale in this method.
            if (!isDisabled && scale < maxScale)
            {
                scale += (float)(.005 * gameTime.ElapsedGameTime.Milliseconds);
            }
            if (animation != null)
            {
                //update the animation
                animation.Update(gameTime, position, MathHelper.ToRadians(headingDegrees));
            }

            // The bullet is dropped once it is more than 0.66 of _width or _height beyond the
            // edges.
            if (position.X > _width * 1.66 || position.X < _width * -.66 || position.Y > _height * 1.66 || position.Y < _height * -.66)
            {
                isActive = false;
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
    }
}
