/*
 * Runs one level by building a shared stopwatch and the celestial, field and story managers from
 * the level's scripts, then advancing them each frame while watching for three endings. Converting
 * a brain ship plays a red "BRAIN DEAD" sequence that then completes the level. Clearing every
 * spawn and conversation also completes it, while the player dying fades to black and swaps in a
 * game-over state. On completion it saves the score once, plays a fanfare, shows the stats screen
 * with drifting skulls, and leaves on input. Pause or Back pushes a pause state that shares these
 * managers.
 */
#region Using Statements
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
#endregion

namespace DarkStarsAnd
{
	class PlayState : GameState
	{
		GameState prevState;

		private bool story;

		RenderTarget2D renderTarget, renderTarget2;

		Color[] sceneData;
		Rectangle sceneSourceRect;

		int blurWidth, blurHeight;

		float brainCheckMs, brainCheckThreshold;
		bool brainPresent;

		Effect mosaicEffect;
		/// <summary>
		/// Set from brain distance in Update. It is 0.04 at the edge of range and rises as the
		/// player closes in.
		/// </summary>
		float filterOpacity;

		string exitText;
		Vector2 exitTextPosition, exitTextOrigin;

		bool deathFlashed;
		float flashFadeSpeed,
			flashOpacity;

		Texture2D skullSprite;
		List<Skull> skulls;
		/// <summary>
		/// Skull launch timer: a new batch is added every 500 ms on the stats screen.
		/// </summary>
		float msSinceSkullsLaunched, msSkullsLaunchThreshold;

		Song fanfare;
		Song song;

        bool levelDone;

        string brainKilledText;
		Vector2 brainKilledPosition,
			brainKilledOrigin;
		float brainKilledScale;

		bool brainDead;
		/// <summary>
		/// Read-only outside the class. It is set once when a brain ship is converted and never
		/// cleared.
		/// </summary>
		public bool BrainDead { get { return brainDead; } }

		float brainTextFadeSpeed, brainTextOpacity;
        /// <summary>
        /// brainTextAliveMs counts ms since the brain died. Once it passes brainTextFadeThreshold,
        /// the text begins fading.
        /// </summary>
        float brainTextAliveMs, brainTextFadeThreshold;

        /// <summary>
        /// Overlay alphas: red is the brain-dead tint, white is the stats backdrop, and black is
        /// used for fading in and out.
        /// </summary>
        float redOpacity, whiteOpacity, blackOpacity;

		Player player;

		int timeOffset;

        bool levelComplete;
        /// <summary>
        /// msSinceCompleted counts from levelDone. The managers freeze and the stats screen appears
        /// once it passes msStatsDisplayThreshold.
        /// </summary>
        float msSinceCompleted, msStatsDisplayThreshold, msFinishThreshold;
		float msSinceLastConv;

		#region - Managers -
		int levelIndex;
        int soulScore, mawScore;
		FieldManager fieldManager;
		CelestialObjectsManager spaceManager;
		StoryManager storyManager;
		MyStopwatch stopWatch;
		#endregion
		
		#region Death fading

        /// <summary>
        /// fadeSpeed is opacity change per ms. msDeadThreshold is how long after death the fade out
        /// waits before starting.
        /// </summary>
        float fadeSpeed ,
            msDeadThreshold,
            msSinceDied;


        /// <summary>
        /// Guards the one-time save and fanfare when the stats screen appears.
        /// </summary>
        bool gameSaved;
        /// <summary>
        /// The state pushed once the fade to black completes. Only the game-over path sets it.
        /// </summary>
        GameState stateToPass;
        float maxVolume;
        Texture2D whiteScreen;

        List<string> gameplayScripts;
        List<string> backgroundScripts;
        List<string> storyScripts;
		#endregion

		#region GameStates
        bool isFading;
		GameOverState gameOverState;
		MainMenuState mainMenuState;
		NewLevelSelectState levelSelectState;
		#endregion

