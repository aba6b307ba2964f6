/*
 * Drives a scripted enemy mine along a Catmull-Rom path through its waypoints and fires at the
 * player whenever the player is within three scaled sprite widths. Each Update advances the
 * timers, moves the mine over the first four waypoints and picks a heading from facingMode. It
 * then tests the player's range and fires, with a shorter wait the closer the player is. Once
 * converted, the mine leaves the path, drifts with its last per-frame velocity while spinning
 * faster each frame, and deactivates when off screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using Android.Media;

namespace DarkStarsAnd
{
	class ProxMine : Ship
	{
		private float msSinceLastFired, fireInterval, elapsedMillis, radians, blinkInterval, msSinceBlinkToggled;
		private int degreeHeading;
		private Texture2D bulletSprite, bulletSheet, particleSprite;
		private Animation meatBulletAnimation;
		private Color particleColor;
		private ContentManager contentManager;
		private bool triggered;
		private ParticleEngine particleEngine;

		public ProxMine (Player newPlayer, List<Vector2> newJoints, List<Vector2> newThrusters, float newScale, float newOpacity, 
			Texture2D newSprite, Animation newAnimation, FieldManager newFieldManager, GraphicsDevice newGraphicsDevice, 
			ContentManager newContent, string newMoveScript, string newFacingMode, string newRotationSpeed, 
			string newWaypointInterval, string newGun, List <string> newBulletScriptList, string newCollisionMode, 
			int newCollisionSegments, int newMaxLife, bool newSappable, bool newExplodable) :
			base (newPlayer, newJoints, newThrusters, newScale, newOpacity, newSprite, 
				newAnimation, newFieldManager, newGraphicsDevice, newContent,newMoveScript, newFacingMode, newRotationSpeed, 
				newWaypointInterval, newGun, newBulletScriptList, newCollisionMode, newCollisionSegments, newMaxLife, newSappable, newExplodable)
		{
			fireInterval = 0;
			msSinceLastFired = 0;
			triggered = false;

			// The interval comes in as a string and is the time in milliseconds to cross one path
			// segment; Convert.ToInt32 throws on non-numeric text.
			waypointInterval = Convert.ToInt32 (newWaypointInterval);
			timeToNext = waypointInterval;

			blinkInterval = 66;
			msSinceBlinkToggled = 0;

			contentManager = newContent;
			bulletSheet = contentManager.Load<Texture2D> ("Bullets/screamer_spritesheet");
			bulletSprite = contentManager.Load<Texture2D> ("Bullets/big_bullet2_sprite");

		}

		public override void Update(GameTime gameTime) 
		{
			elapsedMillis = gameTime.ElapsedGameTime.Milliseconds;
			if (converted) {
				conversionExplosionAnimation.Update (gameTime, position, 0);
				msSinceConverted += elapsedMillis;
			}
			lifeBarPos = new Vector2 (position.X - sprite.Width * 0.5f * resScale, position.Y - sprite.Height * 0.5f * resScale);

			msSinceLastFired += elapsedMillis;
			msSinceSoulGiven += elapsedMillis;

			millisecondsSinceLastWaypoint += elapsedMillis;
			millisecondsAlive += elapsedMillis;

			if (converted == false) {
				// When a segment's time is up, the waypoints shift left by one so indices 0 to 3
				// frame the next segment, and the timer restarts at zero.
				if (millisecondsSinceLastWaypoint >= timeToNext) {
					for (int i = 1; i < waypointList.Count; i++) {
						waypointList [i - 1] = waypointList [i];
					}

					millisecondsSinceLastWaypoint = 0;
				}

				// The fraction runs from 0 to 1 over a segment and traces the curve between
				// waypoints 1 and 2, with 0 and 3 as control points, so the list needs at least
				// four entries.
				position = Vector2.CatmullRom (waypointList [0], waypointList [1], 
					waypointList [2], waypointList [3], millisecondsSinceLastWaypoint / timeToNext);

				instantaneousSpeed = position - previousPosition;

				if (facingMode == "catmull") {
					vectorHeading = position - previousPosition;
					radianHeading = (float)Math.Atan2 (-vectorHeading.X, vectorHeading.Y);
				}

				if (facingMode == "facing player") {
					vectorHeading = position - player.Position;
					radianHeading = (float)Math.Atan2 (vectorHeading.X, -vectorHeading.Y);
				}

				if (facingMode == "fixed") {
					radianHeading = 0;
					prevRadianHeading = 0;
				}
				if (facingMode == "rotating") {
					prevRadianHeading = radianHeading;
					radianHeading += rotationSpeed * elapsedMillis / 1000;
				}
			}

			if (converted == true) {
				if (convertedSnapshotTaken == false) {
					// This runs once, on the first converted frame. The last heading change sets
					// the starting spin, and the increment takes the same sign so the spin keeps
					// growing in that direction.
					convertedRotationSpeed = radianHeading - prevRadianHeading;

					if (convertedRotationSpeed < 0) {
						convertedRotationIncrement *= -1;
					}

					convertedSnapshotTaken = true;

					speed = instantaneousSpeed;

					conversionSoundEffect.Play (0.12f * VolumeControl.MusicVolume, -1f, 0f);
				}

				position += speed;
				convertedRotationSpeed += convertedRotationIncrement;
				radianHeading += convertedRotationSpeed;
			}

			// This is stored after moving, so next frame's position minus it gives one frame's
			// displacement.
			previousPosition = Position;

			shipBox.X = (int)(Position.X - sprite.Width * resScale / 2);
			shipBox.Y = (int)(Position.Y - sprite.Height * resScale / 2);

			rotatedBox = CollisionManager.GetBoundsWithRotation (shipBox, radianHeading);

			if ((converted == false) && (MyMathHelper.CalculateDistance (position, player.Position) < sprite.Width * 3 * resScale)) {
				triggered = true;
				// Closer means faster fire: at a distance of 200 with a _height of 800, the wait
				// is 200 / 800 × 5000 = 1250 ms.
				fireInterval = ((MyMathHelper.CalculateDistance (position, player.Position) / _height) * 5000);
			} else {
				triggered = false;
			}

			if ((converted == false) && (IsOnScreen == true) && (triggered == true) && (msSinceLastFired >= fireInterval)) {
				//fire logic
				Vector2 direction = player.Position - position;
				direction.Normalize ();

				//big bullet
				fieldManager.Bullets.Add (new Bullet (player, position, direction, (float)Convert.ToDouble (bulletScriptList [4]) * _width, 
					1 * resScale, 1, bulletSprite, (new Animation (position, bulletSheet, Color.White, new Vector2 (8, 1), 
						70, new Vector2 (1 * resScale, 1 * resScale), MyMathHelper.RandomFloat (0, 10), 1, true, "middle")), graphicsDevice));

				msSinceLastFired = 0;
			}

			// A four-point window fits Count - 3 segments, so 6 waypoints at 2000 ms each expire
			// at 6000 ms. A converted mine ends off screen, and any mine ends at zero opacity.
			if (((converted == false) && (millisecondsAlive >= (waypointList.Count () - 3) * timeToNext)) ||
				(((converted == true) && (IsOnScreen == false)) || (opacity <= 0)))
				isActive = false;
		}
	}
}
