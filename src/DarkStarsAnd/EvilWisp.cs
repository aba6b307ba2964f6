/*
 * Moves a wisp in a circle around the player's position and gives it a hitbox and a hit timer.
 * Update must run before Draw or Lines is read, because only Update sets the position, builds the
 * lines and moves the angle on. Update works in four steps: it stores the new player position,
 * adds the frame time to the hit timer, places the wisp on the circle for the current angle, and
 * then turns the angle further. Draw shows the sprite at the last computed position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd {
    class EvilWisp {

        protected Vector2 playerPosition;
        protected Vector2 position;
        protected Vector2 spriteOrigin;
        protected float speed;
        protected float turnRadius;
        protected float radius;
        protected float radians;
        protected float radianHeading;
        protected float headingDegrees;
        protected float resScale;
        protected float elapsedMs;
        protected float rotationSpeed;
        protected float spriteScale;
        protected bool active;
        protected bool looseSnapshop;
        protected float msSinceHit;
        protected float msHitLimit;
        protected Texture2D sprite;
        protected Texture2D bloodSprite;
        protected Texture2D white;
        protected ParticleEngine bloodSpray;
        protected Line[] lines;
        protected GraphicsDevice gDev;

        public bool Active {
            get { return active; }
            set { active = value; }
        }

        // Returns the position of the wisp
        public Vector2 Position {
            get { return position; }
        }

        // Specifies how long it has been since the wisp was hit in milliseconds
        public float MsSinceHit {
            get { return msSinceHit; }
            set { msSinceHit = value; }
        }

        // Returns the hit duration limit in milliseconds
        public float MsHitLimit {
            get { return msHitLimit; }
        }

        // Returns the lines that make up the wisp's hitbox
        public Line[] Lines {
            get { return lines; }
        }

        /// <summary>
        /// The orbit radius and the sprite scale both grow with the resolution ratio, so a ratio of
        /// 1.5 gives a radius of 60.
        /// </summary>
        public EvilWisp(Texture2D newSprite, Texture2D newBloodSprite, Vector2 newPlayerPosition, float newRadians) {
            sprite = newSprite;
            active = true;
            radians = newRadians;
            resScale = Resolution.GetResolutionRatio();
            spriteScale = resScale;
            playerPosition = newPlayerPosition;
            rotationSpeed = MyMathHelper.DegreesToRadians(360.0f);
            radius = 40.0f * resScale;

            spriteOrigin = new Vector2(sprite.Width * 0.5f, sprite.Height * 0.5f);
            msHitLimit = 130.0f;
            msSinceHit = 0.0f;

            // Builds a one-pixel white texture on the graphics device that is registered as a game
            // service.
            gDev = GameServices.GetService<GraphicsDevice>();
            white = new Texture2D(gDev, 1, 1, false, SurfaceFormat.Color);
            white.SetData(new[] { Color.White });
        }
        
        /// <summary>
        /// Does nothing in this class and is virtual, so subclasses can override it.
        /// </summary>
        public virtual void AquireTarget(List<Ship> newTargets) {
        }

        public virtual void Update(GameTime gameTime, Vector2 newPlayerPosition) {
            elapsedMs = gameTime.ElapsedGameTime.Milliseconds;
            playerPosition = newPlayerPosition;
            // Keeps growing by the frame time on every Update until it is set again through
            // MsSinceHit.
            msSinceHit += elapsedMs;
            // The stored angle is moved back by 90 degrees before it is used for the orbit.
            position = MyMathHelper.RotateAboutOrigin(gameTime, playerPosition, rotationSpeed, 
                                                      radius, radians - MyMathHelper.DegreesToRadians(90.0f));
            // The two lines are the diagonals of the sprite's scaled box and form an X, so a 32x32
            // sprite at scale 1 spans 16 units on each side of the position.
            lines = new Line[] {
                    new Line(position.X - (sprite.Width * 0.5f) * resScale,
                             position.Y - (sprite.Height * 0.5f) * resScale,
                             position.X + (sprite.Width * 0.5f) * resScale,
                             position.Y + (sprite.Height * 0.5f) * resScale),
                    new Line(position.X - (sprite.Width * 0.5f) * resScale,
                             position.Y + (sprite.Height * 0.5f) * resScale,
                             position.X + (sprite.Width * 0.5f) * resScale,
                             position.Y - (sprite.Height * 0.5f) * resScale)
            };

            // At 360 degrees per second, a 16 ms frame adds 2π·16/1000, about 0.1 radians, so one
            // full circle takes 1000 ms.
            radians += rotationSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

        }

        public virtual void Draw(SpriteBatch spriteBatch) {
            // The origin is the sprite's centre, so the position marks the middle of the image,
            // and the rotation stays at zero.
            spriteBatch.Draw(sprite, position, null, Color.White, 0.0f, spriteOrigin, spriteScale, SpriteEffects.None, 0.0f);
        }

    }
}
