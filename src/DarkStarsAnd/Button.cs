/*
 * Provides the base menu button. The text constructor measures its string to centre it and to
 * place an arrow sprite to its left, hit-testing uses a box sized from the text, and Draw shows
 * the text red and enlarged while pressed. The image constructor only fetches the content manager
 * and resolution ratio, leaving sprite, position and scale to subclasses. pressed is a public flag
 * that each Update call clears, so Draw sees it only when it is set between Update and Draw.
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
    class Button
    {
        protected bool arrowOn;

        protected SpriteFont font;
        protected Texture2D buttonSprite;
        protected Texture2D arrowSprite;
        protected Texture2D backgroundSprite;
        protected Vector2 position;
        protected Vector2 arrowPosition;
        protected Vector2 textOrigin;
        protected Rectangle backgroundRect;
        protected SpriteBatch spriteBatch;
        protected ContentManager contentManager;

        protected float opacity;
        protected float buttonScale;
        protected float origButtonScale;
        protected float buttonMinScale;
        protected float buttonMaxScale;
        protected float arrowScale;
        protected float resScale;

        protected string text;

        public bool pressed;
        protected bool highlighted;

        #region Properties
        public bool Highlighted
        {
            get { return highlighted; }
            set { highlighted = value; }
        }
        #endregion

        /// <summary>
        /// Constructs a button using an image
        /// </summary>
        /// <param name="newPosition">Vector2 position of the button</param>
        /// <param name="newSprite">The image</param>
        public Button(Vector2 newPosition, Texture2D newTexture)
        {
            // Subclasses rely on contentManager and resScale being set here before their own
            // constructors load assets or compute scales.
            contentManager = GameServices.GetService<ContentManager>();
            resScale = Resolution.GetResolutionRatio();

        }

        /// <summary>
        /// Constructs a button with text
        /// </summary>
        /// <param name="newPosition">Vector2 position of the button</param>
        /// <param name="newText">The text to display</param>
        /// <param name="newArrowOn">Whether or not an arrow should be used</param>
        public Button(Vector2 newPosition, string newText, bool newArrowOn, SpriteFont newFont)
        {
            text = newText;
            position = newPosition;
            font = newFont;
            arrowOn = newArrowOn;
            resScale = Resolution.GetResolutionRatio();
            origButtonScale = buttonScale;
            buttonMinScale = .9f * buttonScale;
            buttonMaxScale = buttonScale;

            contentManager = GameServices.GetService<ContentManager>();
            spriteBatch = GameServices.GetService<SpriteBatch>();
            arrowSprite = contentManager.Load<Texture2D>("Buttons/button_arrow_sprite");
            // Half the measured text size, so DrawString centres the text on position.
            textOrigin = new Vector2(font.MeasureString(text).X * .5f, font.MeasureString(text).Y * .5f);
            // The arrow sits left of the text by half the text width, the arrow width and a
            // 5-pixel gap, all scaled: text 100 wide and an arrow 20 wide at resScale 1 put it 75
            // pixels left of position.
            arrowPosition = position - new Vector2(((font.MeasureString(text).X * .5f) + arrowSprite.Width + 5) * resScale, 0);
        }

        //Determines whether or not the cursor is hovering over the button
        public virtual bool CheckMouseOver(Vector2 coordinates)
        {
            // The hit box is 1.5 times the text width and 3 times its height, centred on position:
            // a 100×20 string at resScale 1 is hit for x within ±75 and y within ±30. A miss
            // leaves highlighted unchanged.
            if (coordinates.X > position.X - font.MeasureString(text).X * .75f * resScale && coordinates.Y > position.Y - font.MeasureString(text).Y * 1.5f * resScale &&
                coordinates.X < position.X + font.MeasureString(text).X * .75f * resScale && coordinates.Y < position.Y + font.MeasureString(text).Y * 1.5f * resScale)
            {
                highlighted = true;
                return true;
            }
            return false;
        }

        public virtual void Update(GameTime gameTime)
        {
            pressed = false;
        }

        //Draw the button using the sprite batch passed in
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (pressed)
            {
                // Pressed text is drawn red at 1.3 times the resolution scale; the spriteBatch
                // parameter, not the field, is the one drawn to.
                spriteBatch.DrawString(font, text, position, Color.Red, 0, textOrigin, 1.3f * resScale, SpriteEffects.None, 0f);
            }

            else
            {
                spriteBatch.DrawString(font, text, position, Color.FloralWhite, 0, textOrigin, 1 * resScale, SpriteEffects.None, 0f);
            }

        }
    }
}
