/*
 * Shows a confirmation over a grayscale copy of the previous screen, asking whether to erase all
 * saved progress. Update turns pointer, tap and key input into choices: No, Escape or Back pop
 * this state, while tapping Yes resets and recreates the save file, plays a choir sound and starts
 * a fade. During the fade, skulls spawn above the screen in timed bursts. Once the screen is black
 * the music stops, this state and the one beneath are popped, and the main menu is pushed. Draw
 * renders the captured screen through a grayscale pass, then the buttons, question, skulls and
 * black overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class ResetState : GameState
    {
        /// <summary>
        /// Captured image of the previous screen, passed in by the caller and drawn as the
        /// backdrop.
        /// </summary>
        private Texture2D prevStateScreen;
        /// <summary>
        /// Last pointer position in scaled coordinates; it is refreshed only on frames with input,
        /// so hover checks otherwise keep using the previous location.
        /// </summary>
        private Vector2 newCoords;

        private string questionText;
        private Vector2 questionPosition;
        private Vector2 questionOrigin;
        private float questionScale;

        private List<Button> buttons;
        /// <summary>
        /// Index into buttons: 0 is No and 1 is Yes, matching the list order.
        /// </summary>
        private int buttonsIndex;

        private Button yesButton;
        private Button noButton;
        private string yesText;
        private string noText;
        private Vector2 yesPosition;
        private Vector2 noPosition;

        private RenderTarget2D renderTarget;
        private RenderTarget2D renderTarget2;

        private Color[] sceneData;
        private Rectangle sceneSourceRect;

        private int blurWidth;
        private int blurHeight;
        private Effect mosaicEffect;
        private Effect grayscaleShader;

        private Texture2D skullSprite;

        private List<Skull> skulls;

        /// <summary>
        /// Milliseconds since the last burst of skulls; a burst fires once this reaches the 500 ms
        /// threshold.
        /// </summary>
        private float msSinceSkullsLaunched;
        private float msSkullsLaunchThreshold;

        private float blackOpacity;
        private bool isFading;
        private Texture2D blackScreen;
        private float fadeSpeed;

        private SoundEffect mawOpeningSound;
        private float blackScreenOpacity;

        public ResetState(Game1 newGame1, Texture2D newSnap)
            : base(newGame1)
        {

            this.prevStateScreen = newSnap;
            this.game = newGame1;

            this.questionText = "Are you sure\nyou want to\nreset all progress?";
            this.questionScale = 1f*resScale;
            this.questionPosition = new Vector2(_width  * 0.5f, _height*0.4f);
            // An origin at half the measured size centres the three-line question on
            // questionPosition.
            this.questionOrigin = new Vector2(testFont.MeasureString(this.questionText).X / 2, testFont.MeasureString(this.questionText).Y / 2);

            this.yesText = "[Yes]";
            this.yesPosition = new Vector2(_width * 0.5f, _height * 0.75f);
            this.yesButton = new Button(this.yesPosition, this.yesText, true, testFont);

            this.noText = "[No]";
            // No sits above Yes, at 65% versus 75% of the height.
            this.noPosition = new Vector2(_width * 0.5f, _height * 0.65f);
            this.noButton = new Button(this.noPosition, this.noText, true, testFont);

            this.buttons = new List<Button>()
            {
                this.noButton,
                this.yesButton
            };
            this.buttonsIndex = 0;

            this.blackOpacity = 0f;
            this.isFading = false;
            // At 0.0003 per millisecond the fade from 0 to 1 takes about 3333 ms.
            this.fadeSpeed = 0.0003f;
            this.blackScreen = contentManager.Load<Texture2D>("Menus/black box");
            this.blackScreenOpacity = 0.7f;
            this.mawOpeningSound = contentManager.Load<SoundEffect>("Sound Effects/maw_choir_effect3");

            this.skulls = new List<Skull>();
            this.msSinceSkullsLaunched = 0f;
            this.msSkullsLaunchThreshold = 500f;      //threshold for launching new skulls
            this.skullSprite = contentManager.Load<Texture2D>("Menus/skull2");

            this.grayscaleShader = contentManager.Load<Effect>("Effects/GrayscaleShader");
            this.mosaicEffect = contentManager.Load<Effect>("Effects/MosaicShader");
            this.blurWidth = 6;
            this.blurHeight = 10;
        }

        public override void Update(GameTime gameTime)
        {
            foreach (Button b in this.buttons)
            {
                b.Update(gameTime);
            }

            this.inputTranslator.Update(gameTime);

            if (this.inputTranslator.InputSnapshots.Count > 0)
            {
                this.inputSnapshots = this.inputTranslator.InputSnapshots;
                // Only the first snapshot's location is used, scaled through GetTouchScale before
                // hit testing.
                this.newCoords = GameStateManager.GetTouchScale(inputSnapshots[0].Loc);
            }

            // Escape closes the dialog and returns to the state underneath without touching the
            // save file.
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Escape, this.inputTranslator.InputSnapshots))
            {
                this.stateManager.PopGameState();
            }

            // Hover moves the highlighted index; over neither button it stays as it was.
            if (this.noButton.CheckMouseOver(this.newCoords))
            {
                this.buttonsIndex = 0;
            }
            if (this.yesButton.CheckMouseOver(this.newCoords))
            {
                this.buttonsIndex = 1;
            }

            //keyboard controls
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, this.inputTranslator.InputSnapshots))
                this.stateManager.PopGameState();

            //mouse controls
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, this.inputTranslator.InputSnapshots)
                    && this.noButton.CheckMouseOver(this.newCoords))
            {
                // A tap over No pops this dialog, the same as Back input just above.
                this.stateManager.PopGameState();
            }
            // The isFading guard makes the reset run once even if Yes is tapped again while the
            // screen darkens.
            if (!this.isFading && InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, this.inputTranslator.InputSnapshots)
                    && this.yesButton.CheckMouseOver(this.newCoords))
            {
                this.isFading = true;
                // The save data is reset and then created again at the moment of the tap, before
                // the fade begins.
                ScriptParser.ResetSaveFile();
                ScriptParser.CreateSaveFile();
                // The choir plays at the music volume setting, with no pitch shift and centred
                // pan.
                this.mawOpeningSound.Play(1f * VolumeControl.MusicVolume, 0f, 0f);
            }
            foreach (Button b in this.buttons)
            {
                // Holding a touch over a button marks it pressed.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, this.inputTranslator.InputSnapshots)
                    && !b.pressed && b.CheckMouseOver(this.newCoords))
                {
                    b.pressed = true;
                }
            }

            if (this.isFading)
            {
                // Opacity rises each frame and may pass 1 before the else branch runs on the next
                // frame.
                if (this.blackOpacity < 1.0f)
                    this.blackOpacity += this.fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;
                else
                {
                    MediaPlayer.Stop();
                    this.stateManager.PopGameState();
                    // Two pops remove this dialog and the state beneath it before the main menu is
                    // pushed, so play resumes from the menu rather than the state that opened this
                    // dialog.
                    this.stateManager.PopGameState();
                    this.stateManager.PushGameState(new MainMenuState(this.game));

                }
                // Skulls update, spawn and so move only while the fade runs.
                foreach (Skull s in this.skulls)
                    s.Update(gameTime);
                this.msSinceSkullsLaunched += gameTime.ElapsedGameTime.Milliseconds;
                Vector2 pos = new Vector2(0f, 0f);
                // Y is fixed at -0.2 of the height, never greater than the -0.1 bound in the
                // condition, so the body runs once; X falls anywhere from -30% to 130% of the
                // width, putting each spawn point above the top edge.
                do
                {
                    pos = new Vector2(MyMathHelper.RandomFloat(-_width*.3f, _width * 1.3f), _height*-0.2f);
                } while (pos.X > 0f - _width*.1f && pos.X < _width * 1.1f && pos.Y > 0f - _height*.1f && pos.Y < _height * 1.1f);

                if (this.msSinceSkullsLaunched >= this.msSkullsLaunchThreshold)
                {
                    // The counter is set to zero rather than reduced, so time past the threshold
                    // is dropped: a 510 ms total starts the next wait from 0, not 10.
                    this.msSinceSkullsLaunched = 0f;
                    // The loop adds one skull more than RandomInt(0, 3) returns, all at the same
                    // spawn point; a return of 2 adds three.
                    for (int i = MyMathHelper.RandomInt(0, 3); i >= 0; i--)
                        this.skulls.Add(new Skull(this.skullSprite, pos));
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Clears to black, then applies the grayscale pass before drawing the captured screen
            // stretched to the play area.
            graphicsDevice.Clear(Color.Black);
            this.grayscaleShader.CurrentTechnique.Passes[0].Apply();
            spriteBatch.Draw(this.prevStateScreen, new Rectangle(0, 0, _width, _height), Color.White);
            // Ends the batch begun by the caller and starts a fresh one with alpha blending and
            // point sampling for the buttons, text and skulls; the caller is left to end this new
            // batch.
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);

            foreach (Button b in buttons)
                b.Draw(spriteBatch);

            spriteBatch.DrawString(testFont, this.questionText, this.questionPosition, Color.FloralWhite, 0f, this.questionOrigin, this.questionScale, SpriteEffects.None, 0f);

            foreach (Skull s in this.skulls)
                s.Draw(spriteBatch);

            // The overlay comes last so it darkens everything, and it appears only after Yes is
            // tapped.
            if (this.isFading)
                spriteBatch.Draw(this.blackScreen, new Rectangle(0, 0, Resolution.PlayWindowWidth, Resolution.PlayWindowHeight), Color.Black * this.blackOpacity);
        }
    }
}
