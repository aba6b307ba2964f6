/*
 * Flies a short-lived wisp outward from the player and steers it toward the nearest eligible ship.
 * After two seconds it stops steering and plays a blood explosion. The constructor aims the wisp
 * away from the player. AquireTarget picks the point to chase. Update turns toward that point at a
 * capped rate, moves forward, and rebuilds two diagonal collision lines every frame. Once the
 * explosion animation finishes, the wisp becomes inactive. Draw shows either the wisp sprite or
 * the explosion, not both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace DarkStarsAnd
{
    class FreeWisp : EvilWisp
    {
        List<Ship> potentialTargets;

        /// <summary>
        /// Milliseconds since construction; once it reaches msLooseLimit, the flight ends.
        /// </summary>
        float msSinceLetLoose;
        float msLooseLimit;

        float bloodOpacity;

        /// <summary>
        /// Set only by AquireTarget, so it keeps its default of (0, 0) until that method runs.
        /// </summary>
        Vector2 targetPosition;

        /// <summary>
        /// Nothing in this class clears it, so once the explosion starts the wisp never steers
        /// again.
        /// </summary>
        bool animating;

        Animation bloodExplosion;

        public bool Animating
        {
            get
            {
                return animating;
            }
            set
            {
                animating = value;
            }
        }

        public FreeWisp(Texture2D newSprite, Texture2D newBloodSprite, Texture2D newBloodExplosionSheet, Vector2 newPlayerPosition, Vector2 newWispPosition,
            float newRadians) : base(newSprite, newBloodSprite, newPlayerPosition, newRadians)
        {
            // Speed is in pixels per second, scaled by resolution, and turnRadius is a turn rate
            // in degrees per second: a 16 ms frame allows at most 0.016 × 160 = 2.56 degrees of
            // turn.
            speed = 100 * resScale;
            turnRadius = 160f;
            active = true;
            animating = false;

            bloodExplosion = new Animation(position, newBloodExplosionSheet, Color.White, new Vector2(8, 1), 70, new Vector2(1 * resScale, 1 * resScale), 0, 1, false, "middle");

            playerPosition = newPlayerPosition;
            position = newWispPosition;
            
            msSinceLetLoose = 0f;
            msLooseLimit = 2000f;

            // The start heading points from the player to the wisp. A negative radian value is
            // wrapped into 0..2π before conversion, so headingDegrees starts in the 0..360 range
            // the steering math works in.
            headingDegrees = MyMathHelper.Vector2ToRadians(position - playerPosition);
            if (headingDegrees < 0)
            {
                headingDegrees = (float)(Math.PI * 2f + headingDegrees);
            }
            headingDegrees = MathHelper.ToDegrees(headingDegrees);

            // Two lines across the sprite's scaled bounding box, corner to corner, form the hit
            // shape; Update rebuilds them every frame from the current position.
            lines = new Line[]
            {
                new Line(position.X - (sprite.Width * 0.5f * resScale), position.Y - (sprite.Height* 0.5f * resScale), position.X + (sprite.Width * 0.5f * resScale), position.Y + (sprite.Height * 0.5f * resScale)),
                new Line(position.X - (sprite.Width * 0.5f * resScale), position.Y + (sprite.Height * 0.5f * resScale), position.X + (sprite.Width * 0.5f * resScale), position.Y - (sprite.Height * 0.5f * resScale))
            };
        }

        /// <summary>
        /// Keeps the closest ship that is on screen, not converted and convertable. The cut-off
        /// starts at 400 × resScale and shrinks to each accepted distance, so a later ship replaces
        /// the choice only if it is nearer. With no match, the wisp homes on the player position
        /// stored at that moment.
        /// </summary>
        public override void AquireTarget(List<Ship> newTargets)
        {
            //target closest ship to wisp
            float distance = 400f * resScale;
            bool anyInRange = false;
            foreach (Ship ship in newTargets)
            {
                if (ship.IsOnScreen && !ship.Converted && ship.IsConvertable && Vector2.Distance(position, ship.Position) < distance)
                {
                    distance = Vector2.Distance(position, ship.Position);
                    targetPosition = ship.Position;
                    anyInRange = true;
                }
            }

            if(!anyInRange)
            {
                targetPosition = playerPosition;
            }
        }

        public override void Update(GameTime gameTime, Vector2 newPlayerPosition)
        {
            elapsedMs = gameTime.ElapsedGameTime.Milliseconds;

            msSinceLetLoose += elapsedMs;
            msSinceHit += elapsedMs;
            playerPosition = newPlayerPosition;

            if(!animating)
            {
                if(msSinceLetLoose >= msLooseLimit)
                {
                    animating = true;
                }
            }


            if (animating)
            {
                bloodExplosion.Update(gameTime, position);
            }

            // Deactivation waits for the explosion to finish, not just for the flight limit.
            if(bloodExplosion.Finished)
            {
                active = false;
            }
            
            lines = new Line[]
            {
                new Line(position.X - (sprite.Width * 0.5f * resScale), position.Y - (sprite.Height* 0.5f * resScale), position.X + (sprite.Width * 0.5f * resScale), position.Y + (sprite.Height * 0.5f * resScale)),
                new Line(position.X - (sprite.Width * 0.5f * resScale), position.Y + (sprite.Height * 0.5f * resScale), position.X + (sprite.Width * 0.5f * resScale), position.Y - (sprite.Height * 0.5f * resScale))
            };

            //determine if turn should be clockwise or counter-clockwise;
            if(!animating)
            {
                // Y is negated because screen Y grows downward, which gives a
                // counter-clockwise-positive angle; it is then wrapped into 0..360 degrees to
                // match headingDegrees.
                float destHeadingDeg = (float)Math.Atan2(-(targetPosition.Y - position.Y), targetPosition.X - position.X);
                if (destHeadingDeg < 0)
                {
                    destHeadingDeg = (float)(Math.PI * 2) + destHeadingDeg;
                }
                destHeadingDeg = MathHelper.ToDegrees(destHeadingDeg);

                // These are the arc lengths for decreasing and for increasing the heading.
                // Example: heading 350 and target 10 give clockwise 340 and counterClockwise 20,
                // so the heading increases and wraps through 360 to 0.
                float clockwise;
                if (destHeadingDeg > headingDegrees)
                {
                    clockwise = headingDegrees + (360 - destHeadingDeg);
                }
                else
                {
                    clockwise = headingDegrees - destHeadingDeg;
                }

                float counterClockwise;
                if (destHeadingDeg > headingDegrees)
                {
                    counterClockwise = destHeadingDeg - headingDegrees;
                }
                else
                {
                    counterClockwise = 360 - headingDegrees + destHeadingDeg;
                }

                float elapsedSecond = gameTime.ElapsedGameTime.Milliseconds / 1000f;
                float turnIncrement = elapsedSecond * turnRadius;
                // The step is capped at the raw difference so a nearby target heading is not
                // overshot; across the 0/360 seam the raw difference is large and the cap does not
                // apply.
                if (Math.Abs(destHeadingDeg - headingDegrees) < turnIncrement)
                {
                    turnIncrement = Math.Abs(destHeadingDeg - headingDegrees);
                }
                if (clockwise < counterClockwise)
                {
                    headingDegrees -= turnIncrement;
                    if (headingDegrees < 0)
                    {
                        headingDegrees = 360 + headingDegrees;
                    }
                }
                else
                {
                    headingDegrees += turnIncrement;
                    headingDegrees = headingDegrees % 360;
                }

                // Movement uses the heading just updated; sine is negated to turn the angle back
                // into screen Y.
                position.X += speed * gameTime.ElapsedGameTime.Milliseconds/1000f * (float)Math.Cos(MathHelper.ToRadians(headingDegrees));
                position.Y += speed * gameTime.ElapsedGameTime.Milliseconds/1000f * -(float)Math.Sin(MathHelper.ToRadians(headingDegrees));
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if(!animating)
            {
                spriteBatch.Draw(sprite, position, null, Color.White, 0, spriteOrigin, spriteScale, SpriteEffects.None, 0f);
            }
            else
            {
                bloodExplosion.Draw(spriteBatch);
            }
        }
    }
}
