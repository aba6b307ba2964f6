/*
 * Shows a brief death screen with a scrolling message and skulls, then restarts the same level.
 * The constructor stores everything needed to build a fresh PlayState. Update counts elapsed
 * milliseconds and scrolls the message, with a pause in the middle. From 2800 ms onward it pushes
 * a new PlayState and passes this state to it. A back or tap input pops this state instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class GameOverState : GameState
    {
        PlayState playState;
        int timeOffset;
        /// <summary>
        /// Stored only so they can be passed unchanged into the restarted PlayState.
        /// </summary>
        List<string> gameplayScripts, backgroundScripts, storyScripts;
        Song song;
        int levelIndex;
        List<Skull> skulls; 

        Vector2 deathMessagePosition1, deathMessagePosition2,
            deathMessageScrollSpeed1, deathMessageScrollSpeed2,
            deathMessageOrigin1, deathMessageOrigin2,
            skullPosition, skullSpeed, skullOrigin;

        Texture2D skullSprite;

        float skullRadians, skullRotationSpeed,
        deathMessageScale, msAccumulated, msSinceTextStopped,
        msTextStopThreshold;
        bool skullUp;

        Vector2 newCoords;

        public GameOverState(Game1 game1, int newLevelIndex,
            int newTimeOffset, List<bool> newModList, List<string> newGameplayScripts,
            List<string> newBackgroundScripts, List<string> newStoryScripts,
            Song newSong)
            : base (game1)
        {
            timeOffset = newTimeOffset;
            msAccumulated = 0;
            msSinceTextStopped = 0;
            modList = newModList;
            levelIndex = newLevelIndex;
            gameplayScripts = newGameplayScripts;
            backgroundScripts = newBackgroundScripts;
            storyScripts = newStoryScripts;
            song = newSong;

            // The message starts left of the visible area and moves right at one window width per
            // second.
            deathMessagePosition1 = new Vector2(_width * -0.2f, _height *0.45f);

            deathMessageScrollSpeed1 = new Vector2(_width, 0);
            // The origin is at the text's center, so deathMessagePosition1 marks the middle of the
            // message.
            deathMessageOrigin1 = deathMessageFont.MeasureString("Bless You") / 2f;

            skullSprite = contentManager.Load<Texture2D>("Menus/skull2");
            deathMessageScale = 0.3f * resScale;
            skulls = new List<Skull>();

            Vector2 skullPosition = new Vector2(0, 0);
            // Picks random points in a box extending 30% past each window edge until one lies
            // outside the box extending 10% past each edge. This places the skulls' start point
            // off screen.
            do
            {
                skullPosition = new Vector2(MyMathHelper.RandomFloat(-_width *0.3f, _width * 1.3f), 
                    MyMathHelper.RandomFloat(-_height * 0.3f, _height * 1.3f));
            }
            while (skullPosition.X > -_width * 0.1f && skullPosition.X < _width * 1.1f
                && skullPosition.Y > -_height * 0.1f && skullPosition.Y < _height * 1.1f);

            
            // Adds one more skull than the value RandomInt returns. All of them start from the
            // same point.
            for(int i = MyMathHelper.RandomInt(0,10); i >= 0; i--)
            {
                skulls.Add(new Skull(skullSprite, skullPosition));
            }

        }
        public override void Update(GameTime gameTime)
        {
            inputTranslator.Update(gameTime);
            // The first snapshot's location is rescaled only when there is input this frame.
            // Otherwise newCoords keeps its previous value.
            if(inputTranslator.InputSnapshots.Count > 0)
            {
                inputSnapshots = inputTranslator.InputSnapshots;
                newCoords = GameStateManager.GetTouchScale(inputSnapshots[0].Loc);
            }

            foreach(Skull skull in skulls)
            {
                skull.Update(gameTime);
            }

            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots) ||
                InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
            {
                stateManager.PopGameState();
            }

            msAccumulated += gameTime.ElapsedGameTime.Milliseconds;

            // The message moves except between 720 and 2000 ms. After 720 ms it has moved 0.72 of
            // the width, from -0.2 to about 0.52, near the center. It holds there, then scrolls on
            // after 2000 ms.
            if (msAccumulated < 720 || msAccumulated > 2000)
            {
                deathMessagePosition1 +=
                    (deathMessageScrollSpeed1 * gameTime.ElapsedGameTime.Milliseconds) / 1000;
            }
            // From 2800 ms on, a PlayState is pushed for the same level with the stored settings,
            // scripts and song, and this state passed in.
            if(msAccumulated >= 2800)
            {
                stateManager.PushGameState(new PlayState(game, levelIndex, timeOffset, modList, gameplayScripts,
                  backgroundScripts, storyScripts, song, this));
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach(Skull skull in skulls)
            {
                skull.Draw(spriteBatch);
            }

            spriteBatch.DrawString(deathMessageFont, "Bless You", deathMessagePosition1, Color.Bisque,
                0, deathMessageOrigin1, deathMessageScale,
                SpriteEffects.None, 0);
        }
    }
}
