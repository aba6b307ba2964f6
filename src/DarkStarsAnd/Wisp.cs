/*
 * Draws a short-lived streak that travels from a target point to a start point over 1.5 seconds,
 * fading and stretching in and out. The caller passes fresh start and target points on each
 * Update, so the path follows moving endpoints. The streak is rotated along the start-to-target
 * direction and shifted by a fixed random offset. It becomes inactive when its opacity falls back
 * to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics; 

namespace DarkStarsAnd
{
    public class Wisp
    {
        Vector2 start;
        Vector2 position, scale, vectDirection;
        Vector2 target, origin, positionOffset;
        float speed, opacity, radians, msLifespan, msLived, halfwayTime;
        int offsetRadius;

        Texture2D sprite;

        bool isActive;

        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }
        public Wisp(Texture2D newSprite, Vector2 newTarget, Vector2 newStart)
        {
            
            sprite = newSprite;
            position = newStart;
            start = newStart;
            target = newTarget;
            vectDirection = target - start;
            offsetRadius = 10;
            // Random per-wisp offset of up to 10 pixels on each axis. It is added after every
            // position update so neighboring wisps do not overlap exactly.
            positionOffset = new Vector2(MyMathHelper.RandomInt(-offsetRadius, offsetRadius),
                MyMathHelper.RandomInt(-offsetRadius, offsetRadius));
            position += positionOffset;
            // Atan2(x, -y) gives the angle of vectDirection measured clockwise from screen-up.
            radians = (float)Math.Atan2(vectDirection.X, -vectDirection.Y);
            origin = new Vector2(0, sprite.Height / 2);
            msLifespan = 1500;
            msLived = 0;
            halfwayTime = msLifespan / 2f;

            opacity = 1;
            speed = 10;
            scale = new Vector2(1f, 1f);
            isActive = true;
        }

        public void Update(GameTime gameTime, Vector2 newTarget, Vector2 newStart)
        {
            start = newStart;
            target = newTarget;
            vectDirection = target - start;
            msLived += gameTime.ElapsedGameTime.Milliseconds;
            radians = (float)Math.Atan2(vectDirection.X, -vectDirection.Y);


            // Linear interpolation from the target at 0 ms to the start at 1500 ms. For example,
            // at 375 ms the point is a quarter of the way from target to start.
            position.X = target.X + (start.X - target.X) * (msLived / msLifespan);
            position.Y = target.Y + (start.Y - target.Y) * (msLived / msLifespan);

            position += positionOffset;

            // Both values rise linearly from 0 to their peak at 750 ms and fall back to 0 at 1500
            // ms. For example, at 375 ms opacity is 0.5 and the y scale is 4, half of its peak of
            // 8.
            float yScale = ((1 - Math.Abs(halfwayTime - msLived) / halfwayTime) * 8);
            opacity = 1 - (Math.Abs(halfwayTime - msLived) / halfwayTime);
            scale = new Vector2(1, yScale);

            // Opacity is positive only strictly between 0 and 1500 ms, so the wisp ends once
            // msLived reaches 1500.
            if(opacity <= 0)
            {
                isActive = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(sprite, position, null, Color.White * opacity, radians, origin, scale, SpriteEffects.None, 0);
        }
    }
}
