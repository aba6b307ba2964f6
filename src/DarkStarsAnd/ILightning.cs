/*
 * Contract for a lightning effect that advances each frame, draws with end and segment textures,
 * and reports when it is complete.
 */
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
  internal interface ILightning
  {
    bool IsComplete { get; }

    void Update();

    void Draw(SpriteBatch spriteBatch, Texture2D endSprite, Texture2D segSprite);
  }
}
