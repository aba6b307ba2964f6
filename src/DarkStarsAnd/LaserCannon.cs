using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    /// <summary>
    /// Builds a beam from ordinary bullets spawned at one position: a start piece, then a segment
    /// every msFireDuration ms, then an end piece once msMaxLifespan is reached. Nothing here moves
    /// position.
    /// </summary>
    class LaserCannon
    {
        #region Fields

        protected Player player;
        protected Ship ship;
        protected BulletFactory bulletFactory;
        protected FieldManager fieldManager;

        protected GraphicsDevice graphicsDevice;
        protected ContentManager contentManager;

        //Position and movement
        protected Vector2 position;
        protected float bulletSpeed;
        protected Vector2 bulletDirection;

        //Properties
        protected float bulletDiameter;
        protected Texture2D segmentSprite;
        protected Texture2D endSprite;
        protected Texture2D startSprite;
        protected float opacity;
        protected bool isActive;

        //Animation
        protected Animation animation;
        protected Vector2 vectorDirection;    //Direction the object is facing as a unit vector.
        protected float radianDirection;      //Direction the object is facing in radians.
        protected bool firstFired;
        protected float msSinceFired;
        protected float msLifespan;
        protected float msFireDuration;
        protected float msMaxLifespan;
        protected bool endFired;


        #endregion //Fields
        #region Properties

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        #endregion //Properties
        #region Methods
        /// <summary>
        /// Creates a laser cannon
        /// </summary>
        /// <param name="newPlayer">The player this laser belongs to</param>
        /// <param name="newPosition">The position to start at</param>
        /// <param name="newDirection">The direction to start moving in</param>
        /// <param name="newBulletSpeed">The speed to move at in pixels per second</param>
        /// <param name="newDiameter">The diameter of the bullet in pixels</param>
        /// <param name="newSegmentSprite">The sprite to draw the laser's segments with</param>
        /// <param name="newAnimation">The animation to play for this laser</param>
        /// <param name="newMsMaxLifespan">How long the laser fires in milliseconds</param>
        public LaserCannon(Player newPlayer, Ship newShip, FieldManager newFieldManager, BulletFactory newBulletFactory, Vector2 newPosition,
            Vector2 newDirection, float newBulletSpeed, float newDiameter, float newOpacity,
            Texture2D newSegmentSprite, Texture2D newEndSprite, Texture2D newStartSprite, Animation newAnimation, float newMsMaxLifespan)
        {
            player = newPlayer;
            ship = newShip;
            fieldManager = newFieldManager;
            bulletFactory = newBulletFactory;

            position = newPosition;
            bulletDirection = newDirection;
            bulletSpeed = newBulletSpeed;
            bulletDiameter = newDiameter;
            opacity = newOpacity;
            segmentSprite = newSegmentSprite;
            endSprite = newEndSprite;
            startSprite = newStartSprite;

            animation = newAnimation;

            msMaxLifespan = newMsMaxLifespan;
            graphicsDevice = GameServices.GetService<GraphicsDevice>();
            firstFired = false;
            // Segment spacing grows with the resolution ratio, so a ratio of 1.5 gives 42 ms.
            msFireDuration = 28*Resolution.GetResolutionRatio();
            // Starting below zero delays the first segment. At ratio 1 it comes 61 ms after the
            // start piece.
            msSinceFired = -33f;
            msLifespan = 0f;
            isActive = true;
            endFired = false;
        }

        /// <summary>
        /// Updates the laser
        /// </summary>
        /// <param name="gameTime">GameTime object for framerate independance</param>
        public virtual void Update(GameTime gameTime)
        {
            msSinceFired += gameTime.ElapsedGameTime.Milliseconds;
            msLifespan += gameTime.ElapsedGameTime.Milliseconds;

            // An inactive ship marks the laser inactive, which keeps the start piece from
            // spawning.
            if (!ship.IsActive)
            {
                isActive = false;
            }

            // The start piece spawns once, on the first update while the laser is active.
            if (!firstFired && isActive)
            {
                fieldManager.Bullets.Add(new Bullet(player, position, bulletDirection,
                    bulletSpeed, bulletDiameter, opacity, startSprite, null, graphicsDevice));
                firstFired = true;
            }

            // This is checked before the segment branch, so the last frame spawns only the end
            // piece. endFired keeps both branches from running again.
            if (!endFired && msLifespan >= msMaxLifespan)
            {
                fieldManager.Bullets.Add(new Bullet(player, position, bulletDirection,
                    bulletSpeed, bulletDiameter, opacity, endSprite, null, graphicsDevice));
                endFired = true;
                IsActive = false;
            }

            else if (!endFired && msSinceFired >= msFireDuration)
            {
                fieldManager.Bullets.Add(new Bullet(player, position, bulletDirection,
                    bulletSpeed, bulletDiameter, opacity, segmentSprite, null, graphicsDevice));
                // Reset to 0 rather than reduced, so time beyond the spacing is dropped and at
                // most one segment spawns per update.
                msSinceFired = 0;
            }
        }

        #endregion//Methods
    }
}
