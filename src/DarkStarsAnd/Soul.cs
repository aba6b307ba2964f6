/*
 * Moves a soul sprite that steers toward a target point supplied each frame. Turning is
 * rate-limited, and the soul speeds up when close. Update recomputes the bearing to the target,
 * picks the shorter turn direction and advances along the new heading. It then drives either the
 * looping flailing animation or the one-shot absorbing animation, depending on IsBeinAbsorbed. The
 * soul becomes inactive when its opacity reaches zero or the absorbing animation reports Finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class Soul
    {
        float resScale;
        bool isActive, isBeinAbsorbed, beingEaten;
        Vector2 position, targetPosition, scale;
        Texture2D spriteSheet, absorbSheet;
        Animation flailing, absorbing;
        Player player;
        float speed, rotation, turnRadius, headingDegrees;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        public bool IsBeinAbsorbed
        {
            get
            {
                return isBeinAbsorbed;
            }
            set
            {
                isBeinAbsorbed = value;
            }
        }
        public bool BeingEaten
        {
            get
            {
                return beingEaten;
            }
            set
            {
                beingEaten = value;
            }
        }
        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }
        public Vector2 Position
        {
            get
            {
                return position;
            }
        }
        /// <summary>
        /// Taken as the width of one flailing frame.
        /// </summary>
        public float Radius
        {
            get
            {
                return flailing.FrameWidth;
            }
        }

        float opacity;
        public Soul(Texture2D newSpriteSheet, Texture2D newAbsorbingSheet, Vector2 newPosition, Player player)
        {
            position = newPosition;
            spriteSheet = newSpriteSheet;
            absorbSheet = newAbsorbingSheet;
            resScale = Resolution.GetResolutionRatio();
            // Rotation is random but fixed for the soul's life and is only passed to the
            // animations. Direction of travel comes from headingDegrees instead.
            rotation = MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360));
            isActive = true;
            beingEaten = false;
            isBeinAbsorbed = false;
            // This value is given to both animations at construction. Draw also passes the current
            // opacity to the flailing animation, so changes made through Opacity show while
            // flailing.
            opacity = .4f;
            turnRadius = 200f;
            flailing = new Animation(position, spriteSheet, Color.White, new Vector2(2, 1), 150,
                new Vector2(resScale, resScale), rotation, opacity, true, "middle");
            absorbing = new Animation(position, absorbSheet, Color.White, new Vector2(9, 1), 30,
                new Vector2(resScale, resScale), rotation, opacity, false, "middle");

            headingDegrees = MyMathHelper.RandomInt(0, 360);
        }
        public void Update(GameTime gameTime, Vector2 newTarget)
        {
            if(opacity <= 0)
            {
                isActive = false;
            }

            targetPosition = newTarget;
            // Y is negated because screen y grows downward. The result is a mathematical angle in
            // which 90 degrees points up the screen.
            float angleR = (float)Math.Atan2((-(targetPosition.Y - position.Y)),
                (targetPosition.X - position.X));
            float distance = MyMathHelper.CalculateDistance(targetPosition, position);

            // Within a fifth of the window width, the soul turns at 100 degrees per second and
            // moves one window width per second. Farther out, it turns at 200 degrees per second
            // and moves at the width divided by 2.5.
            if (distance <= Resolution.PlayWindowWidth / 5f)
            {
                turnRadius = 100;
                speed = Resolution.PlayWindowWidth / 1f;
                
            }
            else
            {
                turnRadius = 200;
                speed = Resolution.PlayWindowWidth / 2.5f;
            }

            // Maps the -pi..pi range of Atan2 onto 0..2pi so the angle can be compared with
            // headingDegrees in 0..360.
            if (angleR < 0)
            {
                angleR = (float)((2 * Math.PI) + angleR);
            }
            float angle = MathHelper.ToDegrees(angleR);
            float clockWise, antiClockWise;
            // Clockwise and anticlockwise angular distances from the heading to the target. For
            // example, heading 350 and target 10 give clockwise 340 and anticlockwise 20. The
            // heading therefore rises to 350 + turnRate, and the modulo below wraps it.
            if (angle > headingDegrees)
            {
                clockWise = headingDegrees + (360 - angle);
            }
            else
            {
                clockWise = headingDegrees - angle;
            }
            if (angle > headingDegrees)
            {
                antiClockWise = angle - headingDegrees;
            }
            else
            {
                antiClockWise = (360 - headingDegrees) + angle;
            }
            float seconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;
            float turnRate = seconds * turnRadius;
            // When the target angle is nearer than one frame's turn, the turn is cut to that
            // difference so the heading does not overshoot.
            if (Math.Abs(angle - headingDegrees) < turnRate)
            {
                turnRate = Math.Abs(angle - headingDegrees);
            }
            if (clockWise < antiClockWise)
            {
                headingDegrees -= turnRate;
                // Wraps a negative heading back into 0..360.
                if (headingDegrees < 0)
                {
                    headingDegrees = 360 + headingDegrees;
                }
            }
            else
            {
                headingDegrees += turnRate;
                headingDegrees = headingDegrees % 360;
            }


            position.X += speed * seconds * (float)Math.Cos(
                MathHelper.ToRadians(headingDegrees));
            // Y movement is negated to match the flipped angle convention used for the bearing
            // above.
            position.Y += speed * seconds * (-1) * (float)Math.Sin(
                 MathHelper.ToRadians(headingDegrees));

            if (!isBeinAbsorbed)
            {
                flailing.Update(gameTime, position, rotation);
            }
            else if (isBeinAbsorbed)
            {
                absorbing.Update(gameTime, position, rotation);
            }

            if (absorbing.Finished)
            {
                isActive = false;
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!isBeinAbsorbed)
            {
                flailing.Draw(spriteBatch, opacity);
            }
            else if(isBeinAbsorbed)
            {

                absorbing.Draw(spriteBatch);
            }
        }
    }
}
