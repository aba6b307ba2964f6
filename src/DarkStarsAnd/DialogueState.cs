/*
 * Plays a queued sequence of text boxes as an overlay on the current space and field scene. The
 * caller supplies the queue and the two managers that are drawn underneath. The first Update moves
 * one box into the active list. After that, each tap does one of three things: sets Tapped on the
 * newest box while it is still typing, brings in the next queued box, or pops this state once the
 * queue is empty. At most two boxes stay active, and a header line blinks every 200 ms over a
 * dimmed backdrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class DialogueState : GameState
    {
        /// <summary>
        /// Boxes not yet shown. The queue must hold at least one box when the first Update runs,
        /// because that call dequeues without checking.
        /// </summary>
        Queue<TextBox> boxes;
        Game1 game1;
        FieldManager fieldManager;
        CelestialObjectsManager spaceManager; 
        /// <summary>
        /// Boxes currently updated and drawn, oldest first. Taps act only on the last entry.
        /// </summary>
        List<TextBox> activeBoxes;

        Texture2D blackScreen;
        Vector2 blackPosition, blackOrigin;

        float msSinceBlinked, msBlinkThreshold;
        bool blinkVisible, begun;

        public DialogueState(Game1 newGame1, Queue<TextBox> newBoxes, FieldManager newFieldManager,
            CelestialObjectsManager newSpaceManager)
            :base(newGame1)
        {
            boxes = newBoxes;
            game1 = newGame1;
            fieldManager = newFieldManager;
            spaceManager = newSpaceManager;
            blackScreen = contentManager.Load<Texture2D>("Menus/black box");
            blackPosition = new Vector2(_width * 0.5f, _height * 0.5f);
            blackOrigin = new Vector2(blackScreen.Width * 0.5f, blackScreen.Height * 0.5f);
            activeBoxes = new List<TextBox>();
            begun = false;

            blinkVisible = true;
            msSinceBlinked = 0;
            msBlinkThreshold = 200;
        }
        public override void Update(GameTime gameTime)
        {
            inputTranslator.Update(gameTime);
            msSinceBlinked += gameTime.ElapsedGameTime.Milliseconds;
            if (msSinceBlinked >= msBlinkThreshold)
            {
                // Toggles blinkVisible: the branch taken assigns the opposite value, and that
                // result is assigned back.
                blinkVisible = blinkVisible && true ? blinkVisible = false : blinkVisible = true;
                msSinceBlinked = 0;
            }
            
            // Takes the first box on the first frame. The begun flag keeps it from being dequeued
            // again.
            if(!begun)
            {
                activeBoxes.Add(boxes.Dequeue());
                begun = true;
            }
            foreach(TextBox box in activeBoxes)
            {
                box.Update(gameTime);
            }
            if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Back, inputTranslator.InputSnapshots))
            {
                stateManager.PopGameState();
            }
            if(begun)
            {
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Tap, inputTranslator.InputSnapshots))
                {
                    if (!activeBoxes[activeBoxes.Count - 1].IsDoneTyping)
                    {
                        activeBoxes[activeBoxes.Count - 1].Tapped = true;
                    }
                    else if (boxes.Count > 0 && activeBoxes[activeBoxes.Count - 1].IsDoneTyping)
                    {
                        activeBoxes.Add(boxes.Dequeue());
                        // Keeps only the two newest boxes. With [A, B], adding C makes three
                        // entries, and RemoveAt(0) leaves [B, C].
                        if (activeBoxes.Count > 2)
                        {
                            activeBoxes.RemoveAt(activeBoxes.Count - 3);
                        }
                    }
                    else if (boxes.Count <= 0 && activeBoxes[activeBoxes.Count - 1].IsDoneTyping)
                    {
                        // The last box has finished and nothing is queued, so this tap closes the
                        // dialogue.
                        stateManager.PopGameState();
                    }


                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draw order: the scene beneath, then a 75% opaque black box scaled by 6 * resScale to
            // dim it, then the blinking header and the boxes on top.
            spaceManager.Draw();
            fieldManager.Draw(spriteBatch, testFont);
            spriteBatch.Draw(blackScreen, blackPosition, null, Color.White * 0.75f, 0, blackOrigin,
                6f * resScale, SpriteEffects.None, 0);
            if(blinkVisible)
            {
                spriteBatch.DrawString(testFont, "Intercepting\nTransmission", new Vector2(_width * 0.5f, _height * 0.33f),
                     Color.AliceBlue * 0.8f, 0,
                     new Vector2(testFont.MeasureString("Intercepting\nTransmission").X * 0.5f, 0),
                     1f * resScale, SpriteEffects.None, 0);
            }
            foreach (TextBox box in activeBoxes)
            {
                box.Draw(spriteBatch);
            }
        }

    }
}
