using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class PostGameState : GameState
    {

        private Texture2D faceSprite;
        private Vector2 faceScale;
        private Vector2 facePosition;

        private Texture2D background0Sprite;

        private Texture2D backgroundSprite;
        private Texture2D background2Sprite;

        private Vector2 backgroundPosition;
        private Vector2 backgroundOrigin;
        private Vector2 background2Origin;

        private float backgroundScale;
        private float backgroundRadians;

        /// <summary>
        /// Multiplies the starfield's tint in Draw; it is set to 1 and never changed here, so the
        /// starfield draws fully opaque.
        /// </summary>
        private float backgroundOpacity;

        private Texture2D candleFlameSheet;

        private Animation candle1Flicker;
        private Animation candle2Flicker;
        /// <summary>
        /// Candle flames drawn only together with the front catacomb layer, during the first six
        /// lines.
        /// </summary>
        private List<Animation> flickers;

        private List<string> texts;
        private Vector2[] textPositions;

        private Vector2 textPosition;
        /// <summary>
        /// One-based index of the line on screen: 1 shows texts[0], and it runs up to texts.Count.
        /// </summary>
        private int textStage;

        private Song song;

        private float blackOpacity;
        private bool isFading;
        private Texture2D blackScreen;
        /// <summary>
        /// Opacity the black overlay gains per elapsed millisecond during the fade.
        /// </summary>
        private float fadeSpeed;

        public PostGameState(Game1 game1) : base (game1)
        {
            this.background2Sprite = contentManager.Load<Texture2D>("Stars/newGiantStarfield");
            this.backgroundSprite = contentManager.Load<Texture2D>("Planets/catacomb3");
            this.background0Sprite = contentManager.Load<Texture2D>("Planets/catacomb2");

            this.backgroundPosition = new Vector2(_width * 0.5f, _height * 0.5f);
            // Origins at the texture centres let the layers be placed at, and the starfield
            // rotated around, the screen centre.
            this.backgroundOrigin = new Vector2(this.backgroundSprite.Width / 2f, this.backgroundSprite.Height * 0.5f);
            this.background2Origin = new Vector2(this.background2Sprite.Width / 2f, this.background2Sprite.Height * 0.5f);

            // The starfield and both catacomb layers share this scale, twice the resolution scale.
            this.backgroundScale = 2f*resScale;
            this.backgroundRadians = 0f;

            this.candleFlameSheet = contentManager.Load<Texture2D>("Planets/candleFlickerSheet");

            this.candle1Flicker = new Animation(new Vector2(_width * 0.14f, _height * 0.5f),
                this.candleFlameSheet,
                Color.White,
                new Vector2(4f, 1f),
                150, //ms between frames
                new Vector2(2f * resScale, 2f * resScale),
                0f,
                0.8f,
                true,
                "bottom middle");

            this.candle2Flicker = new Animation(new Vector2(_width * 0.84f, _height * 0.5f),
                this.candleFlameSheet,
                Color.White,
                new Vector2(4f, 1f),
                150, //ms between frames
                new Vector2(2f * resScale, 2f * resScale),
                0f,
                0.8f,
                true,
                "bottom middle");

            flickers = new List<Animation>();
            // Each pass adds the same three positions, so the list ends with nine animations,
            // three stacked on each spot.
            for (int i = 0; i < 3; i++)
            {
                flickers.Add(new Animation(
                            new Vector2(_width * (0.09f), _height * 0.75f),
                            this.candleFlameSheet,
                            Color.White,
                            new Vector2(4f, 1f),
                            150, //ms between frames
                            new Vector2(2f * resScale, 2f * resScale),
                            0f,
                            0.8f,
                            true,
                            "bottom middle"));

                flickers.Add(new Animation(
                            new Vector2(_width * (0.15f), _height * 0.737f),
                            this.candleFlameSheet,
                            Color.White,
                            new Vector2(4f, 1f),
                            150, //ms between frames
                            new Vector2(2f * resScale, 2f * resScale),
                            0f,
                            0.8f,
                            true,
                            "bottom middle"));

                flickers.Add(new Animation(
                            new Vector2(_width * (0.2f), _height * 0.755f),
                            this.candleFlameSheet,
                            Color.White,
                            new Vector2(4f, 1f),
                            150, //ms between frames
                            new Vector2(2f * resScale, 2f * resScale),
                            0f,
                            0.8f,
                            true,
                            "bottom middle"));
            }

            this.backgroundOpacity = 1f;

            this.faceSprite = contentManager.Load<Texture2D>("Characters/presence2_sprite");
            this.facePosition = new Vector2( _width * 0.4f, _height * 0.5f);
            this.faceScale = new Vector2(1.5f * resScale, 1.5f*resScale);

            // Draw also keys the backdrop and the face on an entry's 1-based number, so inserting
            // or removing a line shifts which lines hide the face and which show the front layer.
            this.texts = new List<string>()
            {
                ". . ." ,
                "It's not so lonely" ,
                "with all these souls around." ,
                "Thanks for that." ,
                "There's something\nI'd like to show you.",
                "This way, if you would.",
                ". . .",
                "Have you dreamed this man?",
                "He dreamed you.",
                "With him out of our way",
                "we can continue the\ngood work in peace",
                "until the end of days",
                "which I'm sure is",
                "just around the corner.",
                ". . ."
            };

            this.textPosition = new Vector2(_width * 0.5f, _height * .66f);
            // Starting at 1 makes the first line visible on entry.
            this.textStage = 1;

            this.song = contentManager.Load<Song>("Songs/10.NightBalm");

            // The flag set here is read again in Update to decide whether to lower and stop the
            // music during the fade.
            if (ScriptParser.RetrieveLine(6) == "on")   //turn sound on
            {
                VolumeControl.SoundOn = true;

                // Music starts only when the game has control of the media player, so the sound
                // flag can be on with nothing playing.
                if (MediaPlayer.GameHasControl)
                {
                    MediaPlayer.Volume = VolumeControl.MusicVolume;
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(this.song);
                }

            }
            else //turn sound off
            {
                VolumeControl.SoundOn = false;
            }

            this.blackOpacity = 0f;
            this.isFading = false;
            // At 0.00045 per millisecond the overlay goes from 0 to 1 in about 2222 ms, a little
            // over two seconds.
            this.fadeSpeed = 0.00045f;
            this.blackScreen = contentManager.Load<Texture2D>("Menus/black box");
        }

        public override void Update(GameTime gameTime)
        {
            this.candle1Flicker.Update(gameTime);
            this.candle2Flicker.Update(gameTime);

            this.inputTranslator.Update(gameTime);

            foreach (Animation a in this.flickers)
                a.Update(gameTime);

            // Turns the starfield 3 degrees per second of game time; a 16 ms frame adds 3 × 16 /
            // 1000 = 0.048 degrees, converted to radians.
            this.backgroundRadians += MyMathHelper.DegreesToRadians(3f) * gameTime.ElapsedGameTime.Milliseconds / 1000f;

            // Confirm, back or tap moves to the next line; input is ignored once the fade starts,
            // so the counter cannot change during it.
            if ((!this.isFading && (InputTranslator.Contains(InputSnapshot.TranslatedInput.EnterReleased, inputTranslator.InputSnapshots) ||
                                   InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) ||
                                   InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))))
            {
                // On the last line the input starts the fade instead of incrementing, which keeps
                // textStage within 1..texts.Count and the Draw index valid.
                if (this.textStage == this.texts.Count)
                    this.isFading = true;
                else
                    this.textStage++;
            }

            if (this.isFading)
            {
                if (this.blackOpacity < 1f)
                {
                    // Opacity may pass 1 on the last step; the else branch then runs on the next
                    // frame.
                    this.blackOpacity += this.fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;

                    // Volume drops 2% per frame, so the music fade depends on frame count: after
                    // 100 frames it is about 0.98^100 ≈ 0.13 of its start.
                    if (VolumeControl.SoundOn)
                        MediaPlayer.Volume *= .98f;
                }
                else
                {
                    // Once fully black, music stops and this state is popped before the credits
                    // state is pushed, so the credits take its place.
                    if (VolumeControl.SoundOn && MediaPlayer.State == MediaState.Playing)
                        MediaPlayer.Stop();

                    this.stateManager.PopGameState();
                    this.stateManager.PushGameState(new CreditsState(this.game));
                }
            }
        }

		public override void Draw(SpriteBatch spriteBatch)
        {
            // The starfield rotates by backgroundRadians around its centre and is drawn first,
            // behind everything.
            spriteBatch.Draw(this.background2Sprite, this.backgroundPosition, null, Color.White * this.backgroundOpacity, this.backgroundRadians, this.background2Origin, this.backgroundScale, SpriteEffects.None, 0f);

            spriteBatch.Draw(this.backgroundSprite, this.backgroundPosition, null, Color.White, 0f, this.backgroundOrigin, this.backgroundScale, SpriteEffects.None, 0f);
            this.candle1Flicker.Draw(spriteBatch);
            this.candle2Flicker.Draw(spriteBatch);
            if(this.textStage < 7)
            {
                spriteBatch.Draw(this.background0Sprite, this.backgroundPosition, null, Color.White, 0f, this.backgroundOrigin, this.backgroundScale, SpriteEffects.None, 0f);
                foreach (Animation a in this.flickers) 
                    a.Draw(spriteBatch);
             }

            if (this.textStage != 9 && this.textStage != 8 && this.textStage != 7 && this.textStage != 1 && this.textStage != 2 && this.textStage != 3 && this.textStage != 15)
                spriteBatch.Draw(this.faceSprite, this.facePosition, null, Color.White, 0f, new Vector2(this.faceSprite.Width/2f, this.faceSprite.Height/2f), this.faceScale, SpriteEffects.None, 0f);

            // The origin is half the measured width, so each line is centred horizontally on
            // textPosition; a two-line entry is centred by its widest line.
            spriteBatch.DrawString(testFont, this.texts[this.textStage-1], this.textPosition, Color.FloralWhite, 0f, new Vector2(testFont.MeasureString(this.texts[this.textStage - 1]).X * 0.5f, 0f), 1f*resScale, SpriteEffects.None, 0f);

            // The overlay is drawn last so it darkens every other layer across the whole play
            // window.
            if (this.isFading)
                spriteBatch.Draw(this.blackScreen, new Rectangle(0, 0, Resolution.PlayWindowWidth, Resolution.PlayWindowHeight), Color.Black * this.blackOpacity);
        }
    }
}