		#region PlayState(Game1 game1, int newLevelIndex, int newTimeOffset, List<bool> newModList, ...)
		public PlayState(Game1 game1, int newLevelIndex, int newTimeOffset, List<bool> newModList,
            List<string> newGameplayScripts, List<string> newBackgroundScripts, List<string> newStoryScripts,
			Song newSong, GameState newPrevState) : base(game1)
		{
			// Story mode is on only when saved entry 8 reads exactly "on". The flag is passed to
			// the story manager.
			story = (ScriptParser.RetrieveLine(8) == "on") ? true : false;

            blurHeight = 1;
            blurWidth = 1;
            sceneSourceRect = new Rectangle(0, 0, _width, _height);
            whiteScreen = contentManager.Load<Texture2D>("Menus/white_screen_sprite");

            modList = newModList;

			#region Finish Text
			exitText = "Tap to Exit";
			exitTextPosition = new Vector2(_width * 0.5f, _height * 0.75f);
			exitTextOrigin = new Vector2((testFont.MeasureString(exitText).X * 0.5f),
				(testFont.MeasureString(exitText).Y * 0.5f));
			#endregion

			#region killedText
			levelDone = false;
			skulls = new List<Skull>();
			msSinceSkullsLaunched = 0;
			msSkullsLaunchThreshold = 500;
			skullSprite = contentManager.Load<Texture2D>("Menus/skull2");
			#endregion

			#region Brain dead
			brainDead = false;

			#region BRAIN text
			brainKilledText = "BRAIN DEAD";
			brainKilledPosition = new Vector2(_width * 0.5f, _height * 0.4f);
            // Origins at half the measured size centre the text on its position.
            brainKilledOrigin = new Vector2((deathMessageFont.MeasureString(brainKilledText).X * 0.5f),
                (deathMessageFont.MeasureString(brainKilledText).Y * 0.5f));
			brainKilledScale = 0.35f * resScale;
			#endregion

			brainTextFadeSpeed = 0.5f;
			brainTextFadeThreshold = 4000;

			brainTextAliveMs = 0f;
			brainTextOpacity = 1f;
			#endregion

			#region Flash colors
            redOpacity = 1;
            whiteOpacity = 1;
			#endregion
			
			#region Death fading
			#region Black screen fading
			// The level starts fully black and Update fades it in.
			blackOpacity = 1f;
			isFading = false;

			// At 0.00075 per ms, opacity goes from 1 to 0 in about 1333 ms.
			fadeSpeed = 0.00075f;
			msDeadThreshold = 750f;
			msSinceDied = 0;
			#endregion

			song = newSong;

			prevState = newPrevState;

            gameSaved = false;

            levelComplete = false;
            msSinceCompleted = 0;
            msStatsDisplayThreshold = 1000;

            msSinceLastConv = 0f;

			fanfare = contentManager.Load<Song>("Songs/religious-quick-chord");

			// Music starts only if sound is enabled and the platform lets the game control the
			// media player. It repeats at the stored music volume.
			maxVolume = VolumeControl.MusicVolume;
			if (VolumeControl.SoundOn == true)
			{
				if (MediaPlayer.GameHasControl == true)
				{
					MediaPlayer.Volume = VolumeControl.MusicVolume;
					MediaPlayer.IsRepeating = true;
					MediaPlayer.Play(song);
				}
			}
			#endregion

			levelIndex = newLevelIndex;

            gameplayScripts = newGameplayScripts;
            backgroundScripts = newBackgroundScripts;
            storyScripts = newStoryScripts;
            
            mawScore = 0;

			#region Managers
			timeOffset = newTimeOffset;
            // One stopwatch, started at timeOffset, is shared by all three managers so their
            // scripted timings agree. Update advances it each frame.
            stopWatch = new MyStopwatch(timeOffset); 

			spaceManager = new CelestialObjectsManager(this, spriteBatch, graphicsDevice, stopWatch, contentManager, backgroundScripts);
			fieldManager = new FieldManager(this, graphicsDevice, contentManager, stopWatch, gameplayScripts, modList);
			// The story manager takes the field and space managers, so it must be created after
			// them.
			storyManager = new StoryManager(this, game1, fieldManager, spaceManager, graphicsDevice, contentManager, stateManager, stopWatch, storyScripts, story);
			#endregion
			
			// Cached for the pause check. It can only be read after the field manager exists.
			player = fieldManager.Player;
		}
		#endregion

