using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    /// <summary>
    /// Base projectile. It moves in a straight line at speed pixels per second and grows in from
    /// scale 0 to maxScale. Once disabled, it shrinks and fades until inactive.
    /// </summary>
    class Bullet
    {

        // Every bullet is initialized with a player as the creator

        protected Player player;
        protected GraphicsDevice graphicsDevice;
        protected Texture2D sprite;
        protected Texture2D glowSprite;
        protected Vector2 position;
        protected Vector2 prevPosition;
        //If this were 0.0x, they would use that exact movement vector in updates.
        protected Vector2 direction;
        protected Animation animation;

        /// <summary>
        /// Play window size, used for culling. The width and height fields below hold the sprite or
        /// animation frame size instead.
        /// </summary>
        protected int _width;
        protected int _height;
        //This ought to be redundent
        protected int width;
        protected int height;
        protected Vector2 playWindowOrigin;

        //All DPI related variables.
        protected float resScale;
        protected float maxScale;
        protected float scale; // 1.0f means 50 pixel sized texture
        protected float opacity;
        protected float speed;
        protected float radianHeading;
        protected float rotationDegrees;
        protected float rotationRadians;

        protected bool isActive;

        //Bullet graphics
        protected float bulletRadFacing;

        //Stores bullet post death variables.
        //If a bullet is set to IsDisabled (which usually happens the first instant it hits an enemy),
        //Then the bullet plays one last frame as it expands and fades out.
        protected bool isDisabled;
        public bool IsDisabled
        {
            get { return isDisabled; }
            set { isDisabled = value; }
            
        }

        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }


        public Vector2 Position
        {
            get { return position; }
        }
        //Origin is at the space where the bullet is actually located. Saves external calculations.
        protected Vector2 Origin
        {
            // Integer division, so odd sizes round down: a 51-pixel-wide sprite gives 25.
            get { return new Vector2(sprite.Width / 2, sprite.Height / 2); }
        }
        protected Vector2 glowOrigin
        {
            get { return new Vector2(glowSprite.Width / 2, glowSprite.Height / 2); }
        }
        public virtual bool IsActive
        {
            get { return isActive; }
        }

        // Constructor, just has default values. 
        public Bullet(Player newPlayer, Vector2 newPosition, Vector2 newDirection, float newSpeed, float newScale, float newOpacity, Texture2D newSprite,
            Animation newAnimation, GraphicsDevice newGraphicsDevice)
        {
            // Read once here, so bullets already in flight keep the ratio from when they were
            // created.
            resScale = Resolution.GetResolutionRatio();
            
            player = newPlayer;
            sprite = newSprite;
            position = newPosition;

            //Compensate for moving through time rather than distance
            speed = newSpeed;

            //Will be constant for all bullets.
            maxScale = resScale;

            opacity = newOpacity;
            graphicsDevice = newGraphicsDevice;
            animation = newAnimation;

            playWindowOrigin = Resolution.PlayWindowOrigin;
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;
            

            isDisabled = false;
            // Starts at scale 0 so the bullet visibly grows in from the gun.
            scale = 0.0f;
            isActive = true;

            //This makes it so each bullet doesn't have to be given a width and height, if it has a sprite.
            if (sprite != null)
            {
                width = sprite.Width;
                height = sprite.Height;

            }
            // Runs after the sprite check, so an animation's frame size wins when both are given.
            if (animation != null)
            {
                width = animation.FrameWidth;
                height = animation.FrameHeight;
            }
            direction = newDirection;
            // Atan2(-x, y) undoes the factory's (-sin h, cos h) direction and gives back h, with 0
            // meaning straight down.
            radianHeading = (float)Math.Atan2(-direction.X, direction.Y);
        }
        public virtual float Radius
        {
            // A quarter of the sprite width, scaled: 50 px at resScale 1 and scale 1 gives 12.5.
            // This reads sprite even for animated bullets, so sprite must not be null.
            get { return (sprite.Width * resScale / 4) * scale; }
        }
        /// <summary>
        /// Targeted update; the base class ignores it.
        /// </summary>
        public virtual void Update(GameTime gameTime, Vector2 newTarget)
        {
            
        }
        //Update bullets. This contains all logic for how bullets update their position.
        public virtual void Update(GameTime gameTime)
        {
            //LT compensates for time rather than distance.
            position += direction * speed * gameTime.ElapsedGameTime.Milliseconds / 1000;

            //Temporary Scale Add
            if (!isDisabled && scale < maxScale)
            {
                // Grows 30 per second, clamped. At resScale 1, reaching full size takes about 33
                // ms, or two frames at 60 fps.
                scale += 30.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;

                if(scale > maxScale)
                {
                    scale = maxScale;
                }
            }
            
            //If disabled, initiate its dissappearance.
            if (isDisabled)
            {
                //Temporary Scale Subtraction
                scale -= 4.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;
                // From scale 1 this reaches 0 in 250 ms. Animation opacity falls at half that
                // rate, so whichever reaches 0 first ends the bullet.
                opacity -= 4.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;

                if (animation != null)
                {
                    animation.Opacity -= 2.0f * gameTime.ElapsedGameTime.Milliseconds / 1000;

                    //Probably Redundant
                    if (animation.Opacity <= 0.0f)
                    {
                        isActive = false;
                    }

                }

                //If scale < 0        
                if (scale <= 0.0f)
                {
                    isActive = false;
                }
            }
            
            if (animation != null)
            {
                animation.Update(gameTime, position, radianHeading);
            }
            

            // Culled once it is more than a quarter of the play window past an edge, measured from
            // 0. A 480-wide window keeps X between -120 and 600.
            if (position.X > _width * 1.25 || position.X < 0.0 + _width * (-0.25) ||
                position.Y > _height * 1.25 || position.Y < 0.0 + _height * (-0.25))
            {

                isActive = false;

            }
            // Kept for subclasses that derive facing from displacement.
            prevPosition = position;

        }
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            //if bullet has animation, call bulletAnimation.Draw()
            if (animation != null)
            {
                animation.Draw(spriteBatch);
            }

            //else, draw the bullet sprite normally
            else
            {
                // A centre origin puts the sprite's middle on position, so rotation spins it in
                // place.
                spriteBatch.Draw(sprite, position, null, Color.White * opacity, radianHeading,
                    Origin, scale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
