using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

//Recall here that we believe "left" to refer to the screenright by default, and "right" to refer to the screen left.
//So the reasoning here is that the character would be STANDING ON THE RIGHT SIDE OF THE SCREEN, thus elements would change left correspondingly.
namespace DarkStarsAnd
{
    /// <summary>
    /// One dialogue box. Its wrapped text is typed one character per Update until it is complete or
    /// tapped.
    /// </summary>
    class TextBox
    {

        //Core coordinate and dimension variables.
        bool isActive;
        Texture2D boxSprite; //box covering the entire screen, with thin white outline.
        Texture2D charSprite; //character sprite. Bool left controls whether to flip it or not. 
        bool left;

        Vector2 boxPos;
        Vector2 charPos; 
        Vector2 boxOrigin;
        Vector2 charOrigin;
        Vector2 textPos;
        Vector2 textOrigin;

        Vector2 textOffset;

        //Walkaround for DPI dependence :)
        float textScale;     
        float scale;
        float resScale;
        float boxOpacity;

        float msSinceSkipBlink;
        float msSkipThresh;
        bool skipBlink;
        string dialogueText;

        SpriteFont font;

        //LIsts indexing for the string construction, parsing stuff. 
        List<string> lines;
        float typeOffset;
        float typedTextLenght;
        string parsedText;
        string typedText;


        //A bool to define here if the TextBox has advanced its dialogue.
        bool isDoneTyping;
        //A bool define if a string has been tapped or not. 
        bool tapped;
        public bool IsActive
        {
            get { return isActive; }
        }
        public bool Left
        {
            get { return left; }

        }
        //This is defined by the typedText. Its How we keep track if we're done typing for this box.
        public bool IsDoneTyping
        {
            get { return isDoneTyping; }
        }

        public bool Tapped
        {
            get { return tapped; }
            set { tapped = value; }
        }

        int charsInString;
        int charIndex;

        int countdownLimit;
        int msCountedDown;

        //Constructor takes in the six elements that comprise a dialogue box.
        public TextBox(Texture2D newBoxSprite, Texture2D newCharSprite, Vector2 newBoxPos, SpriteFont newFont, string newString, string leftRight)
        {
            isActive = true;
            boxSprite = newBoxSprite;
            charSprite = newCharSprite;
            boxPos = newBoxPos;
            dialogueText = newString;
            font = newFont;
            boxOpacity = 1.0f;
            

            // Only the exact string "left" gives true. Anything else, including null, draws the
            // character flipped.
            left = (leftRight == "left") ? true : false;

            skipBlink = false;
            msSinceSkipBlink = 0.0f;
            msSkipThresh = 500.0f;

            resScale = Resolution.GetResolutionRatio();
            // The character stands on the box: its bottom edge is at the box's top, and its left
            // edge is at x 0. For example, box Y 302 with a 200-pixel sprite at scale 1 gives Y
            // 102.
            charPos = new Vector2(0, boxPos.Y - (charSprite.Height) * resScale);
            charOrigin = new Vector2(0, 0);
            textOffset = new Vector2(10 * resScale , 10 * resScale);
            textScale = 0.9f * resScale;
            boxOrigin = new Vector2(0, 0);

            textPos = boxPos + textOffset;

            // Wraps to the box sprite's unscaled width. See the note in ParseText.
            parsedText = ParseText(dialogueText, boxSprite.Width);
            typedText = string.Empty;
            isDoneTyping = false;
            //A separate parsedText is necessary to count the number of charactesr without the spaces, or it will not update.
            charsInString = parsedText.ToCharArray().Count();

            
        }

        //This function parses lines by using a simple bool to determine if a word has been exhausted
        //When it is, it creates a new line, and starts a new one inbetween every word.
        string ParseText(string newString, float newWidth)
        {
            string returnStr = string.Empty;
            String wipStr = string.Empty;

            // Each word gets a trailing space, so the result is never empty. Even an empty input
            // becomes " ".
            string[] words = newString.Split(' ');

            foreach (string word in words)
            {
                // textScale is 0.9 * resScale, so the limit reduces to newWidth in unscaled font
                // units. Drawn text then fills at most 90% of the drawn box width.
                if (font.MeasureString(wipStr + word).Length() > newWidth * 0.9f *resScale/textScale)
                {
                    returnStr += wipStr + "\n";
                    wipStr = string.Empty;
                }
                wipStr += word + " ";
            }
            returnStr += wipStr;
            return returnStr;
        }
        

        //This tripartite if statement controls the typing of one character at a time.
        //(while it isnt tapped). If it is tapped, then the sring has been tapped, and it skips straight to the end of the string instead.
        //Otherwise, it adds a character, and generally increments along.
        public void Update(GameTime gameTime)
        {
            // The "tap to skip" hint toggles every 500 ms.
            msSinceSkipBlink += gameTime.ElapsedGameTime.Milliseconds;

            if (msSinceSkipBlink >= msSkipThresh)
            {
                //Toggles the boolean.
                skipBlink = skipBlink ? false : true;

                msSinceSkipBlink = 0.0f;
            }
            
            if (!isDoneTyping)
            {
                char[] chars = parsedText.ToCharArray();

                // A tap copies the whole text in a single Update.
                if (tapped)
                {
                    typedText = "";
                    for (int i = 0; i < chars.Count(); i++)
                    {
                        typedText += chars[i].ToString();
                    }
                    isDoneTyping = true;
                }
                else
                {
                    // Adds one character per Update regardless of elapsed time, so typing speed
                    // follows the frame rate. Index 0 always exists because parsedText is never
                    // empty.
                    typedText += chars[charIndex].ToString();
                    charIndex++;
                }
                
                // Once the lengths match, typing stops and charIndex is no longer read.
                if (typedText.ToCharArray().Count() == chars.Count())
                {
                    isDoneTyping = true;
                }

            }
        }


        //If left is true, the picture should be unflipped (orientation set to none).
        //If left is false, the picture should be rotated along the y axis, to appear on the right.
        //Also draws the main pic, and the two strings.
        public void Draw(SpriteBatch spriteBatch)
        {
            if (left)
            {
                spriteBatch.Draw(charSprite, charPos, null, Color.AliceBlue, 0.0f, charOrigin, resScale, SpriteEffects.None, 0.0f);
            }
            else
            {
                // Flipping mirrors the sprite within the same rectangle, so it still starts at x
                // 0.
                spriteBatch.Draw(charSprite, charPos, null, Color.AliceBlue, 0.0f, charOrigin, resScale, SpriteEffects.FlipHorizontally, 0.0f);
            }

            spriteBatch.Draw(boxSprite, boxPos, null, Color.White * boxOpacity, 0.0f, boxOrigin, resScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(font, typedText, textPos, Color.Beige, 0.0f, new Vector2(0,0), textScale, SpriteEffects.None, 0.0f);
            //arguably clearer to get this out of a function, but who cares.
            if (skipBlink == true)
            {
                // The hint sits 10 scaled pixels in from the box's left edge and 80% of the box's
                // drawn height down.
                spriteBatch.DrawString(font, "tap to skip", new Vector2(boxPos.X + 10 * resScale, boxPos.Y + (boxSprite.Height * 0.8f * resScale)), Color.SandyBrown, 0.0f,  new Vector2(0, 0), textScale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