		#region Update(GameTime gameTime)
		public override void Update(GameTime gameTime)
		{
			// The stopwatch advances even on frames where the managers below are frozen.
			stopWatch.UpdateElapsedMilliseconds(gameTime.ElapsedGameTime.Milliseconds);
			inputTranslator.Update(gameTime);

			#region stateManager.Update(gameTime)
			// Managers stop updating once the brain-dead red tint falls to 0.4 or below, or once
			// the stats screen is up. Red fades at 1 per second from 1, so the freeze comes about
			// 600 ms after the brain dies.
			if (redOpacity > 0.4f && msSinceCompleted <= msStatsDisplayThreshold)
			{
				storyManager.Update(gameTime);
				spaceManager.Update(gameTime);
				fieldManager.Update(gameTime, inputTranslator.InputSnapshots);
			}
			#endregion

			#region check for brain
			brainCheckMs += gameTime.ElapsedGameTime.Milliseconds;

			this.msSinceLastConv = fieldManager.MsSinceLastConv;
			
			// The scan stops at the first converted Brain, and it no longer runs after that.
			if (brainDead == false)
			{
                foreach (Ship ship in fieldManager.Ships)
				{
					if (ship is Brain)
					{
						if (ship.Converted == true)
						{
							brainDead = true;
							fieldManager.BrainDead = true;
							break;
						}
						else
						{
							float distance = MyMathHelper.CalculateDistance(fieldManager.Player.Position, ship.Gun);
							if (distance < _width * 0.4f)
							{
								// Closer brains give a stronger filter. With _width 800 the range
								// is 320, and a distance of 160 gives 0.04 / 0.5 = 0.08.
								filterOpacity = 0.04f / (distance / (_width * 0.4f));
							}
						}
					}
				}
			}
			#endregion

			#region Is the brain dead?
			// Brain death sequence: red fades to a 0.2 floor. After 4000 ms the text fades at 0.5
			// per second, reaching 0 about 2000 ms later and ending the level.
			if (brainDead == true && levelDone == false)
			{
				brainTextAliveMs += gameTime.ElapsedGameTime.Milliseconds;

				redOpacity -= brainTextFadeSpeed * 2 * gameTime.ElapsedGameTime.Milliseconds / 1000f;
				if (redOpacity < 0.2f)
				{
					redOpacity = 0.2f;
				}

				if (brainTextAliveMs > brainTextFadeThreshold)
				{
					brainTextOpacity -= brainTextFadeSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000f;
				}

				if (brainTextOpacity <= 0)
				{
					levelDone = true;
				}
			}
			#endregion
			
			#region Background fading
			// Fade in runs only while no fade out has begun and the player lives, and it is
			// clamped at 0.
			if (isFading == false && fieldManager.IsPlayerAlive == true) //fade from black
			{
				blackOpacity -= fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;
				if (blackOpacity < 0)
				{
					blackOpacity = 0;
				}
			}
			#endregion
			
			#region Pop pause state
			if (levelDone == false)
			{
				// && binds tighter than ||, so Back pushes pause even when the player is dead,
				// while Pause needs a living player. The pause state gets these same managers so
				// it can draw the frozen scene.
				if (player.IsAlive == true && InputTranslator.Contains(InputSnapshot.TranslatedInput.Pause, inputTranslator.InputSnapshots)
					|| InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) )
				{
					stateManager.PushGameState(new PauseState(game, modList,
						spaceManager, fieldManager, storyManager, song));
				}
			}
			#endregion

