/*
 * Draws a texture button centred on its position at 1.5 times the resolution ratio, shrinking it
 * to 0.4 of that size while pressed, and hit-tests the cursor against the sprite's current scaled
 * bounds. The base image constructor fetches resScale and the content manager before this
 * constructor sets the sprite, position and scales.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace DarkStarsAnd
{
    class ArrowButton : Button
    {
        private float origScale;

        private Vector2 spriteOrigin;

        public ArrowButton(Vector2 newPosition, Texture2D newTexture) : base(newPosition, newTexture)
        {
            buttonSprite = newTexture;
            position = newPosition;
            buttonScale = 1.5f * resScale;
            origScale = 1.5f * resScale;
            // Centre origin, so position is the middle of the drawn sprite and the hit box below
            // is symmetric around it.
            spriteOrigin = new Vector2(buttonSprite.Width * .5f, buttonSprite.Height * .5f);

        }

        //Determines whether or not the cursor is hovering over the button
        public override bool CheckMouseOver(Vector2 coordinates)
        {
            // The half-extents use buttonScale, which Draw lowers while pressed, so the clickable
            // area shrinks with the sprite: at resScale 1 a 40-pixel-wide sprite is hit within ±30
            // normally and within ±12 after a pressed Draw.
            if (coordinates.X > position.X - (buttonSprite.Width * .5f) * buttonScale && coordinates.Y > position.Y - (buttonSprite.Height * .5f) * buttonScale &&
                coordinates.X < position.X + (buttonSprite.Width * .5f) * buttonScale && coordinates.Y < position.Y + (buttonSprite.Height * .5f) * buttonScale)
            {
                highlighted = true;
                return true;
            }
            // A miss returns false and leaves highlighted as it was; only a hit changes it.
            return false;
        }

        //Draw the button using the sprite batch passed in
        public override void Draw(SpriteBatch spriteBatch)
        {
            origScale = 1.5f * resScale;
            buttonScale = origScale;
            if (pressed)
            {
                buttonScale = (.4f * origScale);
            }
            spriteBatch.Draw(buttonSprite, position, null, Color.White, 0, spriteOrigin, buttonScale, SpriteEffects.None, 0f);

        }
    }
}
