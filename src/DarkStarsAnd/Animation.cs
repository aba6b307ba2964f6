/*
 * Steps through a sprite sheet's frames by game time and draws the current frame as a cut-out of
 * the sheet. The constructor fixes the frame size and origin from the sheet and the frame counts.
 * Update moves the frame index on by whole switchFrame periods and carries the remainder, and Draw
 * maps that index to a source rectangle. Position and heading set through Update persist for later
 * Draw calls, while an opacity passed to a Draw overload applies to that call only. A finished
 * non-looping animation stops updating and draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // Plays a sprite sheet of (columns, rows) frames, left to right and top to bottom, a frame every
    // switchFrame ms. A non-looping animation is Finished once its last frame has been shown.
    class Animation
    {
        private Vector2 position;
        private Texture2D sheet;
        private Color color;
        private Vector2 amountOfFrames;
        private float switchFrame;
        private Vector2 scale;
        private float radianDirection;
        private float opacity;
        private bool looping;
        private Vector2 origin;
        private int frameWidth;
        private int frameHeight;
        private int currentFrame;
        private float msSinceSwitch;
        private bool finished;

        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        public bool Finished
        {
            get { return finished; }
        }

        public int FrameWidth
        {
            get { return frameWidth; }
        }

        public int FrameHeight
        {
            get { return frameHeight; }
        }

        public float SwitchFrame
        {
            get { return switchFrame; }
        }

        public Vector2 AmountOfFrames
        {
            get { return amountOfFrames; }
        }

        public float RadianDirection
        {
            get { return radianDirection; }
            set { radianDirection = value; }
        }

        public Animation(Vector2 newPosition, Texture2D newSheet, Color newColor, Vector2 newAmountOfFrames, float newSwitchFrame,
            Vector2 newScale, float newRadians, float newOpacity, bool newLooping, string newOrigin)
        {
            position = newPosition;
            sheet = newSheet;
            color = newColor;
            amountOfFrames = newAmountOfFrames;
            switchFrame = newSwitchFrame;
            scale = newScale;
            radianDirection = newRadians;
            opacity = newOpacity;
            looping = newLooping;
            // Integer division: a sheet 256 pixels wide with 4 columns gives 64-pixel frames, and
            // any leftover pixels at the right or bottom are never shown.
            frameWidth = sheet.Width / (int)amountOfFrames.X;
            frameHeight = sheet.Height / (int)amountOfFrames.Y;
            // Any string other than the two below, "middle" included, puts the origin at the
            // frame's centre. The origin is the point that lands on the drawn position and the
            // point that rotation turns about.
            switch (newOrigin)
            {
                case "bottom middle":
                    origin = new Vector2(frameWidth / 2f, frameHeight);
                    break;
                case "bottom left":
                    origin = new Vector2(0, frameHeight);
                    break;
                default: // "middle"
                    origin = new Vector2(frameWidth / 2f, frameHeight / 2f);
                    break;
            }
        }

        public void UpdateScale(Vector2 newScale)
        {
            scale = newScale;
        }

        public void Update(GameTime gameTime)
        {
            if (finished)
            {
                return;
            }
            msSinceSwitch += gameTime.ElapsedGameTime.Milliseconds;
            // A long frame can pass several switch periods: with switchFrame 50 and 120 ms built
            // up, two frames advance and 20 ms carry into the next Update.
            while (msSinceSwitch >= switchFrame && !finished)
            {
                msSinceSwitch -= switchFrame;
                currentFrame++;
                if (currentFrame >= (int)(amountOfFrames.X * amountOfFrames.Y))
                {
                    if (looping)
                    {
                        currentFrame = 0;
                    }
                    else
                    {
                        // Steps back to the last valid index, so the frame stays inside the sheet
                        // once finished.
                        currentFrame--;
                        finished = true;
                    }
                }
            }
        }

        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            position = newPosition;
            Update(gameTime);
        }

        public void Update(GameTime gameTime, Vector2 newPosition, float newRadians)
        {
            radianDirection = newRadians;
            Update(gameTime, newPosition);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Draw(spriteBatch, position, radianDirection, opacity);
        }

        public void Draw(SpriteBatch spriteBatch, float newOpacity)
        {
            Draw(spriteBatch, position, radianDirection, newOpacity);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 newPosition, float newRadians)
        {
            Draw(spriteBatch, newPosition, newRadians, opacity);
        }

        private void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float radians, float drawOpacity)
        {
            if (finished)
            {
                return;
            }
            int columns = (int)amountOfFrames.X;
            // Turns the index into a cell, reading rows left to right: with 4 columns, frame 5 is
            // column 1, row 1, so the cut starts at (frameWidth, frameHeight).
            Rectangle source = new Rectangle((currentFrame % columns) * frameWidth, (currentFrame / columns) * frameHeight, frameWidth, frameHeight);
            // Multiplying the colour by the opacity scales all four channels, alpha included, so 0
            // draws nothing and 1 draws the plain tint.
            spriteBatch.Draw(sheet, drawPosition, source, color * drawOpacity, radians, origin, scale, SpriteEffects.None, 0f);
        }
    }
}
