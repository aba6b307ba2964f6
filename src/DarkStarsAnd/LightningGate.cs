/*
 * Defines an enemy ship that follows a Catmull-Rom path through its waypoints and carries a laser
 * sprite that flashes at random intervals. Each Update advances the spline by elapsed
 * milliseconds, shifts the waypoint window when a segment ends, sets the heading from the facing
 * mode, refreshes the collision box, and fades or re-fires the laser pulse. Draw then renders
 * thrusters, the pulsing laser and the hull at that heading. The ship deactivates when its path
 * runs out or its opacity reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    class LightningGate : Ship
    {
        private Texture2D laserSprite;
        private Vector2 laserScale;
        private Vector2 laserOrigin;
        /// <summary>
        /// Milliseconds since the last laser flash, compared against msPulseThreshold to decide
        /// when to flash again.
        /// </summary>
        private float msSincePulsed;
        private float msPulseThreshold;
        /// <summary>
        /// Alpha applied to the laser sprite; it jumps to 1 on each flash and then fades.
        /// </summary>
        private float pulseOpacity;
        private Texture2D endcapSprite;
        private Texture2D segmentSprite;

        public LightningGate(Player newPlayer,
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
            laserSprite = content.Load<Texture2D>("Ships/red_gate_laser");
            // Pivots the laser about its centre, so it rotates in place over the ship's position.
            laserOrigin = new Vector2(laserSprite.Width / 2, laserSprite.Height / 2);

            laserScale = new Vector2(1 * resScale, 1 * resScale);

            scale = newScale;
            resScale = Resolution.GetResolutionRatio();
            converted = false;

            pulseOpacity = 0.8f;
            msSincePulsed = 0;
            // Random wait in milliseconds, between 200 and 1000, before the first flash; a new one
            // is drawn after each flash so the flashes stay irregular.
            msPulseThreshold = MyMathHelper.RandomInt(200, 1000);


            endcapSprite = content.Load<Texture2D>("Bullets/red_bolt_endcap_sprite");
            segmentSprite = content.Load<Texture2D>("Bullets/red_laser_slice_sprite");
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedTime = gameTime.ElapsedGameTime.Milliseconds;
            // The bounds are strict, so a ship exactly on an edge counts as off screen.
            if (position.X > 0 && position.X < _width && position.Y > 0 && position.Y < _height)
            {
                isOnScreen = true;
            }
            else
            {
                isOnScreen = false;
            }

            millisecondsSinceLastWaypoint += elapsedTime;
            millisecondsAlive += elapsedTime;
            msSincePulsed += elapsedTime;

            // Interpolates between waypointList[1] and waypointList[2], using [0] and [3] as
            // tangent controls. The fraction of the segment time elapsed is the spline parameter,
            // e.g. 250 of 500 ms gives 0.5.
            position = Vector2.CatmullRom(waypointList[0], waypointList[1], waypointList[2], waypointList[3], millisecondsSinceLastWaypoint / timeToNext);

            if (millisecondsSinceLastWaypoint >= timeToNext)
            {
                // Slides the four-point window one waypoint along; the last entry stays in place,
                // so it ends up duplicated.
                for (int n = 1; n < waypointList.Count; n++)
                {
                    waypointList[n - 1] = waypointList[n];
                }
                // Keeps the overshoot rather than resetting to zero, e.g. 520 ms against a 500 ms
                // segment leaves 20 ms, so timing does not drift.
                millisecondsSinceLastWaypoint = millisecondsSinceLastWaypoint - timeToNext;
            }

            if (facingMode == "catmull")
            {
                // previousPosition still holds last frame's position here, so this is the
                // per-frame movement. A heading of 0 means the sprite points down the screen (+Y).
                vectorHeading = position - previousPosition;
                radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
            }

            if (facingMode == "facing player")
            {
                vectorHeading = position - player.Position;
                radianHeading = (float)Math.Atan2(vectorHeading.X, -vectorHeading.Y);
            }

            if (facingMode == "rotating")
            {
                // rotationSpeed is in radians per second; e.g. 2 rad/s over a 16 ms frame adds
                // 0.032 rad.
                radianHeading += rotationSpeed * elapsedTime / 1000.0f;
            }


            instantaneousSpeed = position - previousPosition;
            // Must come after the heading code above, which reads last frame's position.
            previousPosition = Position;
            // Places the box so the scaled sprite is centred on the ship's position.
            shipBox.X = (int)(Position.X - sprite.Width * resScale / 2);
            shipBox.Y = (int)(Position.Y - sprite.Height * resScale / 2);
            rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);

            // N waypoints give N-3 spline segments, so with 7 waypoints at 500 ms each the ship
            // retires after 2000 ms.
            if (millisecondsAlive >= (waypointList.Count() - 3) * timeToNext)
            {
                isActive = false;
            }

            if (msSincePulsed >= msPulseThreshold)
            {
                pulseOpacity = 1f;
                msSincePulsed = 0;
                msPulseThreshold = MyMathHelper.RandomInt(200, 1000);
            }
            else
            {
                // Fades by 0.02 each update regardless of frame time, so a full flash fades to
                // nothing after 50 updates unless another flash comes first.
                pulseOpacity -= 0.02f;
            }

            if (opacity <= 0f)
            {
                isActive = false;
            }

            UpdateThrusters(gameTime, position, radianHeading);

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            DrawThrusters(spriteBatch, position, radianHeading);
            
            // The laser is drawn before the hull, at the same depth, so the hull appears over it.
            spriteBatch.Draw(laserSprite, position, null, Color.White * pulseOpacity, radianHeading, laserOrigin, laserScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(sprite, position, null, Color.White * opacity, radianHeading, origin, resScale, SpriteEffects.None, 0f);


        }
    }
}
