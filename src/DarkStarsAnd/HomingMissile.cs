/*
 * Controls a missile ship that homes on a projected point ahead of its target, turning at a
 * limited rate, until it nears the player or its lifetime runs out. Update projects the target
 * with ProjectTarget, then steers and moves. After tripping, the missile slows to a stop and waits
 * half a second. It then passes itself to the field manager's ExplodeShip, fires its bullet script
 * once, plays a sound, and deactivates when the explosion time has elapsed. While flying, it drops
 * orange spark animations at its first thruster every 200 ms.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace DarkStarsAnd
{
    class HomingMissile : Ship
    {
        //overall bullet
        float bulletRads;
        float bulletDeg;

        //variable turning speed
        float turnSpeed;

        float headingDegrees;

        float speed;

        float millisSinceExplosion;

        float elapsedMillis;

        float millisLimit;

        float totalAnimationMillis;
        bool explosionTriggered;

        //aiming at player
        Vector2 targetPosition;

        Vector2 projectedTarget;

        Vector2 previousProjectedTarget;

        Animation explosion;

        ParticleEngine sparks;

        Texture2D sparkSprite;

        SoundEffect explosionEffect;

        bool tripped;
        float msSinceTripped;
        float msTripLimit;

        float softTargetThreshold;

        float msSinceSparked;
        float msSparkThreshold;


        public HomingMissile(Player newPlayer, List<Vector2> newJoints, List<Vector2> newThrusters, float newScale, float newOpacity, Texture2D newSprite,
            Texture2D newSparkSprite,
            Animation newAnimation, FieldManager newFieldManager, GraphicsDevice newGraphicsDevice, ContentManager newContent,
            string newMoveScript, string newFacingMode, string newRotationSpeed, string newWaypointInterval, string newGun,
            List<string> newBulletScriptList, string newCollisionMode, int newCollisionSegments, 
            int newMaxLife, bool newSappable, bool newExplodable)
            : base (newPlayer, newJoints, newThrusters, newScale, newOpacity, newSprite,
                newAnimation,
                newFieldManager,newGraphicsDevice, newContent,
                newMoveScript, newFacingMode, newRotationSpeed, newWaypointInterval, newGun,
                newBulletScriptList, newCollisionMode, newCollisionSegments, 
                newMaxLife, newSappable, newExplodable)
        {
            // Speed is in pixels per millisecond, because Update multiplies it by raw elapsed ms;
            // 0.1 × resScale equals 100 × resScale pixels per second.
            speed = 0.1f * resScale;

            // Lifetime in ms before the missile trips on its own, taken from the base class's
            // rotationSpeed; for example, a rotationSpeed of 100 gives 4000 ms.
            millisLimit = rotationSpeed * 40;
            millisSinceExplosion = 0f;
            explosion = newAnimation;
            explosionTriggered = false;
            // Full explosion length in ms: the frame time multiplied by the number of frames along
            // X.
            totalAnimationMillis = explosion.SwitchFrame * explosion.AmountOfFrames.X;
            explosionEffect = content.Load<SoundEffect>("Sound Effects/explosion_effect");

            turnSpeed = 30f;
            targetPosition = player.Position;

            Vector2 homeVector = player.Position - position;
            headingDegrees = MyMathHelper.Vector2ToRadians(homeVector);
            if (headingDegrees < 0)
            {
                headingDegrees = ((float)Math.PI * 2) + headingDegrees;
            }
            // The start heading is the direction toward the player, in degrees 0..360, plus a
            // random offset of up to 45 degrees either way.
            headingDegrees = MathHelper.ToDegrees(headingDegrees) + MyMathHelper.RandomFloat(-45, 45);

            sparkSprite = newSparkSprite;
            msSinceSparked = 0f;
            msSparkThreshold = 200;
           
            projectedTarget = new Vector2(0f, 0f);

            tripped = false;
            msSinceTripped = 0f;
            // Delay in ms between tripping and the start of the explosion timer.
            msTripLimit = 500f;

            softTargetThreshold = player.ShipSprite.Width * resScale/5f;
        }

        /// <summary>
        /// Extrapolates the target along its current per-update velocity. The lookahead time scales
        /// with distance, capped at the screen width: 500 ms at or beyond _width, less when closer.
        /// The loop adds one velocity step per elapsedMS until that time is covered. Example:
        /// _width 1280, distance 640 and 16 ms frames give 250 ms and 16 steps, so the result is
        /// targetPos + 16 × velocity. With zero elapsedMS the loop is skipped and targetPos is
        /// returned.
        /// </summary>
        Vector2 ProjectTarget(Vector2 targetPos, Vector2 targetInstantVeloc, Vector2 missilePosition, float elapsedMS)
        {
            float distToTarget = MyMathHelper.CalculateDistance(targetPos, missilePosition);
            float distConstraint = distToTarget > _width ? _width : distToTarget;
            float msToTarget = 500f * (distConstraint/_width);

            float msSinceCalc = 0f;

            Vector2 direction = targetInstantVeloc;
            // Normalizing a zero velocity gives NaN components; Update replaces the result with
            // targetPos in that case.
            direction.Normalize();

            float magnitude = targetInstantVeloc.Length();

            Vector2 projTarget = targetPos;

            while(elapsedMS > 0 && msSinceCalc < msToTarget)
            {
                msSinceCalc += elapsedMS;
                projTarget += magnitude * direction;
            }

            return projTarget;
        }

        public override void Update(GameTime gameTime, Vector2 targetPos, Vector2 targetInstantVeloc)
        {
            //basic updates
            elapsedMillis = gameTime.ElapsedGameTime.Milliseconds;
            millisecondsSinceLastWaypoint += elapsedMillis;
            millisecondsAlive += elapsedMillis;                        

            projectedTarget = ProjectTarget(targetPos, targetInstantVeloc, position, elapsedMillis);

            if(targetInstantVeloc == new Vector2(0f, 0f))
            {
                projectedTarget = targetPos;
            }

            // Trips when within two player-sprite heights of the player, or when millisLimit is
            // reached. Because && binds tighter than ||, the lifetime test alone re-enters this
            // block every frame after the limit, resetting the explosion direction each time.
            if(!tripped && MyMathHelper.CalculateDistance(position, player.Position) < player.ShipSprite.Height * 2 * resScale || millisecondsAlive >= millisLimit)
            {
                tripped = true;
                explosion.RadianDirection = radianHeading;
            }

            if(!tripped)
            {
                targetPosition = projectedTarget;

                //turn towards target
                float destHeadingDeg = (float)Math.Atan2(-(targetPosition.Y - position.Y), targetPosition.X - position.X);
                if (destHeadingDeg < 0)
                {
                    destHeadingDeg = (float)(Math.PI * 2) + destHeadingDeg;
                }
                destHeadingDeg = MathHelper.ToDegrees(destHeadingDeg);

                // These are the arc lengths for decreasing and for increasing the heading.
                // Example: heading 20 and target 300 give clockwise 80 and counterClockwise 280,
                // so the heading decreases and wraps below 0 to 360 plus the negative value.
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
                // At 30 degrees per second the missile turns slowly: a 16 ms frame allows 0.48
                // degrees. The step is capped at the raw difference to avoid overshooting a nearby
                // heading.
                float turnIncrement = elapsedSecond * turnSpeed;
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
            }
            if(tripped)
            {
                // Deceleration is per update, not per millisecond: starting from 0.1 × resScale,
                // the missile stops after 40 updates, and speed is clamped at zero.
                speed -= 0.0025f * resScale;
                if(speed < 0)
                {
                    speed = 0f;
                }

                msSinceTripped += elapsedMillis;
            }

            
            // Movement follows the degree heading; sine is negated for screen Y.
            position.X += speed * gameTime.ElapsedGameTime.Milliseconds * (float)Math.Cos(MathHelper.ToRadians(headingDegrees));
            position.Y += speed * gameTime.ElapsedGameTime.Milliseconds * -(float)Math.Sin(MathHelper.ToRadians(headingDegrees));

            

            //update hit box
            shipBox.X = (int)(Position.X - sprite.Width * resScale / 2);
            shipBox.Y = (int)(Position.Y - sprite.Height * resScale / 2);

            // The sprite rotation follows the actual movement delta, with 0 meaning motion toward
            // +Y. Skipping this when stopped keeps the last rotation instead of snapping to the
            // Atan2(0, 0) result of 0.
            if (speed > 0)
            {
                vectorHeading = position - previousPosition;
                radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
            }


            rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);

            // The explosion timer starts counting only 500 ms after tripping.
            if (tripped && msSinceTripped >= msTripLimit)
            {
                millisSinceExplosion += elapsedMillis;
                //spawn shots
                if(!explosionTriggered && millisSinceExplosion >= explosion.SwitchFrame * 2.5)
                {
                    // The ship explosion, the single bullet volley and the sound happen once, 2.5
                    // frame-times into the explosion timer; explosionTriggered prevents them from
                    // repeating.
                    fieldManager.ExplodeShip(this);

                    for (int i = 0; i < 1; i++)
                    {
                        bulletFactory.FireBullet(bulletScriptList, this);

                    }
                    explosionTriggered = true;
                    // Volume follows the music volume setting, and pitch is lowered by a random
                    // amount between 0.3 and 0.7.
                    explosionEffect.Play(0.6f * VolumeControl.MusicVolume, MyMathHelper.RandomFloat(-0.7f, -0.3f), 0f);
                }


                //explode at end
                if (millisSinceExplosion >= totalAnimationMillis)
                {
                    isActive = false;
                }
            }

            //fade out at end of life
            if(opacity <= 0)
            {
                isActive = false;
            }

            // Stored after the heading calculation, so the next update's movement delta covers
            // exactly one frame.
            previousPosition = position;
            previousProjectedTarget = projectedTarget;

            msSinceSparked += elapsedMillis;

            UpdateThrusters(gameTime, position, radianHeading);
            // Sparks are added to the field manager's animation list, jittered by up to 2 ×
            // resScale around the first thruster's gun point; thrusters must hold at least one
            // entry.
            if(!tripped && msSinceSparked >= msSparkThreshold)
            {
                fieldManager.ExplosionAnimations.Add(new Animation(GetGun(thrusters[0]) + new Vector2(MyMathHelper.RandomFloat(-2 * resScale, 2 * resScale), MyMathHelper.RandomFloat(-2 * resScale, 2 * resScale)), sparkSprite, Color.Orange, new Vector2(8, 1), 120, new Vector2(resScale, resScale), 0, 1, false, "middle"));
                msSinceSparked = 0f;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if(!tripped)
            {
                DrawThrusters(spriteBatch, position, radianHeading);
            }

            if(!explosionTriggered)
            {
                spriteBatch.Draw(sprite, position, null, Color.White * opacity, radianHeading, joints[0], resScale, SpriteEffects.None, 0);
            }

            
            explosion.Draw(spriteBatch);
        }
    }
}
