/*
 * Defines a ship that flies along a Catmull-Rom waypoint path for a fuse time and then explodes,
 * playing its animation and firing a burst of bullets. The constructor turns rotationSpeed into
 * the fuse length and totals the explosion's frame time. Update moves the missile along the spline
 * and sets its heading. Once the fuse ends, it drives the explosion, fires the burst a single
 * time, and deactivates the missile after the animation time has passed. Draw hides the hull once
 * the burst has fired.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace DarkStarsAnd
{
    class Missile : Ship
    {
        private float bulletRads;
        private float bulletDeg;
        /// <summary>
        /// Time since the fuse expired; it drives both the burst timing and the removal of the
        /// missile.
        /// </summary>
        private float millisSinceExplosion;
        private float elapsedMillis;

        private float millisLimit;

        float totalAnimationMillis;
        /// <summary>
        /// Set once the bullet burst has fired; it prevents a second burst and hides the hull
        /// sprite in Draw.
        /// </summary>
        bool explosionTriggered;

        Animation explosion;

        public Missile(Player newPlayer,
                List<Vector2> newJoints,
                List<Vector2> newThrusters,
                float newScale,
                float newOpacity,
                Texture2D newSprite,
                Animation newAnimation,
                FieldManager newFieldManager,
                GraphicsDevice newGraphicsDevice,
                ContentManager newContent,
                string newMoveScript,
                string newFacingMode,
                string newRotationSpeed,
                string newWaypointInterval,
                string newGun,
                List<string> newBulletScriptList,
                string newCollisionMode,
                int newCollisionSegments,
                int newMaxLife,
                bool newSappable,
                bool newExplodable)
            : base(newPlayer,
                   newJoints,
                   newThrusters,
                   newScale,
                   newOpacity,
                   newSprite,
                   newAnimation,
                   newFieldManager,
                   newGraphicsDevice,
                   newContent,
                   newMoveScript,
                   newFacingMode,
                   newRotationSpeed,
                   newWaypointInterval,
                   newGun,
                   newBulletScriptList,
                   newCollisionMode,
                   newCollisionSegments,
                   newMaxLife,
                   newSappable,
                   newExplodable)
        {
            // The rotation speed value doubles as the fuse, e.g. 50 gives a 2000 ms flight before
            // exploding.
            millisLimit = rotationSpeed * 40;
            millisSinceExplosion = 0f;

            explosion = newAnimation;
            explosionTriggered = false;
            // Total explosion length is per-frame time times the number of frames across; e.g. 40
            // ms times 8 frames gives 320 ms.
            totalAnimationMillis = explosion.SwitchFrame * explosion.AmountOfFrames.X;
        }

        public override void Update(GameTime gameTime)
        {
            elapsedMillis = gameTime.ElapsedGameTime.Milliseconds;

            millisecondsSinceLastWaypoint += elapsedMillis;
            millisecondsAlive += elapsedMillis;

            // Movement continues 200 ms past the fuse, so the missile is still drifting as the
            // explosion begins.
            if (millisecondsAlive < millisLimit + 200)
            {
                if (millisecondsSinceLastWaypoint >= timeToNext)
                {
                    for (int n = 1; n < waypointList.Count; n++)
                    {
                        waypointList[n - 1] = waypointList[n];
                    }

                    // The overshoot is discarded, so each segment starts from parameter 0 and the
                    // position is computed after the shift.
                    millisecondsSinceLastWaypoint = 0;
                }
                position = Vector2.CatmullRom(waypointList[0], waypointList[1], waypointList[2], waypointList[3], millisecondsSinceLastWaypoint / timeToNext);                
            }

            if (facingMode == "catmull")
            {
                vectorHeading = position - previousPosition;
                // previousPosition still holds last frame's position here. A heading of 0 points
                // the sprite down the screen (+Y).
                radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
            }

            if (facingMode == "facing player")
            {
                vectorHeading = position - player.Position;
                radianHeading = (float)Math.Atan2(vectorHeading.X, -vectorHeading.Y);
            }

            if (facingMode == "fixed")
            {
                radianHeading = 0f;
            }

            if (facingMode == "rotating")
            {
                // Adds rotationSpeed radians every update, regardless of elapsed time, so the spin
                // rate depends on frame rate.
                radianHeading = radianHeading + rotationSpeed;
            }


            previousPosition = Position;
            shipBox.X = (int)(Position.X - sprite.Width * resScale / 2);
            shipBox.Y = (int)(Position.Y - sprite.Height * resScale / 2);
            rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);

            if (millisecondsAlive >= millisLimit)
            {
                // The animation follows the missile's current position and heading.
                explosion.Update(gameTime, position, radianHeading);
                millisSinceExplosion += elapsedMillis;

                // The burst fires after 2.5 frames of the explosion, e.g. 100 ms when frames last
                // 40 ms; the flag keeps it to one burst of 20 shots.
                if (!explosionTriggered && millisSinceExplosion >= explosion.SwitchFrame * 2.5)
                {
                    for (int n = 0; n < 20; n++)
                    {
                        bulletFactory.FireBullet(bulletScriptList, this);
                    }
                    explosionTriggered = true;

                }
                // The missile is removed once the full explosion time has passed since the fuse
                // ended.
                if (millisSinceExplosion >= totalAnimationMillis)
                {
                    isActive = false;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!explosionTriggered)
            {
                // The first joint serves as the sprite's pivot.
                spriteBatch.Draw(sprite, position, null, Color.White * opacity, radianHeading, joints[0], resScale, SpriteEffects.None, 0f);
            }
            // Called every frame, including before the fuse expires.
            explosion.Draw(spriteBatch);
        }
    }
}
