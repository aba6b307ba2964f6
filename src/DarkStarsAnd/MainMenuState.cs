/*
 * Runs the title menu. The constructor reads the save file through ScriptParser to build the play
 * label, the sound and story toggles and the locks on the chaos and pacifism mods, then lays out
 * seven buttons. Update maps touches into play-window space and, once any story disclaimer is
 * dismissed, turns taps into actions: toggles written back to the save file, a switch to credits,
 * a reset that first captures a screenshot, or play, which fades to black before pushing the level
 * select with the chosen mods. Draw relies on the manager having begun the sprite batch, and the
 * reset capture spans a Draw and the next Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Android.Util;

namespace DarkStarsAnd
{
    class MainMenuState : GameState
    {
        // Disclaimer information
        private bool disclaimed;
        private string disclaimer;
        private Vector2 discPos, discOrig;

        /// <summary>
        /// Last touch in play-window coordinates; it keeps its value on frames without input, so
        /// hit tests keep using the previous touch.
        /// </summary>
        private Vector2 newCoords;

        private Texture2D cursorSprite;

        /// <summary>
        /// Filled as play, sounds, reset, credits, chaos, pacifist, story, giving indices 0 to 6,
        /// the same numbers Update stores in buttonsIndex.
        /// </summary>
        private List<Button> buttons;
        private int buttonsIndex;
        private Vector2 chaosButtonPosition, pacifismButtonPosition;
        private Button playButton;
        private Button soundsButton;
        private Button storyButton;
        private Button resetButton;
        private Button chaosButton;
        private Button pacifistButton;
        private Button creditsButton;
        private bool storyOn;

        private string modsText;
        private Vector2 modsTextPosition;
        private Vector2 modsOrigin;
        private float modsTextScale;
        /// <summary>
        /// While locked, the mod's button reads "[locked]", its toggle does nothing and no on/off
        /// suffix is drawn.
        /// </summary>
        private bool chaosModeLocked;
        private bool pacifismModeLocked;

        //reset stuff
        bool resetTriggered;
        Texture2D screenSnapshot;
        RenderTarget2D renderTarget;
        /// <summary>
        /// Set by Draw once the screenshot is rendered and cleared by the next Update when it
        /// pushes ResetState, so the push is made from Update and not Draw.
        /// </summary>
        bool snapshotTaken;

        // Button destinations
        Vector2 soundsButtonTextPosition;

        Vector2 storyButtonTextPosition;


        //graphics
        Texture2D titleSprite;
        Vector2 titleTextScale;

        //backgrounds
        Texture2D backgroundSprite;
        Texture2D background2Sprite;

        //simple animations
        float backgroundScale;
        float backgroundOpacity, backgroundMaxOpacity, backgroundMinOpacity, backgroundRadians;
        Vector2 titlePosition;
        Vector2 backgroundPosition;
        // bg positions
        Vector2 backgroundOrigin;
        Vector2 background2Origin;

        //other sounds
        SoundEffect mawOpeningSound;

        // the songs
        Song menuSong;

        // Fade stuff
        float blackOpacity;
        bool isFading;
        Texture2D blackScreen;
        /// <summary>
        /// Opacity added per elapsed millisecond; from 0 the overlay reaches 1 after about 1 /
        /// 0.00045 ≈ 2222 ms.
        /// </summary>
        float fadeSpeed;

        //constructor, initialize the textures
        public MainMenuState(Game1 game1)
            : base(game1)
        {
            int resFix = 0;
            // Every layout position below is raised by resFix, 15 pixels scaled by resScale, so
            // the whole menu shifts up together.
            resFix = (int)(15 * resScale);

            //modtext here for all instances
            modsText = "Game Mods:";
            modsTextPosition = new Vector2(_width * .5f, (_height * .73f) - resFix);
            // Origin at the centre of the measured text, so modsTextPosition is where the label is
            // centred.
            modsOrigin = new Vector2(testFont.MeasureString(modsText).X * .5f, testFont.MeasureString(modsText).Y * .5f);
            modsTextScale = 1f * resScale;

            // Runs before every ScriptParser read and write in this class.
            ScriptParser.CreateSaveFile();

            disclaimer = "Story dialogue is disabled\nfor smoother play.\n\nFor a deeper experience\nyou may enable the story.";
            discPos = new Vector2(_width * .5f, (_height * .5f));
            discOrig = new Vector2(testFont.MeasureString(disclaimer).X / 2, testFont.MeasureString(disclaimer).Y / 2);

            // set story toggle
            if (!storyOn)
            {
                if (ScriptParser.RetrieveLine(9) == "on")
                {
                    ScriptParser.ReplaceLine(9, "off");
                    disclaimed = false;
                }
                else
                {
                    disclaimed = true;
                }
            }


            // load textures and sprites
            cursorSprite = contentManager.Load<Texture2D>("Buttons/cursor_sprite");
            // start up the button list
            buttons = new List<Button>();
            string temptext;
            temptext = "[PLAY]" + (ScriptParser.ParseToIntList(ScriptParser.RetrieveLine(7))[0] == 1 ? "+" : "");
            playButton = new Button(new Vector2(_width * .5f, (_height * .52f) - resFix), temptext, true, testFont);

            string soundsComp;
            soundsComp = "[Sound: ";
            soundsButtonTextPosition = new Vector2(_width * .2f, (_height * .59f) - resFix);
            // The sound and story labels end mid-bracket; Draw appends "on]" or "off]" at 30 *
            // resScale to the right of their positions.
            soundsButton = new Button(soundsButtonTextPosition, soundsComp, true, testFont);
            String storyComp;
            storyComp = "[Story: ";
            storyButtonTextPosition = new Vector2(_width * .2f, (_height * .66f) - resFix);
            storyButton = new Button(storyButtonTextPosition, storyComp, true, testFont);
            if (ScriptParser.RetrieveLine(8) == "on")
            {
                storyOn = true;
            }
            else
            {
                storyOn = false;
            }

            temptext = "[Reset Save]";
            resetButton = new Button(new Vector2(_width * .75f, (_height * .59f) - resFix), temptext, true, testFont);

            temptext = "[Credits]";
            creditsButton = new Button(new Vector2(_width * .75f, (_height * .66f) - resFix), temptext, true, testFont);



            int chaosCheck = 0;
            List<int> checkList = ScriptParser.ParseToIntList(ScriptParser.RetrieveLine(4));
            foreach (int check in checkList)
            {
                chaosCheck += check;
            }

            string chaosComp;
            if (chaosCheck >= 2)
            {
                chaosComp = "[Chaos: ";
                chaosModeLocked = false;
                // Unlocked buttons sit at 45% of the width, left of the centred locked spot,
                // leaving room for the suffix drawn after them.
                chaosButtonPosition = new Vector2(_width * .45f, (_height * .79f) - resFix);
            }
            else
            {
                chaosComp = "[locked]";
                chaosModeLocked = true;
                chaosButtonPosition = new Vector2(_width * .5f, (_height * .79f) - resFix);
            }


            string pacifistComp;
            if (ScriptParser.RetrieveLine(5) == "1")
            {
                pacifistComp = "[Pacifism: ";
                pacifismModeLocked = false;
                pacifismButtonPosition = new Vector2(_width * .45f, (_height * .86f) - resFix);
            }
            else
            {
                pacifistComp = "[locked]";
                pacifismModeLocked = true;
                pacifismButtonPosition = new Vector2(_width * .5f, (_height * .86f) - resFix);
            }
            // modList[0] is pacifism and modList[1] is chaos; both start off on each construction
            // and go to NewLevelSelectState when the play fade ends.
            modList = new List<bool>() { false, false };
            chaosButton = new Button(chaosButtonPosition, chaosComp, true, testFont);
            pacifistButton = new Button(pacifismButtonPosition, pacifistComp, true, testFont);

            buttons.Add(playButton);
            buttons.Add(soundsButton);
            buttons.Add(resetButton);
            buttons.Add(creditsButton);
            buttons.Add(chaosButton);
            buttons.Add(pacifistButton);
            buttons.Add(storyButton);
            buttonsIndex = 0;
            // Play starts highlighted, matching buttonsIndex 0.
            buttons[buttonsIndex].Highlighted = true;

            //reset stuff
            resetTriggered = false;
            snapshotTaken = false;
            // Screenshot target for the reset screen, sized to the play window the manager
            // renders.
            renderTarget = new RenderTarget2D(graphicsDevice, _width, _height);

            menuSong = contentManager.Load<Song>("Songs/1IntroMenu");
            // turn/keep audio on/off
            if (ScriptParser.RetrieveLine(6) == "on")
            {
                VolumeControl.SoundOn = true;

                if (MediaPlayer.GameHasControl)
                {
                    MediaPlayer.Volume = VolumeControl.MusicVolume;
                    MediaPlayer.Play(menuSong);
                }
            }
           else
            {
                VolumeControl.SoundOn = false;
            }
            // load textures and sprites
            backgroundSprite = contentManager.Load<Texture2D>("Stars/newGiantStarfield");
            background2Sprite = contentManager.Load<Texture2D>("Planets/mainMenuBackgroundSprite");
            titleSprite = contentManager.Load<Texture2D>("Menus/logo_sprite1");

            // simple animations

            backgroundRadians = 0;
            // Title centre sits 115.88 pixels down at base scale, raised by resFix like the rest.
            titlePosition = new Vector2((int)(_width * .5f), ((int)(115.88f * resScale) - resFix));
            backgroundPosition = new Vector2((int)(_width * .5f), (int)(_height * .5f));
            // Centred origins make the starfield rotate about its middle and put both backgrounds
            // on the screen centre.
            backgroundOrigin = new Vector2(backgroundSprite.Width / 2, backgroundSprite.Height * .5f);
            background2Origin = new Vector2(background2Sprite.Width / 2, background2Sprite.Height * .5f);
            backgroundScale = 2f * resScale;
            backgroundOpacity = 1;
            blackOpacity = 0f;

            // fade shenanigans
            isFading = false;
            fadeSpeed = 0.00045f;
            blackScreen = contentManager.Load<Texture2D>("Menus/black box");



            mawOpeningSound = contentManager.Load<SoundEffect>("Sound Effects/maw_choir_effect3");
        }



        //update
        public override void Update(GameTime gameTime)
        {
            // update buttons
            foreach (Button button in buttons)
            {
                button.Update(gameTime);
            }

            inputTranslator.Update(gameTime);

            // update background star animations
            backgroundRadians += (MyMathHelper.DegreesToRadians(3)) * gameTime.ElapsedGameTime.Milliseconds / 1000f;

            // transfer input data from the input translator
            if (inputTranslator.InputSnapshots.Count > 0)
            {
                inputSnapshots = inputTranslator.InputSnapshots;
                // Only the first snapshot's location is used for hit tests.
                newCoords = GameStateManager.GetTouchScale(inputSnapshots[0].Loc);
            }

            // only let the player do stuff if the game isn't fading out
            if (!isFading && disclaimed)
            {
                // check if back button pressed
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots))
                {
                    game.Exit();
                }
                // check for touch
                if (playButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 0;
                }
                if (soundsButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 1;
                }
                if (resetButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 2;
                }

                if (creditsButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 3;
                }
                if (pacifistButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 5;
                }
                if (chaosButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 4;
                }
                if (storyButton.CheckMouseOver(newCoords))
                {
                    buttonsIndex = 6;
                }

                // Each button is tested on its own, so one tap triggers every button whose area
                // contains the point.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
                {
                    if (soundsButton.CheckMouseOver(newCoords))
                    {
                        ToggleAudio();
                    }
                    if (playButton.CheckMouseOver(newCoords))
                    {
                        // The choir effect plays at the music volume; the fade begun here ends in
                        // the level-select push further down.
                        mawOpeningSound.Play(1.0f * VolumeControl.MusicVolume, 0, 0);
                        isFading = true;
                    }
                    if (creditsButton.CheckMouseOver(newCoords))
                    {
                        // stop the menu song id playing
                        if (MediaPlayer.State == MediaState.Playing)
                        {
                            MediaPlayer.Stop();
                        }
                        // Pops this menu before pushing credits, so the menu is not left beneath
                        // the credits screen.
                        stateManager.PopGameState();
                        stateManager.PushGameState(new CreditsState(game));
                    }
                    if (resetButton.CheckMouseOver(newCoords))
                    {
                        // ResetState is not pushed here; the next Draw renders the screenshot
                        // first and the Update after it pushes.
                        resetTriggered = true;
                    }
                    if (pacifistButton.CheckMouseOver(newCoords))
                    {
                        TogglePacifism();
                    }
                    if (chaosButton.CheckMouseOver(newCoords))
                    {
                        ToggleChaos();
                    }
                    if (storyButton.CheckMouseOver(newCoords))
                    {
                        ToggleStory();
                    }
                }
                // touch stuff for a holding motion
                foreach (Button button in buttons)
                {
                    // A held touch marks every unpressed button under the touch as pressed.
                    if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots) && !button.pressed)
                    {
                        if (button.CheckMouseOver(newCoords))
                        {
                            button.pressed = true;
                        }
                    }
                }
            }

            // disclaimed requires input to be met
            else if (!disclaimed)
            {
                // Back or a tap dismisses the disclaimer, so Back here does not exit the game.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) ||
                    InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
                {
                    disclaimed = true;
                }
            }

            oldState = newState;
            // Reached in the Update after the tap's frame. Both flags are cleared so the menu
            // draws normally when ResetState is later popped, and ResetState goes on top with the
            // menu beneath.
            if (snapshotTaken)
            {
                snapshotTaken = false;
                resetTriggered = false;
                stateManager.PushGameState(new ResetState(this.game, screenSnapshot));
            }

            // fade screen to black after the enter button is hit
            if (isFading)
            {
                if (blackOpacity < 1f)
                {
                    // Opacity follows elapsed milliseconds, so the fade lasts about 2.2 seconds at
                    // any frame rate, while the volume drop below is per frame: 0.98 to the 60th ≈
                    // 0.30 of the starting volume after one second at 60 fps.
                    blackOpacity += fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;

                    // fade sound
                    if (VolumeControl.SoundOn)
                    {
                        MediaPlayer.Volume *= .98f;
                    }
                }
                else
                {
                    // stop the menu song from playing
                    if (VolumeControl.SoundOn)
                    {
                        if (MediaPlayer.State == MediaState.Playing)
                        {
                            MediaPlayer.Stop();
                        }
                    }

                    // change game state
                    stateManager.PushGameState(new NewLevelSelectState(this.game, modList));
                }
            }
        }

        /// <summary>
        /// Does nothing while locked; otherwise flips modList[0], the pacifism flag.
        /// </summary>
        private void TogglePacifism()
        {
            if (!pacifismModeLocked)
            {
                modList[0] = !modList[0];
            }
        }

        private void ToggleStory()
        {
            if (ScriptParser.RetrieveLine(8) == "off")
            {
                storyOn = true;
                ScriptParser.ReplaceLine(8, "on");
            }
            else
            {
                storyOn = false;
                ScriptParser.ReplaceLine(8, "off");
            }
        }
        /// <summary>
        /// Chaos counterpart of TogglePacifism, flipping modList[1].
        /// </summary>
        private void ToggleChaos()
        {
            if (!chaosModeLocked)
            {
                modList[1] = !modList[1];
            }
        }

        private void ToggleAudio()
        {
            if (VolumeControl.SoundOn)
            {
                VolumeControl.SoundOn = false;
                ScriptParser.ReplaceLine(6, "off");
                //stop the music
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Stop();
                }
            }
            else
            {
                VolumeControl.SoundOn = true;
                ScriptParser.ReplaceLine(6, "on");
                // restart the music
                MediaPlayer.Volume = VolumeControl.MusicVolume;
                MediaPlayer.Play(menuSong);
                MediaPlayer.IsRepeating = true;
            }
        }

        //draw
        public override void Draw(SpriteBatch spriteBatch)
        {
            // render the screen snapshot for the reset state
            if (resetTriggered && !snapshotTaken)
            {
                spriteBatch.End();
                graphicsDevice.SetRenderTarget(renderTarget);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            }

            // draw background
            spriteBatch.Draw(backgroundSprite, backgroundPosition, null, Color.White * backgroundOpacity, backgroundRadians, backgroundOrigin, backgroundScale, SpriteEffects.None, 0);
            // Second background is drawn unrotated over the starfield at twice resScale.
            spriteBatch.Draw(background2Sprite, backgroundPosition, null, Color.White, 0, background2Origin, (2 * resScale), SpriteEffects.None, 0);


            // While a reset is pending only the backgrounds are drawn, so the screenshot holds no
            // buttons, title or text.
            if (!resetTriggered)
            {
                // draw buttons
                foreach (Button button in buttons)
                {
                    button.Draw(spriteBatch);
                }

                if (storyOn)
                {
                    spriteBatch.DrawString(testFont, "on]", new Vector2(storyButtonTextPosition.X + (30 * resScale), storyButtonTextPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.DrawString(testFont, "off]", new Vector2(storyButtonTextPosition.X + (30 * resScale), storyButtonTextPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                }

                if (VolumeControl.SoundOn)
                {
                    spriteBatch.DrawString(testFont, "on]", new Vector2(soundsButtonTextPosition.X + (30 * resScale), soundsButtonTextPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.DrawString(testFont, "off]", new Vector2(soundsButtonTextPosition.X + (30 * resScale), soundsButtonTextPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                }

                if (!pacifismModeLocked)
                {
                    if (modList[0])
                    {
                        // Pacifism's suffix sits 40 * resScale to the right, 10 more than the
                        // others, to clear the longer "[Pacifism: " label.
                        spriteBatch.DrawString(testFont, "on]", new Vector2(pacifismButtonPosition.X + (40 * resScale), pacifismButtonPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(testFont, "off]", new Vector2(pacifismButtonPosition.X + (40 * resScale), pacifismButtonPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                    }
                }

                if (!chaosModeLocked)
                {
                    if (modList[1])
                    {
                        spriteBatch.DrawString(testFont, "on]", new Vector2(chaosButtonPosition.X + (30 * resScale), chaosButtonPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(testFont, "off]", new Vector2(chaosButtonPosition.X + (30 * resScale), chaosButtonPosition.Y - (4 * resScale)), Color.FloralWhite, 0,
                        new Vector2(0, 0), 1 * resScale, SpriteEffects.None, 0);
                    }
                }

                spriteBatch.Draw(titleSprite, titlePosition, null, Color.White, 0, new Vector2(titleSprite.Width * .5f, titleSprite.Height * .5f), (2 * resScale), SpriteEffects.None, 0);

                spriteBatch.DrawString(testFont, modsText, modsTextPosition, Color.BurlyWood,
                    0, modsOrigin, modsTextScale, SpriteEffects.None, 0);

                // Drawn after every other menu piece, so the black box and text cover buttons and
                // title until dismissed.
                if (!disclaimed)
                {
                    spriteBatch.Draw(blackScreen, new Rectangle(0, 0, _width, _height), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0);
                    spriteBatch.DrawString(testFont, disclaimer, discPos, Color.AntiqueWhite,
                    0, discOrig, modsTextScale, SpriteEffects.None, 0);
                }
            }


            //reset stuff
            if (resetTriggered && !snapshotTaken)
            {
                // Immediate sort mode sends each sprite to the device as it is drawn, so the
                // screenshot is already in renderTarget when the target switches back; Begin runs
                // again so the manager's own End has an open batch to close.
                graphicsDevice.SetRenderTarget(null);
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
                snapshotTaken = true;
                // The screenshot is the renderTarget object itself, not a copy, so any later
                // drawing into renderTarget also changes screenSnapshot.
                screenSnapshot = renderTarget;
            }

            // fade to black for level transition
            if (isFading)
            {
                // Covers the whole play window with black at blackOpacity, darkening as Update
                // raises it.
                spriteBatch.Draw(blackScreen, new Rectangle(0, 0, Resolution.PlayWindowWidth, Resolution.PlayWindowHeight), Color.Black * blackOpacity);
            }
        }

        // self called method; returns the origin vector of a source
        private Vector2 GetSpriteOrigin(Texture2D sprite)
        {
            // Integer division truncates, so an odd-sized sprite's origin falls half a pixel up
            // and left of its true centre.
            return new Vector2(sprite.Width / 2, sprite.Height / 2);
        }
    }
}
