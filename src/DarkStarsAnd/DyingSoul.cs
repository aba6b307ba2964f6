/*
 * Moves its position each Update by direction times speed per second. It also spins the animation
 * by radians per second on top of the animation's current heading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // An animation carried away from a position (lost souls, embers, sparks); done when the animation ends.
    class DyingSoul
    {
        private Animation animation;
        private Vector2 position;
        private Vector2 direction;
        private float speed;
        private float radians;

        public bool IsActive
        {
            // A looping animation never finishes, so a soul built on one stays active.
            get { return !animation.Finished; }
        }

        public DyingSoul(Animation newAnimation, Vector2 newPosition, float newSpeed, float newRadians, Vector2 newDirection)
        {
            animation = newAnimation;
            position = newPosition;
            speed = newSpeed;
            radians = newRadians;
            direction = newDirection;
        }

        public void Update(GameTime gameTime)
        {
            // direction is not normalised here, so its length scales the speed.
            position += direction * speed * gameTime.ElapsedGameTime.Milliseconds / 1000f;
            animation.Update(gameTime, position, animation.RadianDirection + radians * gameTime.ElapsedGameTime.Milliseconds / 1000f);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch);
        }
    }
}
