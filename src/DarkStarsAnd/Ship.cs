/*
 * Models an enemy ship that glides along a Catmull-Rom spline through field nodes, turns according
 * to a facing mode, fires bullets at scripted times, and after conversion drifts and spins on its
 * own until it leaves the screen or fades out. The constructor turns string settings into numbers,
 * loads content, builds collision lines and the waypoint and shoot-time lists. Each Update
 * advances the timers, then position, heading, collision box, muzzle flash and firing, and finally
 * decides whether the ship stays active. Draw renders the thrusters, the sprite (with an optional
 * red-tint pass), the muzzle flash and the conversion explosion. GiveBulletFactory has to be
 * called before the first scripted shot comes due, because firing goes through bulletFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd
{
	class Ship
	{
		public enum Faction { Samurai, Eldritch, Royal, Meat};
		protected Vector2 position;
		protected Vector2 previousPosition;
		protected Vector2 spriteOrigin;
		protected Faction shipFaction;
		protected float resScale;
		protected Vector2 playWindowOrigin;
		protected Effect redTintShader;
		/// <summary>
		/// Number of Draw calls still to render with the red tint shader; each tinted draw uses up
		/// one.
		/// </summary>
		protected int blinkCounter;

		protected Vector2 origin;
		protected List<Vector2> joints;
		protected int gun;
		protected List<Vector2> thrusters;
		protected Animation thrusting;
		protected Texture2D thrusterSheet;
		protected bool laserOn;
		/// <summary>
		/// Counts Update calls since shipBox and rotatedBox were last refreshed; they are refreshed
		/// once it reaches tickLineThresh.
		/// </summary>
		protected int ticksSinceLinesUp;
		protected int tickLineThresh;

		protected Line[] horizLines;
		protected Line[] vertLines;
		protected Rectangle horizBox;
		protected Rectangle vertBox;
		protected Rectangle rotatedHorizBox;
		protected Rectangle rotatedVertBox;
		
		protected Texture2D conversionExplosionSheet;
		protected float msSinceConverted;
		/// <summary>
		/// Grows by each frame's elapsed milliseconds in Update; this class only accumulates it,
		/// and it is also exposed through the property.
		/// </summary>
		protected float msSinceSoulGiven;
		protected float msSoulGiveLimit;

		/// <summary>
		/// Set when conversion happens to the last per-update heading change, then grown by three
		/// times convertedRotationIncrement on every later Update and added to radianHeading.
		/// </summary>
		protected float convertedRotationSpeed;
		protected float convertedSnapshotRotationSpeed;
		protected float convertedRotationIncrement;
		protected float prevRadianHeading;
		/// <summary>
		/// Factor on the heading-direction drift of a converted ship; it grows each update when the
		/// ship has thrusters.
		/// </summary>
		protected float convertedSpeedCompounder;
		protected bool convertedLeftSpin;
		protected bool isConvertable;

		protected Animation conversionExplosionAnimation;
		protected string iDTag;
		protected Vector2 lifeBarPos;
		protected Vector2 lifeBarOrigin;
		protected Vector2 lifeBarScale;
		protected Texture2D lifeBarSprite;
		protected bool converted;
		protected int maxLife;
		protected int life;

		protected SoundEffect conversionSoundEffect;
		public Faction ShipFaction
		{
			get { return shipFaction; }
			set
			{
				shipFaction = value;
			}
		}
        public int BlinkCounter
        {
            get { return blinkCounter; }
            set { blinkCounter = value; }
        }
		protected string facingMode;
		protected Vector2 vectorHeading;
		protected float radianHeading;
		protected float millisecondsSinceLastWaypoint;
		protected float millisecondsAlive;
		protected float rotationSpeed;
		public Vector2 Gun
		{
			get
			{
                // Distance(joints[0], joints[0] + joints[gun]) is just the length of the gun
                // joint, and Atan2 gives that joint's own angle; both go to RevolveAroundPosition
                // with the current heading, and the result is offset from position.
                return position + MyMathHelper.RevolveAroundPosition(position, Vector2.Distance(joints[0], joints[0] + joints[gun]), radianHeading, (float)Math.Atan2(joints[gun].Y, joints[gun].X));
			}
		}
		protected Vector2 GetGun(Vector2 joint)
		{
			// Used for thruster joints. Distance(joint, joint + joint) equals the joint's length,
			// so a thruster is placed the same way Gun places the gun joint.
			return position + MyMathHelper.RevolveAroundPosition(position, Vector2.Distance(joint, joint + joint), radianHeading, (float)Math.Atan2(joint.Y, joint.X));
		}
		public bool LaserOn
		{
			get { return laserOn; }
			set { laserOn = value; }
		}
		public Line[] HorizLines
		{
			get { return horizLines; }
		}
		public Line[] VertLines
		{
			get { return vertLines; }
		}
		public Rectangle HorizBox
		{
			get { return horizBox; }
		}
		public Rectangle VertBox
		{
			get { return vertBox; }
		}
		public bool IsConvertable
		{
			get { return isConvertable; }
		}
		public float MsSinceSoulGiven
		{
			get { return msSinceSoulGiven; }
			set { msSinceSoulGiven = value; }
		}
		public float MsSoulGiveLimit
		{
			get { return msSoulGiveLimit; }
			set { msSoulGiveLimit = value; }
		}
		public string IDTag
		{
			get { return iDTag; }
		}
		public Vector2 LifeBarPos
		{
			get { return lifeBarPos; }
		}
		public Vector2 LifeBarOrigin
		{
			get { return lifeBarOrigin; }
		}
		public Vector2 LifeBarScale
		{
			get { return lifeBarScale; }
		}
		public Texture2D LifeBarSprite
		{
			get { return lifeBarSprite; }
		}
		public bool Converted
		{
			get { return converted; }
			set { converted = value; }
		}
		public int Life
		{
			get { return life; }
			set { life = value; }
		}
		public float MaxLife
		{
			get { return maxLife; }
		}

		protected int _width;
		protected int _height;
		protected int waypointInterval;
        protected bool lightFlip;
		protected bool splineMovement;
		protected string collisionMode;
		protected int collisionSegments;
		
		protected Rectangle shipBox;
		protected Rectangle rotatedBox;
		protected Line[] lines;

		protected Texture2D white;
		
		public Rectangle ShipBox
		{
			get { return shipBox; }
		}
		public Rectangle RotatedBox
		{
			get { return rotatedBox; } 
		}
		public Line[] Lines
		{
			get { return lines; } 
		}

		protected float shipDeg;
		protected float playerDeg;

		public Vector2 Velocity
		{
			get { return instantaneousSpeed; }
		}

		public float RadianHeading
		{
			get { return radianHeading; }
		}
		public Vector2 Position
		{
			get { return position; }
		}

		public float scale;
        public float opacity;
		protected int timeToNext;
		protected Texture2D sprite;
		protected Animation animation;
		protected FieldManager fieldManager;
		protected List<string> bulletScriptList;
		protected BulletFactory bulletFactory;
		protected GraphicsDevice graphicsDevice;
		protected ContentManager content;
        protected Player player;
        protected string moveScript;
        //Ticked every update. Consists of the current Update's Position - the previous Update's Position
        protected Vector2 instantaneousSpeed;
		protected bool convertedSnapshotTaken;
		protected bool sappable;
		protected bool isExplodable;
        protected Vector2 speed;
		protected bool isActive;
		protected bool overlappingShip;
		protected bool embersLaunched;
		protected bool isExploding;
		protected bool shockwaveLaunched;
		protected float msSinceExploding;
		protected float msExplosionThreshold;

		public float Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}
		public Texture2D Sprite
		{
			get { return sprite; }
		}
		
		protected Vector2 direction;
		protected bool isOnScreen;

        //Distance from the next way point
		public float PlayerDistanceFromNext
		{
			get { return Vector2.Distance(position, waypoints.Peek()); }
		}
        protected Queue<Vector2> waypoints;
		protected List<Vector2> waypointList;
		protected Queue<float> timesToShoot;

        protected ParticleEngine muzzleFlash;
        protected Texture2D particleSprite;
		protected float msCountdown;
        protected bool readyToFire;


        public Vector2 InstantaneousSpeed
        {
            get { return instantaneousSpeed; }
        }
		public bool ConvertedSnapshotTaken
		{
			get { return convertedSnapshotTaken; }
		}
		public bool Sappable
		{
			get { return sappable; }
		}
		public bool IsExplodable
		{
			get { return isExplodable; }
		}
        public Vector2 Speed
        {
            get { return speed; }
        }
		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}
		public bool OverlappingShip
		{
			get { return overlappingShip; }
			set { overlappingShip = value; }
		}
		public bool EmbersLaunched
		{
			get { return embersLaunched; }
			set { embersLaunched = value; }
		}
		public bool IsExploding
		{
			get { return isExploding; }
			set { isExploding = value; }
		}
		public bool ShockwaveLaunched
		{
			get { return shockwaveLaunched; }
			set { shockwaveLaunched = value; }
		}
		public float MsSinceExploding
		{
			get { return msSinceExploding; }
			set { msSinceExploding = value; }
		}
		public float MsExplosionThreshold
		{
			get { return msExplosionThreshold; }
			set { msExplosionThreshold = value; }
		}
		public Vector2 Direction
		{
			get
			{
				// Unit vector from the ship toward the front waypoint; if the ship sits exactly on
				// that waypoint the difference is zero and normalizing it gives NaN components.
				direction = waypoints.Peek() - position;
				direction.Normalize();
				return direction;
			}
		}
		public bool IsOnScreen
		{
			get
			{
				// The margin is sprite height plus width on every side, e.g. a 64x32 sprite may be
				// up to 96 px past the edge; left and top are measured from playWindowOrigin,
				// right and bottom from _width and _height.
				if(position.X > playWindowOrigin.X-(sprite.Height+sprite.Width) && position.X < _width+(sprite.Height + sprite.Width) && position.Y > playWindowOrigin.Y - (sprite.Height + sprite.Width) && position.Y < _height + (sprite.Height+sprite.Width))
				{
					return true;
				}
				return false;
			}
		}
		public virtual void GiveBulletFactory(BulletFactory newBF)
		{
			bulletFactory = newBF;
		}

		// Start using method for general enemy ships (non-boss)
		public Ship(Player newPlayer, List<Vector2> newJoints, List<Vector2> newThrusters, float newScale, float newOpacity, Texture2D newSprite, Animation newAnimation,
			FieldManager newFieldManager, GraphicsDevice newGraphicsDevice, ContentManager newContent, string newMoveScript, string newFacingMode, string newRotationSpeed, 
			string newWaypointInterval, string newGun, List<string> newBulletScriptList, string newCollisionMode, int newCollisionSegments, int newMaxLife, bool newSappable, bool newExplodable)
		{
			this.joints = newJoints;
			this.thrusters = newThrusters;
			this.scale = newScale;
			this.opacity = newOpacity;
			this.sprite = newSprite;
			this.animation = newAnimation;
			this.facingMode = newFacingMode;
			// 1000 / 25 is integer division giving 40, so a script value of "80" is stored as 2.0;
			// "rotating" mode treats the stored value as radians per second, and "fixed" mode
			// multiplies it back by 40 below.
			this.rotationSpeed = (float)(Convert.ToDouble(newRotationSpeed) / (1000 / 25));
			this.waypointInterval = Convert.ToInt32(newWaypointInterval);
			// Index into joints for the gun joint used by the Gun property.
			this.gun = Convert.ToInt16(newGun);
			this.collisionMode = newCollisionMode;
			this.collisionSegments = newCollisionSegments;
			this.sappable = newSappable;
			this.isExplodable = newExplodable;
			this.playWindowOrigin = Resolution.PlayWindowOrigin;
            this.resScale = Resolution.GetResolutionRatio();
			// The first joint serves as the sprite's draw origin in every spriteBatch.Draw call of
			// this class.
			this.origin = joints[0];

			isActive = true;

			player = newPlayer;
			fieldManager = newFieldManager;
			graphicsDevice = newGraphicsDevice;
			content = newContent;

			radianHeading = 0.0f;
			// position is still the default (0,0) here, so this box starts around the world
			// origin; Update moves it onto the ship every tickLineThresh updates.
			shipBox = new Rectangle((int)(position.X - sprite.Width / 2f * resScale), (int)(position.Y - sprite.Height / 2f * resScale),
				(int)(sprite.Width * resScale), (int)(sprite.Height * resScale));

			// Any collisionMode other than "bounds" or "grid" leaves lines unset.
			if (collisionMode == "bounds")
			{
				lines = CollisionManager.GenerateBoundLines(sprite, shipBox, collisionSegments);
			}
			else if (collisionMode == "grid")
			{
				lines = CollisionManager.GenerateGrid(sprite, shipBox, collisionSegments);
			}

			ticksSinceLinesUp = 0;
			tickLineThresh = 4;

			lifeBarSprite = content.Load<Texture2D>("Ships/health_bar_segment_sprite");
            thrusterSheet = content.Load<Texture2D>("Ships/thruster_animation_sheet");
            thrusting = new Animation(position, thrusterSheet, Color.White, new Vector2(4, 1), 150, new Vector2(resScale, resScale), 0f, 1f, true, "middle");
			iDTag = MyMathHelper.GenerateIDTag();
			msSinceSoulGiven = 0f;
			msSoulGiveLimit = 0.0f;
			maxLife = newMaxLife;
			life = maxLife;
			// Only a ship that starts with positive life counts as convertable.
			isConvertable = (life > 0) ? true : false;
			prevRadianHeading = 0.0f;
			// ModList[1] raises both the spin acceleration and the drift factor used after
			// conversion.
			convertedRotationIncrement = fieldManager.ModList[1] ? .00006f : .00001f;
			convertedRotationSpeed = 0.0f;
			convertedSpeedCompounder = fieldManager.ModList[1] ? 12f : 2f;
			// Chooses the spin direction used when the ship had no rotation at the moment of
			// conversion.
			convertedLeftSpin = MyMathHelper.RandomInt(0, 1) == 1 ? true : false;
			lifeBarPos = new Vector2(position.X - sprite.Width / 2f * resScale, position.Y - sprite.Height / 2f * resScale);
			lifeBarOrigin = new Vector2(0.0f, lifeBarSprite.Height * resScale);
			convertedSnapshotTaken = false;
			speed = new Vector2(0.0f, 0.0f);
			overlappingShip = false;
			msSinceExploding = 0.0f;
			msExplosionThreshold = 100.0f;
			isExploding = false;
			conversionExplosionSheet = content.Load<Texture2D>("Ships/conversion_explosion_sheet_2");
			conversionExplosionAnimation = new Animation(position, conversionExplosionSheet, Color.White, new Vector2(7, 1), 70, new Vector2(resScale, resScale),
											0.0f, 0.9f, false, "middle");
			msSinceConverted = 0.0f;
			conversionSoundEffect = content.Load<SoundEffect>("Sound Effects/conversion_chime_effect");
			// One white pixel, stretched by DrawBorders into one-pixel lines.
			white = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
			white.SetData(new Color[1] { Color.White });
			_width = Resolution.PlayWindowWidth;
			_height = Resolution.PlayWindowHeight;

			moveScript = newMoveScript;
			bulletScriptList = newBulletScriptList;
			redTintShader = content.Load<Effect>("Effects/TintShader");
			blinkCounter = 0;
			waypointList = new List<Vector2>();
			// The spline needs at least four points, since Update reads indices 0 to 3.
			waypointList = PopulateWaypointsList(moveScript);
			millisecondsSinceLastWaypoint = 0f;
			// Catmull-Rom runs between the second and third points with the first and fourth as
			// control points, so the ship starts at the second point.
			position = waypointList[1];
			timeToNext = waypointInterval;

			timesToShoot = new Queue<float>();
			// The bullet script list is positional: entry 0 holds the shoot times and entry 1 the
			// muzzle-flash color name; the whole list goes to FireBullet.
			PopulateShootTimes(bulletScriptList[0]);

			millisecondsAlive = 0f;

			if (facingMode == "fixed")
			{
				radianHeading = rotationSpeed * (1000 / 25) * (float)(Math.PI / 180.0f);
				prevRadianHeading = radianHeading;
			}

            particleSprite = content.Load<Texture2D>("Ships/white_pixel_sprite");
            muzzleFlash = new ParticleEngine(particleSprite, ColorGetter.GetColor(bulletScriptList[1]), 5, 2000f);
			msCountdown = 0f;
            readyToFire = false;
		}

		//Spline
		protected virtual List<Vector2> PopulateWaypointsList(string waypointScript)
		{
			List<Vector2> returnList = new List<Vector2>();
			returnList = ScriptParser.ParseToVectorList(waypointScript);
			for( int i=0; i <returnList.Count(); i++ )
			{
				// The script gives grid coordinates; each pair is swapped for the field node at
				// that cell.
				returnList[i] = fieldManager.GetNode((int)returnList[i].X, (int)returnList[i].Y);
			}
			return returnList;
		}

		protected virtual void PopulateShootTimes(string shootScript)
		{
			List<float> floatList = new List<float>();
			floatList = ScriptParser.ParseToFloatList(shootScript);

			foreach (float time in floatList)
			{
				timesToShoot.Enqueue(time);
			}

		}

		/// <summary>
		/// Empty here, so calls with a target do nothing unless a subclass overrides this overload.
		/// </summary>
		public virtual void Update(GameTime gameTime, Vector2 newTarget, Vector2 newTargetVelocity)
		{

		}

		/// <summary>
		/// Only the frame timing advances here; the position and angle parameters go unused,
		/// because thruster placement is worked out in DrawThrusters.
		/// </summary>
		protected void UpdateThrusters(GameTime newGameTime, Vector2 newPosition, float newRadians)
		{
			thrusting.Update(newGameTime);
		}

		public virtual void Update(GameTime gameTime)
		{
			// ElapsedGameTime.Milliseconds is only the millisecond component (0 to 999), so any
			// whole seconds in a long frame are dropped from all three timers.
			float dt = gameTime.ElapsedGameTime.Milliseconds;
			msSinceSoulGiven += dt;
			millisecondsSinceLastWaypoint += dt;
			millisecondsAlive += dt;

			if (converted)
			{
				conversionExplosionAnimation.Update(gameTime, position, 0.0f);
				msSinceConverted += dt;
			}

			lifeBarPos = new Vector2(position.X - sprite.Width / 2f * resScale, position.Y - sprite.Height / 2f * resScale);

			if (!converted)
			{
				// The blend factor runs from 0 to 1 across one segment; with timeToNext 2000 and
				// 500 ms elapsed it is 0.25, a quarter of the way from point 1 to point 2.
				position = Vector2.CatmullRom(waypointList[0], waypointList[1], waypointList[2], waypointList[3], millisecondsSinceLastWaypoint / timeToNext);
				// previousPosition still holds the position saved at the end of the last Update,
				// so this is the movement made during this frame.
				instantaneousSpeed = position - previousPosition;
			}

			if (millisecondsSinceLastWaypoint >= timeToNext)
			{
				// Shifts every point left by one without shrinking the list, so [A,B,C,D,E]
				// becomes [B,C,D,E,E]; subtracting rather than zeroing keeps the overshoot, so the
				// next segment starts on time.
				for (int i = 1; i < waypointList.Count; ++i)
				{
					waypointList[i - 1] = waypointList[i];
				}

				millisecondsSinceLastWaypoint -= timeToNext;
			}

			if (!converted)
			{
				// Atan2(-x, y) gives 0 for a vector pointing down (+Y), so the sprite's downward
				// side is turned toward the target direction.
				if (facingMode == "center")
				{
					vectorHeading = new Vector2(_width * 0.5f, _height * 0.5f) - position;
					prevRadianHeading = radianHeading;
					radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
				}
				if (facingMode == "opposite center")
				{
					vectorHeading = position - new Vector2(_width * 0.5f, _height * 0.5f);
					prevRadianHeading = radianHeading;
					radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
				}
				if (facingMode == "catmull")
				{
					vectorHeading = position - previousPosition;
					prevRadianHeading = radianHeading;
					radianHeading = (float)Math.Atan2(-vectorHeading.X, vectorHeading.Y);
				}
				if (facingMode == "facing player")
				{
					// This vector points from the player to the ship, so the flipped signs in
					// Atan2 give the same result as the other modes applied to the vector toward
					// the player.
					vectorHeading = position - player.Position;
					prevRadianHeading = radianHeading;
					radianHeading = (float)Math.Atan2(vectorHeading.X, -vectorHeading.Y);
				}
				if (facingMode == "rotating")
				{
					prevRadianHeading = radianHeading;
					// Scaled by the frame time, e.g. 2.0 rad/s over a 16 ms frame adds 0.032 rad.
					radianHeading = radianHeading + rotationSpeed * dt / 1000.0f;
				}
			}

            if(animation != null)
            {
                animation.Update(gameTime, position, radianHeading);
            }

			if (converted)
			{
				// Runs once, on the first Update after conversion: the last heading change becomes
				// the starting spin, the increment is turned to the same sign, and the current
				// velocity is kept as the drift speed.
				if (!convertedSnapshotTaken)
				{
					convertedRotationSpeed = radianHeading - prevRadianHeading;
					convertedSnapshotRotationSpeed = convertedRotationSpeed;
					if (convertedRotationSpeed < 0f)
					{
						convertedRotationIncrement *= (-1);
					}
					else if (convertedRotationSpeed == 0f && convertedLeftSpin)
					{
						convertedRotationIncrement *= (-1);
					}
					convertedSnapshotTaken = true;
					speed = instantaneousSpeed;
					conversionSoundEffect.Play(.23f * VolumeControl.EffectVolume, 0.0f, 0.0f);
				}
				// Reverses the spin acceleration only when RandomInt returns 0, a small chance on
				// each update.
				if (MyMathHelper.RandomInt(0, 400) < 1)
				{
					convertedRotationIncrement *= (-1);
				}

				// compound the speed (Catmull or Jump)
				Vector2 vectorOfRadianHeading = MyMathHelper.RadiansToVector2(radianHeading);
				// If this ship has thrusters, compound its speed
				if (thrusters.Count > 0)
				{
					// Grows 0.7 percent per update, so after 100 updates the factor is about
					// doubled.
					convertedSpeedCompounder *= 1.007f;
				}

                // The saved speed is added once per update and not scaled by time, while the
                // heading push is scaled by dt / 1000.
                position += speed + (vectorOfRadianHeading * convertedSpeedCompounder) * dt / 1000;
				instantaneousSpeed = position - previousPosition;

				// Spin speeds up every update by three increments, e.g. 0.00003 radians per update
				// with the default increment.
				convertedRotationSpeed = convertedRotationSpeed + (convertedRotationIncrement * 3);
				radianHeading += convertedRotationSpeed;
			}



			// Saved after all movement so the next Update can measure this frame's motion from it.
			previousPosition = Position;

			ticksSinceLinesUp ++;

			if (ticksSinceLinesUp >= tickLineThresh)
			{
				ticksSinceLinesUp = 0;
				// Centers the box on the ship; rotatedBox is only recomputed on these same ticks,
				// so both lag by up to three updates.
				shipBox.X = (int)(Position.X - (sprite.Width * resScale / 2f));
				shipBox.Y = (int)(Position.Y - (sprite.Height * resScale / 2f));
				rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);
			}

			if (timesToShoot.Count > 0)
			{
				// The warm-up window opens 1000 ms before the next shot; the flash burst is
				// created once, while more than 200 ms remain, and readyToFire stops it from
				// repeating.
				if (millisecondsAlive >= (timesToShoot.Peek() - 1000f))
				{
					if ((!converted && !readyToFire) && millisecondsAlive < ( timesToShoot.Peek() - 200f ))
					{
						muzzleFlash.GenerateMuzzleFlash(Gun);
						readyToFire = true;
					}
					// Inside this branch the ternary condition already holds, so msCountdown
					// becomes the seconds left until the shot, e.g. shot at 5000 ms and 4400 ms
					// alive gives 0.6.
					muzzleFlash.UpdateVacuum(gameTime, Gun, msCountdown = ((millisecondsAlive >= (timesToShoot.Peek()-1000f)) ? (timesToShoot.Peek() - millisecondsAlive) / 1000.0f : 1.0f));
				}
			}


			if (!converted && timesToShoot.Count > 0 && millisecondsAlive >= timesToShoot.Peek())
			{
				if (millisecondsAlive >= 0)
				{
					bulletFactory.FireBullet(bulletScriptList, this);
				}
				// Each shot time is dequeued after use, which lets the next one become the front;
				// a converted ship never dequeues.
				timesToShoot.Dequeue();
				readyToFire = false;
			}
			// && binds tighter than ||, so zero opacity deactivates the ship in any state; an
			// unconverted ship stops once it has spent timeToNext on each of its Count - 3
			// segments, e.g. 6 waypoints at 2000 ms gives 6000 ms.
			if ((!converted && millisecondsAlive >= ((waypointList.Count() - 3) * timeToNext)) || (converted && !IsOnScreen || opacity <= 0.0f))
			{
				isActive = false;
			}
                UpdateThrusters(gameTime, position, radianHeading);
		}

        protected void DrawThrusters(SpriteBatch newSpriteBatch, Vector2 newPosition, float newRadians)
        {
                // Each thruster is drawn at its joint revolved by the heading, as the gun is;
                // newPosition goes unused.
                if (thrusters.Count > 0 && IsActive)
                {

                    for( int i = 0; i < thrusters.Count; i++)
                    {
                        thrusting.Draw(newSpriteBatch, GetGun(thrusters[i]), newRadians);
                    }
                }
        }

		public virtual void Draw(SpriteBatch spriteBatch)
		{
            DrawThrusters(spriteBatch, position, radianHeading);

			if(animation != null)
			{
				animation.Draw(spriteBatch);
			}
			else
			{
				// A ship overlapping another gets a black silhouette, drawn before the normal
				// sprite below; a converted ship with no animation keeps blinkCounter at 1, so it
				// is tinted on every draw while fully opaque.
				if (overlappingShip)
				{
					spriteBatch.Draw(sprite, position, null, Color.Black*opacity, radianHeading, origin, scale, SpriteEffects.None, 0.0f);
				}
				else if (converted == true)
				{
					blinkCounter = 1;
				}
			}
			if (blinkCounter > 0 && opacity >= 1.0f)
			{
				// The shader pass is applied just before the tinted draw; ending and restarting
				// the batch flushes it, and later draws continue in Immediate, AlphaBlend,
				// PointClamp mode.
				redTintShader.CurrentTechnique.Passes[0].Apply();
				spriteBatch.Draw(sprite, position, null, Color.White, radianHeading, origin, scale, SpriteEffects.None, 0.0f);

				blinkCounter -= 1;
				spriteBatch.End();
				spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
			}
			else
			{
				spriteBatch.Draw(sprite, position, null, Color.White*opacity, radianHeading, origin, scale, SpriteEffects.None, 0.0f);
			}

			if (timesToShoot.Count > 0)
			{
				// Uses the same 1000 ms window as Update, so the flash is only drawn while it is
				// being updated.
				if (millisecondsAlive >= (timesToShoot.Peek() - 1000f))
				{
					muzzleFlash.Draw(spriteBatch);
				}
			}

			if (converted)
			{
				conversionExplosionAnimation.Draw(spriteBatch);
			}
		}

		/// <summary>
		/// Draws one-pixel lines along the top, bottom, left and right of rect; the bottom and
		/// right lines sit at Y + Height and X + Width, one pixel outside the rectangle.
		/// </summary>
		protected void DrawBorders(Rectangle rect, SpriteBatch spriteBatch)
		{
			Rectangle destinationScreenRectangle = new Rectangle(rect.X, rect.Y, rect.Width, 1);
			spriteBatch.Draw(white, destinationScreenRectangle, Color.White);

			destinationScreenRectangle.Y = rect.Y + rect.Height;
			spriteBatch.Draw(white, destinationScreenRectangle, Color.White);

			destinationScreenRectangle.Height = rect.Height;
			destinationScreenRectangle.Width = 1;
			destinationScreenRectangle.Y = rect.Y;
			spriteBatch.Draw(white, destinationScreenRectangle, Color.White);

			destinationScreenRectangle.X = rect.X + rect.Width;
			spriteBatch.Draw(white, destinationScreenRectangle, Color.White);

		}		
	}
}
