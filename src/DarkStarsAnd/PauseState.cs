/*
 * Shows a pause screen over a running level. It reuses the level's celestial, field and story
 * managers so the frozen scene can be drawn in grayscale behind a dimmed overlay. Update reads the
 * first touch location and marks the button under it. On a tap it either pops back to the level,
 * or pops both this state and the one beneath it, and for exit also pushes level select. Draw
 * expects the caller to have begun the sprite batch and leaves a new one open for the caller to
 * end.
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
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DarkStarsAnd
{
	class PauseState : GameState
	{
		/// <summary>
		/// These managers belong to the level that pushed this state. They are only drawn here,
		/// never updated, so the scene stays frozen while paused.
		/// </summary>
		CelestialObjectsManager spaceManager;
		Player player;
        FieldManager fieldManager;
        StoryManager storyManager;

		SoundEffectInstance soundEffectInstance;
		Song song;

		Effect grayscaleShader;

		/// <summary>
		/// newCoords is the last known touch position in game coordinates. It keeps its value on
		/// frames with no input, so hover and tap tests use the most recent touch.
		/// </summary>
		Vector2 newCoords,
			resumeButtonPosition, 
			restartButtonPosition,
			exitButtonPosition;

		string resumeButtonText,
			restartButtonText,
			exitButtonText;

		Button resumeButton,
			restartButton,
			exitButton;

		/// <summary>
		/// Index of the button under newCoords: 0 resume, 1 restart, 2 exit. It keeps its old value
		/// when no button is hovered.
		/// </summary>
		int buttonsIndex;
		List<Button> buttons;

		Texture2D blackScreen;
		/// <summary>
		/// 0.75 makes the overlay three-quarters black, so the grayscale scene stays faintly
		/// visible.
		/// </summary>
		float blackScreenOpacity;
		
		#region PauseState(Game1 game1, List<bool> newModList, CelestialObjectsManager newSpaceManager, FieldManager newFieldManager, StoryManager newStoryManager, Song newSong)
		public PauseState(Game1 game1, List<bool> newModList, CelestialObjectsManager newSpaceManager, FieldManager newFieldManager, StoryManager newStoryManager, Song newSong) : base(game1)
		{
			spaceManager = newSpaceManager;
            fieldManager = newFieldManager;
            storyManager = newStoryManager;
			modList = newModList;

			song = newSong;

			blackScreen = contentManager.Load<Texture2D>("Menus/black box");
			blackScreenOpacity = 0.75f;

			resumeButtonText = "[Resume]";
			// Buttons are centred horizontally and stacked at 50%, 60% and 70% of the screen
			// height.
			resumeButtonPosition = new Vector2(_width * 0.5f, _height * 0.5f);
			resumeButton = new Button(resumeButtonPosition, resumeButtonText, true, testFont);

			restartButtonText = "[Restart]";
			restartButtonPosition = new Vector2(_width * 0.5f, _height * 0.6f);
			restartButton = new Button(restartButtonPosition, restartButtonText, true, testFont);

			exitButtonText = "[Exit]";
			exitButtonPosition = new Vector2(_width * 0.5f, _height * 0.7f);
			exitButton = new Button(exitButtonPosition, exitButtonText, true, testFont);

			buttons = new List<Button>() { resumeButton, restartButton, exitButton };

			grayscaleShader = contentManager.Load<Effect>("Effects/GrayscaleShader");
		}
		#endregion

		public override void Update(GameTime gameTime)
		{
			inputTranslator.Update(gameTime);

			foreach (Button button in buttons)
			{
				button.Update(gameTime);
			}

			if (inputTranslator.InputSnapshots.Count > 0)
			{
				inputSnapshots = inputTranslator.InputSnapshots;
				// Only the first snapshot's location is used, scaled by the state manager into
				// game coordinates.
				newCoords = GameStateManager.GetTouchScale(inputSnapshots[0].Loc);
			}

			#region UPDATE_BUTTONS
			if (resumeButton.CheckMouseOver(newCoords))
			{
				buttonsIndex = 0;
			}

			if (restartButton.CheckMouseOver(newCoords))
			{
				buttonsIndex = 1;
			}

			if (exitButton.CheckMouseOver(newCoords))
			{
				buttonsIndex = 2;
			}
			#endregion

			#region CLICK_BUTTONS
			// Each branch re-tests hover against the same newCoords, so the tapped button is the
			// one under the latest touch.
			if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
			{
				#region Resume Button
				if (resumeButton.CheckMouseOver(newCoords))
				{
					// One pop returns control to the state that pushed this pause.
					stateManager.PopGameState();
				}
				#endregion
				#region Restart Button
				if (restartButton.CheckMouseOver(newCoords))
				{
					if (MediaPlayer.State == MediaState.Playing)
					{
						MediaPlayer.Stop();
					}
					// Two pops remove this pause and the state beneath it. The music is stopped
					// first so it does not keep playing afterwards.
					stateManager.PopGameState();
					stateManager.PopGameState();
				}
				#endregion
				#region Exit Button
				if (exitButton.CheckMouseOver(newCoords))
				{
					if (MediaPlayer.State == MediaState.Playing)
					{
						MediaPlayer.Stop();
					}
					stateManager.PopGameState();
					stateManager.PopGameState();
					// After both pops, level select is pushed with the current mod list.
					stateManager.PushGameState(new NewLevelSelectState(game, modList));
				}
				#endregion
			}
			#endregion

			#region HOLD_AND_RELEASE
			foreach (Button button in buttons)
			{
				// A held touch over a button marks it pressed. Nothing in this class clears the
				// flag again.
				if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputTranslator.InputSnapshots)
						&& button.pressed == false && button.CheckMouseOver(newCoords))
				{
					button.pressed = true;
				}
			}
			#endregion
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// The grayscale pass is applied before the shared managers draw the scene.
			grayscaleShader.CurrentTechnique.Passes[0].Apply();
			spaceManager.Draw();

            fieldManager.Draw(spriteBatch, testFont);
            storyManager.Draw(spriteBatch);
			// Ending the batch flushes the scene the caller began drawing. The new batch is begun
			// with no custom effect for the overlay, title and buttons, and is left open for the
			// caller to end.
			spriteBatch.End();

			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp);

			spriteBatch.Draw(blackScreen, new Rectangle(0, 0, _width, _height), Color.Black * blackScreenOpacity);

			// An origin at half the measured width centres the title at 30% of the height, drawn
			// at twice resScale.
			spriteBatch.DrawString(testFont, "Game Paused",
					new Vector2(_width * 0.5f, _height * 0.3f), Color.FloralWhite,
					0, new Vector2(testFont.MeasureString("Game Paused").X * 0.5f, 0),
					2 * resScale, SpriteEffects.None, 0);

			#region BUTTONS_DRAW
			foreach (Button button in buttons)
			{
				button.Draw(spriteBatch);
			}
			#endregion
		}
	}
}
