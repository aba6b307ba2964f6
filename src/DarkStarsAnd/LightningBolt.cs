/*
 * Builds a nine-point zigzag once, then fades it by a fixed step per Update and draws it with the
 * caller's segment and cap textures.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // A jagged bolt between two points that fades out; drawn with a segment sprite and end caps.
    class LightningBolt : ILightning
    {
        private List<Vector2> points;
        private float opacity;

        public bool IsComplete
        {
            get { return opacity <= 0; }
        }

        public LightningBolt(Vector2 source, Vector2 destination)
        {
            points = new List<Vector2>() { source };
            Vector2 normal = Vector2.Normalize(new Vector2(destination.Y - source.Y, source.X - destination.X));
            // Inner points move sideways along the unit perpendicular by up to a tenth of the
            // bolt's length: a 200-pixel bolt bends by at most 20 pixels at each of its 7 inner
            // points.
            float jitter = Vector2.Distance(source, destination) / 10f;
            for (int i = 1; i < 8; i++)
            {
                points.Add(Vector2.Lerp(source, destination, i / 8f) + normal * MyMathHelper.RandomFloat(-jitter, jitter));
            }
            points.Add(destination);
            opacity = 1f;
        }

        public void Update()
        {
            // The fade is a step per call rather than per ms, so a bolt fades over about 20
            // Updates whatever the frame rate.
            opacity -= 0.05f;
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D endSprite, Texture2D segSprite)
        {
            for (int i = 1; i < points.Count; i++)
            {
                Vector2 segment = points[i] - points[i - 1];
                float radians = (float)System.Math.Atan2(segment.Y, segment.X);
                // An origin at the sprite's left middle and an x scale of length over width
                // stretch one sprite from the previous point to the next.
                spriteBatch.Draw(segSprite, points[i - 1], null, Color.White * opacity, radians, new Vector2(0, segSprite.Height / 2f),
                    new Vector2(segment.Length() / segSprite.Width, 1), SpriteEffects.None, 0);
            }
            Vector2 capOrigin = new Vector2(endSprite.Width / 2f, endSprite.Height / 2f);
            spriteBatch.Draw(endSprite, points[0], null, Color.White * opacity, 0, capOrigin, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(endSprite, points[points.Count - 1], null, Color.White * opacity, 0, capOrigin, 1, SpriteEffects.None, 0);
        }
    }
}
