/*
 * Shows a paged credits screen over a slowly rotating background with flickering candle
 * animations, and can start looping music. The constructor loads the assets and builds the pages.
 * Update advances a 1-based page counter on confirm, back or tap input. Past the final page it
 * stops the music and replaces itself with the main menu. Draw renders the page selected by that
 * counter, centered horizontally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class CreditsState : GameState
    {

        Texture2D backgroundSprite;
        Vector2 backgroundOrigin, backgroundPosition;
        float backgroundScale, backgroundRadians, backgroundOpacity;

        List<string> texts;
        Vector2[] textPositions;
        Vector2 textPosition;

        List<Animation> flickers;
        Texture2D candleFlameSheet;

        /// <summary>
        /// 1-based index of the page on screen. Draw reads texts[textStage - 1], so the value must
        /// stay between 1 and texts.Count.
        /// </summary>
        int textStage;

        Song song;
        SoundEffectInstance soundEffectInstance;

        public CreditsState(Game1 game1)
            : base(game1)
        {
            backgroundSprite = contentManager.Load<Texture2D>("Planets/catacomb2");
            // Center of the play window, truncated to whole pixels. With the origin at the
            // sprite's center, the background rotates around the middle of the screen.
            backgroundPosition = new Vector2((int)(_width * 0.5), (int)(_height * 0.5));
            backgroundOrigin = new Vector2(backgroundSprite.Width / 2f, backgroundSprite.Height * 0.5f);
            backgroundScale = 2f * resScale;
            backgroundOpacity = 1;
            backgroundRadians = 0;
            texts = new List<string>
            {
                "Thank you for playing!\n\n\n\n\nGame by Jordan Vale\n\nMusic by Lee Marsh\naka Night Owl",
                "Special thanks to\n\nChris Dale\nRobin Holt\nLee Marsh\nCasey Moor",
                "and my Kickstarter Backers:\n\n\nN. Abbot, E. Barlow\n\nT. Birch, K. Bowen\n\nE. Carter, L. Crane\n\nE. Cross, E. Dawes\n\nM. Drake, S. Ellis\n\nA. Finch, K. Fox\n\nstarquill, pebblet\n\nR. Gale, J. Grant\n\nT. Marsh, M. Hale\n\nI. Vale, J. Irwin" + 
                "\n\nM. Jensen, A. Keane\n\nD. Dale, A. Dale",
                "A. Lane, J. Lowe\n\nS. Mason, W. Nash\n\nRusty, T. North\n\nC. Oakes, R. Page\n\nB. Price, D. Quinn\n\nM. Reed, R. Holt\n\nG. Ward, A. Ward" +
                "\n\nK. Shaw, A. Stone\n\nQuillon, J. Tate\n\nC. Underwood, J. Webb\n\n\n         <3 <3 <3     "
            };
            // Top-center anchor for every page. Draw sets the text origin to half the measured
            // width, so lines are centered on x and start a quarter of the way down.
            textPosition = new Vector2(_width * 0.5f, _height * 0.25f);
            textStage = 1;

            candleFlameSheet = contentManager.Load<Texture2D>("Planets/candleFlickerSheet");
            flickers = new List<Animation>();
            // The loop body runs three times and adds three animations each pass. That makes nine
            // animations, three at each of the three candle positions near the lower left.
            for(int i = 0; i < 3; i++)
            {
                flickers.Add(new Animation(new Vector2(_width * 0.09f,
                    _height * 0.75f), candleFlameSheet, Color.White, new Vector2(4, 1), 150,
                 new Vector2(2 * resScale, 2 * resScale), 0, 0.8f, true, "bottom middle"));
                flickers.Add(new Animation(new Vector2(_width * 0.15f,
                    _height * 0.737f), candleFlameSheet, Color.White, new Vector2(4, 1), 150,
                 new Vector2(2 * resScale, 2 * resScale), 0, 0.8f, true, "bottom middle"));
                flickers.Add(new Animation(new Vector2(_width * 0.2f,
                    _height * 0.755f), candleFlameSheet, Color.White, new Vector2(4, 1), 150,
                 new Vector2(2 * resScale, 2 * resScale), 0, 0.8f, true, "bottom middle"));
            }


            
            song = contentManager.Load<Song>("Songs/10.NightBalm");
            // Music starts only when the setting read through ScriptParser is "on". The same check
            // sets VolumeControl.SoundOn to true or false.
            if(ScriptParser.RetrieveLine(6) == "on")
            {
                VolumeControl.SoundOn = true;
                // GameHasControl is false while the user's own music is playing on the device. In
                // that case the song is not started.
                if (MediaPlayer.GameHasControl)
                {
                    MediaPlayer.Volume = VolumeControl.MusicVolume;
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(song);
                }
            }
            else
            {
                VolumeControl.SoundOn = false;
            }
            
        }

        public override void Update(GameTime gameTime)
        {
            inputTranslator.Update(gameTime);
            // Rotates the background 3 degrees per second of elapsed time; for example, a 16 ms
            // frame adds about 0.05 degrees.
            backgroundRadians += MyMathHelper.DegreesToRadians(3) * gameTime.ElapsedGameTime.Milliseconds / 1000f;

            foreach(Animation animation in flickers)
            {
                animation.Update(gameTime);
            }

            // Any one of the three inputs moves one page forward. A frame that carries several of
            // them still advances only one step.
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.EnterReleased, inputTranslator.InputSnapshots) ||
                InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) ||
                InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots)) 
            {
                // On the last page the same input leaves the credits. Music is stopped only if it
                // is playing, then this state is popped and a main menu state is pushed.
                if(textStage == texts.Count)
                {
                    if(MediaPlayer.State == MediaState.Playing)
                    {
                        MediaPlayer.Stop();
                    }
                    stateManager.PopGameState();
                    stateManager.PushGameState(new MainMenuState(game));
                }
                else
                {
                    textStage++;
                }
                
                
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(backgroundSprite, backgroundPosition, null, Color.White * backgroundOpacity, backgroundRadians,
                         backgroundOrigin, backgroundScale, SpriteEffects.None, 0);

            foreach(Animation flicker in flickers)
            {
                flicker.Draw(spriteBatch);
            }
            spriteBatch.DrawString(testFont, texts[textStage - 1], textPosition,
                        Color.SandyBrown, 0, new Vector2(testFont.MeasureString(texts[textStage - 1]).X * 0.5f, 0),
                        1f * resScale, SpriteEffects.None, 0);
        }
    }
}
