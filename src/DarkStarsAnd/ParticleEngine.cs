/*
 * Scatters a ship's flash particles around its gun, then pulls them back in as the shot nears.
 * GenerateMuzzleFlash adds count particles, each with a random offset. UpdateVacuum ages them,
 * sets each one's position to the gun plus its offset scaled by the time left, and drops those
 * past their lifespan. Draw puts a centred sprite at every remaining position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // A ship's muzzle flash: particles scattered around the gun that are drawn into it as the shot nears.
    class ParticleEngine
    {
        private Texture2D sprite;
        private Color color;
        private int count;
        private float msLifespan;
        private float resScale;
        /// <summary>
        /// Three parallel lists, one entry per particle at the same index; every add and every
        /// removal touches all three.
        /// </summary>
        private List<Vector2> offsets;
        private List<Vector2> positions;
        private List<float> ages;

        public ParticleEngine(Texture2D newSprite, Color newColor, int newCount, float newMsLifespan)
        {
            sprite = newSprite;
            color = newColor;
            count = newCount;
            msLifespan = newMsLifespan;
            resScale = Resolution.GetResolutionRatio();
            offsets = new List<Vector2>();
            positions = new List<Vector2>();
            ages = new List<float>();
        }

        public void GenerateMuzzleFlash(Vector2 gun)
        {
            for (int i = 0; i < count; i++)
            {
                // A unit vector at a random heading, times 10 to 30 pixels, scaled with the art.
                Vector2 offset = MyMathHelper.RadiansToVector2(MyMathHelper.RandomFloat(0, MathHelper.TwoPi)) * MyMathHelper.RandomFloat(10, 30) * resScale;
                offsets.Add(offset);
                positions.Add(gun + offset);
                ages.Add(0);
            }
        }

        // secondsLeft: the time to the shot, from 1 down to 0
        public void UpdateVacuum(GameTime gameTime, Vector2 gun, float secondsLeft)
        {
            float pull = MathHelper.Clamp(secondsLeft, 0, 1);
            // Walks backwards so that RemoveAt does not skip the particle that slides into the
            // freed index.
            for (int i = ages.Count - 1; i >= 0; i--)
            {
                ages[i] += gameTime.ElapsedGameTime.Milliseconds;
                // Example: an offset of (0, 20) with 0.5 s left puts the particle at gun + (0,
                // 10); at 0 s it sits on the gun.
                positions[i] = gun + offsets[i] * pull;
                if (ages[i] > msLifespan)
                {
                    offsets.RemoveAt(i);
                    positions.RemoveAt(i);
                    ages.RemoveAt(i);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(sprite.Width / 2f, sprite.Height / 2f);
            foreach (Vector2 position in positions)
            {
                spriteBatch.Draw(sprite, position, null, color, 0, origin, 3 * resScale, SpriteEffects.None, 0);
            }
        }
    }
}