			#region Fade to death state
			// Once the player has been dead for over 750 ms, the game-over state is built with
			// this level's arguments. It is held until the fade out finishes.
			if (isFading == false && fieldManager.IsPlayerAlive == false) // fade to death state
			{
				msSinceDied += gameTime.ElapsedGameTime.Milliseconds;
				if (msSinceDied > msDeadThreshold)
				{
					isFading = true;

					gameOverState = new GameOverState(game, levelIndex, timeOffset, modList,
                        gameplayScripts,  backgroundScripts, storyScripts, song);
					stateToPass = gameOverState;
				}
			}
			#endregion

            // Victory needs a living player, no pending field or story spawns, the story done
            // texting, no active ships, and at least 2500 ms since the last conversion.
            if (isFading == false && fieldManager.IsPlayerAlive == true && fieldManager.SpawnTimes.Count == 0
                && msSinceLastConv >= 2500 && storyManager.CountSpawnTimes == 0 && storyManager.DoneTexting
				&& fieldManager.ActiveShips.Count == 0) //fade to victory state
            {
                levelDone = true;
            }

            if (levelDone == true)
            {
                msSinceCompleted += gameTime.ElapsedGameTime.Milliseconds;
                if (msSinceCompleted > msStatsDisplayThreshold)
                {
                    // gameSaved makes the save, brain count and fanfare run once rather than every
                    // frame.
                    if (gameSaved == false)
                    {
						soulScore = FieldManager.TotalScore;
						
						// When no maw spawns happened this level, saved entry 5 is set to "1".
						if (fieldManager.MawSpawns == 0)
						{
							ScriptParser.ReplaceLine(5, "1");
						}
						
						// Saves this level's total score and the ScoreList[2] count, truncated to
						// int.
						ScriptParser.SaveToFile(levelIndex, soulScore, (int)FieldManager.ScoreList[2]);
						
						#region brain dead rewards
						if (brainDead == true)
						{
							ScriptParser.IncrementBrainCount(levelIndex);
						}
						#endregion
						
                        if (VolumeControl.SoundOn == true)
                        {
                            MediaPlayer.Stop();
                        }
						
                        gameSaved = true;

						if (VolumeControl.SoundOn == true)
						{
							if (MediaPlayer.GameHasControl == true)
							{
								if (MediaPlayer.State == MediaState.Playing)
								{
									MediaPlayer.Stop();
								}
								MediaPlayer.Play(fanfare);
							}
						}
                    }

                    #region Flash stuff
                    // The white backdrop fades at 0.5 per second down to a 0.3 floor, about 1400
                    // ms from full.
                    whiteOpacity -= brainTextFadeSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000f;
                    if (whiteOpacity < 0.3)
                    {
                        whiteOpacity = 0.3f;
                    }
                    #endregion

                    #region Skull stuff
					foreach (Skull skull in skulls)
					{
						skull.Update(gameTime);
					}

					msSinceSkullsLaunched += gameTime.ElapsedGameTime.Milliseconds;

					Vector2 newSpot = new Vector2(0, 0);
					// Rejection sampling draws points from a box 30% larger than the screen on
					// each side until one falls outside the 10% margin box, so skulls start off
					// screen.
					do
					{
						newSpot = new Vector2(MyMathHelper.RandomFloat(-_width * 0.3f, _width * 1.3f), MyMathHelper.RandomFloat(-_height * 0.3f, _height * 1.3f));
					} while (newSpot.X > (-_width * 0.1f) && newSpot.X < (_width * 1.1f) && newSpot.Y > (-_height * 0.1f) && newSpot.Y < (_height * 1.1f));

					if (msSinceSkullsLaunched >= msSkullsLaunchThreshold)
					{
						msSinceSkullsLaunched = 0;
						// Adds one more skull than RandomInt returns, all starting from the same
						// spot.
						for (int i = MyMathHelper.RandomInt(0, 3); i >= 0; i--)
						{
							skulls.Add(new Skull(skullSprite, newSpot));
						}
					}
                    #endregion

                    // Exit input is ignored until 1000 ms into the stats screen, which is 2000 ms
                    // after levelDone.
                    if (msSinceCompleted > msStatsDisplayThreshold + 1000)
					{
						if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) ||
								InputTranslator.Contains(InputSnapshot.TranslatedInput.Escape, inputTranslator.InputSnapshots) ||
								InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots) ||
								InputTranslator.Contains(InputSnapshot.TranslatedInput.EnterReleased, inputTranslator.InputSnapshots) ||
								InputTranslator.Contains(InputSnapshot.TranslatedInput.Maw, inputTranslator.InputSnapshots))
						{
							if (MediaPlayer.State == MediaState.Playing)
							{
								MediaPlayer.Stop();
							}

							stateManager.PopGameState();
							// Level index 11 leads to the post-game state instead of level select.
							if (levelIndex != 11)
							{
								stateManager.PushGameState(new NewLevelSelectState(game, modList));
							}
							else //victory
							{
								stateManager.PushGameState(new PostGameState(game));
							}
						}
					}
                }
            }
			
			#region Background Fading
			// Fade out: opacity rises at fadeSpeed while music volume drops 2% each frame. At full
			// black the music stops and this state is replaced by stateToPass.
			if (isFading == true)
			{
				if (blackOpacity < 1.0f)
				{
					blackOpacity += fadeSpeed * gameTime.ElapsedGameTime.Milliseconds;
					if (VolumeControl.SoundOn == true)
					{
						MediaPlayer.Volume *= 0.98f;
					}
				}
				else
				{
					if (MediaPlayer.State == MediaState.Playing)
					{
						MediaPlayer.Stop();
					}
					stateManager.PopGameState();
					stateManager.PushGameState(stateToPass);
				}
			}
			#endregion
		}
		#endregion
		
		#region Draw(SpriteBatch spriteBatch)
		/// <summary>
		/// Draws without beginning or ending the sprite batch, which the caller owns. Layers go
		/// scene, stats screen, brain tint, then the black fade on top.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch)
		{
			#region Draw gameplay
			spaceManager.Draw(); 
			fieldManager.Draw(spriteBatch, testFont);
			#endregion

			#region Draw end state
			// The stats screen shows once msSinceCompleted reaches the threshold, except on level
			// 12.
			if (msSinceCompleted >= msStatsDisplayThreshold
                && levelIndex != 12)
			{
                // Opaque black goes first, then the white sprite tinted AntiqueWhite at
                // whiteOpacity, so the backdrop dims without the scene showing through.
                spriteBatch.Draw(whiteScreen, new Rectangle(0, 0, _width, _height),
				    null, Color.Black, 0,
				    new Vector2(0, 0), SpriteEffects.None, 0);
				
                spriteBatch.Draw(whiteScreen, new Rectangle(0, 0, _width, _height),
				    null, Color.AntiqueWhite * whiteOpacity, 0,
				    new Vector2(0, 0), SpriteEffects.None, 0);
				
				#region Skull drawing
				foreach (Skull skull in skulls)
				{
					skull.Draw(spriteBatch);
				}
				#endregion
				
				#region Complete text
                // Three passes at scales 0.3515, 0.351 and 0.35 with rising opacity give the title
                // a soft edge. An origin at half width centres it.
                spriteBatch.DrawString(deathMessageFont, "COMPLETE",
                    new Vector2(_width * 0.5f, _height * 0.25f), Color.Wheat * 0.6f, 0,
                    new Vector2(deathMessageFont.MeasureString("COMPLETE").X * 0.5f, 0),
                    0.3515f * resScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(deathMessageFont, "COMPLETE",
                    new Vector2(_width * 0.5f, _height * 0.25f), Color.FloralWhite * 0.5f, 0,
                    new Vector2(deathMessageFont.MeasureString("COMPLETE").X * 0.5f, 0),
                    0.351f * resScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(deathMessageFont, "COMPLETE",
                    new Vector2(_width * 0.5f, _height * 0.25f), Color.FloralWhite * 1.0f, 0,
                    new Vector2(deathMessageFont.MeasureString("COMPLETE").X * 0.5f, 0),
                    0.35f * resScale, SpriteEffects.None, 0);
                #endregion
				
                spriteBatch.DrawString(testFont, "Souls gathered: " + FieldManager.ScoreList[0].ToString(),
                    new Vector2(_width * 0.1f, _height * 0.4f), Color.FloralWhite, 0,
                    new Vector2(0, 0),
                    1 * resScale, SpriteEffects.None, 0);

                // ScoreList[2] is shown doubled here, while the save uses the undoubled value.
                spriteBatch.DrawString(testFont, "Souls mawed x 2: " + (FieldManager.ScoreList[2]*2f).ToString(),
                    new Vector2(_width * 0.1f, _height * 0.42f), Color.FloralWhite, 0,
                    new Vector2(0, 0),
                    1 * resScale, SpriteEffects.None, 0);

                spriteBatch.DrawString(testFont, "Souls lost: -" + FieldManager.ScoreList[1].ToString(),
                    new Vector2(_width * 0.1f, _height * 0.45f), Color.FloralWhite, 0,
                    new Vector2(0, 0),
                    1 * resScale, SpriteEffects.None, 0);
                
                spriteBatch.DrawString(testFont, "Survival multiplier: " + FieldManager.ScoreList[3].ToString(),
                    new Vector2(_width * 0.1f, _height * 0.48f), Color.SandyBrown, 0,
                    new Vector2(0, 0),
                    1 * resScale, SpriteEffects.None, 0);
                
                spriteBatch.DrawString(testFont, "Halo multiplier: " + FieldManager.ScoreList[4].ToString(),
                    new Vector2(_width * 0.1f, _height * 0.50f), Color.SandyBrown, 0,
                    new Vector2(0, 0),
                    1 * resScale, SpriteEffects.None, 0);
                
                // Centred by measuring the full string, score included.
                spriteBatch.DrawString(testFont, "SOUL SCORE: " + FieldManager.TotalScore.ToString(),
                    new Vector2(_width * 0.5f, _height * 0.55f), Color.FloralWhite, 0,
                    new Vector2(testFont.MeasureString("SOUL SCORE: " + FieldManager.TotalScore.ToString()).X * 0.5f, 0),
                    1 * resScale, SpriteEffects.None, 0);

                spriteBatch.DrawString(testFont, exitText,
                    exitTextPosition, Color.FloralWhite, 0,
                    exitTextOrigin,
                    1 * resScale, SpriteEffects.None, 0);
            }
            #endregion
			
			if (brainDead == true)
			{
				// A red tint covers the scene at redOpacity, then the title is drawn in three
				// layers. They are scaled 1.06, 1.03 and 1, at 0.2, 0.5 and full strength of
				// brainTextOpacity.
				spriteBatch.Draw(whiteScreen, new Rectangle(0, 0, _width, _height),
					    null, Color.DarkRed * redOpacity, 0,
					    new Vector2(0, 0), SpriteEffects.None, 0);

				spriteBatch.DrawString(deathMessageFont, brainKilledText,
					brainKilledPosition, Color.DarkRed * brainTextOpacity * 0.2f, 0,
					brainKilledOrigin, brainKilledScale * 1.06f, SpriteEffects.None, 0);
				spriteBatch.DrawString(deathMessageFont, brainKilledText,
					brainKilledPosition, Color.DarkRed * brainTextOpacity * 0.5f, 0,
					brainKilledOrigin, brainKilledScale * 1.03f, SpriteEffects.None, 0);
				spriteBatch.DrawString(deathMessageFont, brainKilledText,
					brainKilledPosition, Color.DarkRed * brainTextOpacity * 1f, 0,
					brainKilledOrigin, brainKilledScale, SpriteEffects.None, 0);
			}
			
			#region Draw black over screen
			// Drawn last so the fade covers everything. It uses the play-window size from
			// Resolution rather than _width and _height.
			spriteBatch.Draw(whiteScreen, new Rectangle(0, 0, Resolution.PlayWindowWidth, Resolution.PlayWindowHeight),
				Color.Black * blackOpacity);
			#endregion
		}
		#endregion
	}
}
