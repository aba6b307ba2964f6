/*
 * Moves a skull in a straight line toward a random point of the play window while it spins. Update
 * advances the position and the angle from the frame's elapsed milliseconds, and Draw turns the
 * sprite about its centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // A skull launched from a point off the screen across it, spinning.
    class Skull
    {
        private Texture2D sprite;
        private Vector2 position;
        private Vector2 velocity;
        private float radians;
        private float spin;
        private float scale;

        public Skull(Texture2D newSprite, Vector2 newPosition)
        {
            sprite = newSprite;
            position = newPosition;
            float resScale = Resolution.GetResolutionRatio();
            Vector2 target = new Vector2(MyMathHelper.RandomFloat(0, Resolution.PlayWindowWidth), MyMathHelper.RandomFloat(0, Resolution.PlayWindowHeight));
            // The speed is 0.3 to 0.8 play-window widths per second, which is 144 to 384 pixels
            // with the 480-wide window.
            velocity = Vector2.Normalize(target - position) * MyMathHelper.RandomFloat(0.3f, 0.8f) * Resolution.PlayWindowWidth;
            spin = MyMathHelper.RandomFloat(-6, 6);
            scale = MyMathHelper.RandomFloat(1, 2) * resScale;
        }

        public void Update(GameTime gameTime)
        {
            // Example: a 16 ms frame at 300 px/s moves the skull 4.8 pixels and turns it by up to
            // 0.096 radians.
            float seconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;
            position += velocity * seconds;
            radians += spin * seconds;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(sprite, position, null, Color.White, radians, new Vector2(sprite.Width / 2f, sprite.Height / 2f), scale, SpriteEffects.None, 0);
        }
    }
}
