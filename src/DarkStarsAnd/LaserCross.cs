/*
 * Runs an enemy that follows a Catmull-Rom path through its waypoints, carrying two crossed laser
 * beams centred on it that rotate with the ship. In the second before the first scheduled shot
 * time, the beams flicker as long thin lines. At that time they switch to full size and then pulse
 * between a minimum and maximum opacity at random intervals. When converted, the beams vanish, the
 * ship keeps drifting with its last frame's motion while spinning faster and faster, and it goes
 * inactive once off screen. Update keeps the hull and beam boxes and their rotated bounds aligned
 * with the position, and Draw renders the beams beneath the hull.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DarkStarsAnd
{
    class LaserCross : Ship
    {
        Texture2D horizontal_laser_sprite;
        Texture2D vertical_laser_sprite;

        Vector2 horizLaserScale;
        Vector2 vertLaserScale;

        Vector2 horizLaserOrigin;
        Vector2 vertLaserOrigin;

        Texture2D dustSprite;

        ParticleEngine horizLaserDust;
        ParticleEngine vertLaserDust;

        float laserOpacity;
        float laserMinOpacity;
        float laserMaxOpacity;

        float laserTriggerTime;

        float msLaserPulseThreshold;
        float msSinceLaserPulsed;

        float msBlinkThreshold;
        float msSinceBlinked;

        public LaserCross(Player newPlayer, List<Vector2> newJoints, List<Vector2> newThrusters, float newScale, float newOpacity, Texture2D newSprite,
            Animation newAnimation, FieldManager newFieldManager, GraphicsDevice newGraphicsDevice, ContentManager newContent,
            string newMoveScript, string newFacingMode, string newRotationSpeed, string newWaypointInterval, string newGun,
            List<string> newBulletScriptList, string newCollisionMode, int newCollisionSegments, int newMaxLife, bool newSappable, bool newExplodable) : base(newPlayer, newJoints, newThrusters, newScale, newOpacity, newSprite,
                newAnimation,
                newFieldManager, newGraphicsDevice, newContent,
                newMoveScript, newFacingMode, newRotationSpeed, newWaypointInterval, newGun,
                newBulletScriptList, newCollisionMode, newCollisionSegments, newMaxLife, newSappable, newExplodable)
        {
            horizontal_laser_sprite = content.Load<Texture2D>("Ships/Royal/horizontal_laser_sprite");
            vertical_laser_sprite = content.Load<Texture2D>("Ships/Royal/vertical_laser_sprite");
            dustSprite = content.Load<Texture2D>("Ships/white_pixel_sprite");

            // Warning-phase scale: long and thin. Firing switches the beams to 2×1 and 1×2, and
            // conversion collapses both to zero.
            horizLaserScale = new Vector2(4, 0.2f) * resScale;
            vertLaserScale = new Vector2(0.2f, 4) * resScale;

            horizLaserOrigin = new Vector2(horizontal_laser_sprite.Width * 0.5f, horizontal_laser_sprite.Height * 0.5f);
            vertLaserOrigin = new Vector2(vertical_laser_sprite.Width * 0.5f, vertical_laser_sprite.Height * 0.5f);

            // Beam boxes use each sprite's size times resScale, not the beam scale, and Update
            // re-centres them on the ship every frame.
            horizBox = new Rectangle((int)(position.X - (horizontal_laser_sprite.Width / 2f) * resScale), (int)(position.Y - (horizontal_laser_sprite.Height / 2f) * resScale), (int)(horizontal_laser_sprite.Width * resScale), (int)(horizontal_laser_sprite.Height * resScale));
            vertBox = new Rectangle((int)(position.X - (vertical_laser_sprite.Width / 2f) * resScale), (int)(position.Y - (vertical_laser_sprite.Height / 2f) * resScale), (int)(vertical_laser_sprite.Width * resScale), (int)(vertical_laser_sprite.Height * resScale));
            vertLines = CollisionManager.GenerateBoundLines(vertical_laser_sprite, vertBox, 2);
            horizLines = CollisionManager.GenerateBoundLines(horizontal_laser_sprite, horizBox, 2);

            laserOpacity = 0f;
            laserMinOpacity = 0.25f;
            laserMaxOpacity = 0.7f;
            msSinceLaserPulsed = 0;
            // The first pulse comes within a random 0..1000 ms after firing; later pulses use
            // 0..5000 ms.
            msLaserPulseThreshold = MyMathHelper.RandomFloat(0, 1000f);

            blinkCounter = 0;
            msBlinkThreshold = MyMathHelper.RandomFloat(0f, 333f);
            msSinceBlinked = 0f;

            laserOn = false;
            // The first scheduled shot time is taken off the queue and becomes the laser start
            // time. Dequeue throws if the queue is empty, and later entries remain for the
            // muzzle-flash check in Draw.
            laserTriggerTime = timesToShoot.Dequeue();
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedMs = gameTime.ElapsedGameTime.Milliseconds;

            // The ship counts as on screen only strictly inside the screen rectangle; a ship
            // exactly on an edge counts as off screen, which ends a converted ship.
            if (position.X > 0 && position.X < _width && position.Y > 0 && position.Y < _height)
            {
                isOnScreen = true;
            }
            else
            {
                isOnScreen = false;
            }

            msSinceSoulGiven += elapsedMs;
            millisecondsSinceLastWaypoint += elapsedMs;
            millisecondsAlive += elapsedMs;
            if (converted)
            {
                conversionExplosionAnimation.Update(gameTime, position, 0);
                msSinceConverted += elapsedMs;
            }

            lifeBarPos = new Vector2(position.X - sprite.Width, position.Y - sprite.Height - 5);

            if (!converted)
            {
                // Interpolates between waypointList[1] and waypointList[2], using 0 and 3 as
                // control points, with t running from 0 toward 1 over timeToNext ms.
                position = Vector2.CatmullRom(waypointList[0], waypointList[1], waypointList[2], waypointList[3], millisecondsSinceLastWaypoint / timeToNext);
                // Per-frame displacement, reused as the drift velocity once the ship is converted.
                instantaneousSpeed = position - previousPosition;
            }

            // When a segment finishes, every waypoint shifts down one slot, leaving the last
            // duplicated and the count unchanged. The overshoot carries over: for example, 1010 ms
            // with timeToNext 1000 leaves 10 ms into the next segment.
            if (millisecondsSinceLastWaypoint >= timeToNext)
            {
                for (int i = 1; i < waypointList.Count; i++)
                {
                    waypointList[i - 1] = waypointList[i];
                }

                millisecondsSinceLastWaypoint -= timeToNext;
            }

            if (!converted)
            {
                // In catmull mode the ship faces along its motion, with 0 meaning +Y. Facing
                // player applies the same convention to the vector toward the player. Rotating
                // spins at rotationSpeed radians per second.
                if (facingMode == "catmull")
                {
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
                    // prevRadianHeading is updated only in this mode, so the spin captured at
                    // conversion reflects a real per-frame turn only for rotating ships.
                    prevRadianHeading = radianHeading;
                    radianHeading += rotationSpeed * elapsedMs / 1000f;
                }
            }

            if (animation != null)
            {
                animation.Update(gameTime, position, radianHeading);
            }

            if (converted)
            {
                if (!convertedSnapshotTaken)
                {
                    // This snapshot is taken once: the last frame's turn becomes the starting
                    // spin, and the increment's sign is flipped when that turn is negative.
                    convertedRotationSpeed = radianHeading - prevRadianHeading;
                    if (convertedRotationSpeed < 0)
                    {
                        convertedRotationIncrement *= -1;
                    }
                    convertedSnapshotTaken = true;

                    speed = instantaneousSpeed;

                    conversionSoundEffect.Play(0.15f * VolumeControl.MusicVolume, -1f, 0f);

                    // Zero scale and opacity hide the beams, and setting laserOn false stops the
                    // pulse logic below.
                    vertLaserScale = new Vector2(0, 0);
                    horizLaserScale = new Vector2(0, 0);
                    laserOn = false;
                    laserOpacity = 0;
                }
                // Drift and spin are applied per update without time scaling, and the spin rate
                // grows by the increment every frame.
                position += speed;
                convertedRotationSpeed += convertedRotationIncrement;
                radianHeading += convertedRotationSpeed;
            }

            previousPosition = Position;

            shipBox.X = (int)(Position.X - (sprite.Width * resScale) / 2);
            shipBox.Y = (int)(Position.Y - (sprite.Height * resScale) / 2);
            rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);

            horizBox.X = (int)(Position.X - (horizontal_laser_sprite.Width / 2f) * resScale);
            horizBox.Y = (int)(Position.Y - (horizontal_laser_sprite.Height / 2f) * resScale);

            vertBox.X = (int)(Position.X - (vertical_laser_sprite.Width / 2f) * resScale);
            vertBox.Y = (int)(Position.Y - (vertical_laser_sprite.Height / 2f) * resScale);

            rotatedHorizBox = CollisionManager.GetBoundsWithRotation(horizBox, radianHeading);
            rotatedVertBox = CollisionManager.GetBoundsWithRotation(vertBox, radianHeading);

            // Warning flicker in the last second before the trigger: opacity ramps from 0 toward
            // 0.35 over a random interval, then drops to 0 and restarts. Example: with a 500 ms
            // threshold, 250 ms in gives 0.175.
            if (!converted && readyToFire == false && millisecondsAlive >= laserTriggerTime - 1000)
            {
                msSinceBlinked += elapsedMs;
                laserOpacity = (msSinceBlinked/msBlinkThreshold) * 0.35f;
                if(msSinceBlinked >= msBlinkThreshold)
                {
                    msSinceBlinked = 0f;
                    // Later flicker intervals range up to 750 ms instead of 333.
                    msBlinkThreshold = MyMathHelper.RandomFloat(0f, 750f);
                    laserOpacity = 0f;
                }
            }

            // Runs only once: readyToFire stays true afterwards, which also ends the flicker block
            // above.
            if(!converted && readyToFire == false && millisecondsAlive >= laserTriggerTime)
            {
                readyToFire = true;
                laserOn = true;
                laserOpacity = laserMaxOpacity;
                horizLaserScale = new Vector2(2, 1) * resScale;
                vertLaserScale = new Vector2(1, 2) * resScale;
            }

            // An unconverted ship expires once the path is used up, after (count − 3) segments of
            // timeToNext each; for example, 7 waypoints at 1000 ms give 4000 ms. A converted ship
            // ends when it leaves the screen, and any ship ends at zero opacity.
            if(!converted && millisecondsAlive >= (waypointList.Count() - 3) * timeToNext || (converted && !IsOnScreen || opacity <= 0))
            {
                isActive = false;
            }

            // Opacity climbs 0.001 per ms, so from 0.25 it reaches the 0.7 cap after 450 ms, and
            // it drops back to 0.25 at random intervals of 0..5000 ms.
            if(!converted && laserOn)
            {
                msSinceLaserPulsed += elapsedMs;
                laserOpacity += 0.001f * elapsedMs;
                if(laserOpacity > laserMaxOpacity)
                {
                    laserOpacity = laserMaxOpacity;
                }
                if(msSinceLaserPulsed >= msLaserPulseThreshold)
                {
                    msSinceLaserPulsed = 0;
                    msLaserPulseThreshold = MyMathHelper.RandomFloat(0, 5000f);
                    laserOpacity = laserMinOpacity;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

            //laser drawn here
            spriteBatch.Draw(horizontal_laser_sprite, position, null, Color.White * laserOpacity, radianHeading, horizLaserOrigin, horizLaserScale, SpriteEffects.None, 0f);
            // Both beams are drawn every frame and sit under the hull; before the warning phase
            // their opacity is 0, and after conversion their scale is also 0.
            spriteBatch.Draw(vertical_laser_sprite, position, null, Color.White * laserOpacity, radianHeading, vertLaserOrigin, vertLaserScale, SpriteEffects.None, 0f);

            // The black copy is drawn before the normal hull, so it shows through wherever the
            // hull's opacity is below 1.
            if (overlappingShip)
            {
                spriteBatch.Draw(sprite, position, null, Color.Black * opacity, radianHeading, origin, scale, SpriteEffects.None, 0f);
            }
            // A converted ship refills blinkCounter on every draw, so it stays crimson while fully
            // opaque.
            if (converted)
            {
                blinkCounter = 1;
            }
            // The crimson flash appears only at full opacity, and each draw uses up one count.
            if (blinkCounter > 0 && opacity >= 1)
            {
                spriteBatch.Draw(sprite, position, null, Color.Crimson, radianHeading, origin, scale, SpriteEffects.None, 0f);
                blinkCounter--;
            }
            else
            {
                spriteBatch.Draw(sprite, position, null, Color.White * opacity, radianHeading, origin, scale, SpriteEffects.None, 0f);
            }

            // Peek returns the next scheduled shot after the one taken as laserTriggerTime; the
            // muzzle flash shows during the second before it.
            if(timesToShoot.Count > 0 && millisecondsAlive >= timesToShoot.Peek() - 1000)
            {
                muzzleFlash.Draw(spriteBatch);
            }
        }
    }
}
