/*
 * Compares each frame's device states with the previous frame's to produce a fresh list of
 * edge-based inputs. Touch or mouse contact yields TouchDown on its first frame and TouchHold
 * after that. Its release yields Tap, plus Maw when the previous tap ended under 400 ms earlier.
 * Keys and the pad's back button give an input only on the frame they change. Each Update replaces
 * the list, so a caller reads it between Updates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DarkStarsAnd
{
    // Turns the touch screen (on the desktop the mouse), the back button and the keyboard into the
    // inputs that the states read; the snapshot at [0] carries the touch's location.
    class InputTranslator
    {
        private const float msDoubleTapLimit = 400f;

        private List<InputSnapshot> inputSnapshots;
        private bool wasTouching;
        private bool heldAtStart;
        private Vector2 loc;
        private float msSinceTap;
        private KeyboardState oldKeyState;
        private GamePadState oldPadState;

        public List<InputSnapshot> InputSnapshots
        {
            get { return inputSnapshots; }
        }

        public InputTranslator()
        {
            // Lets the mouse act as a touch point in TouchPanel, so mouse clicks appear in the
            // touch collection.
            TouchPanel.EnableMouseTouchPoint = true;
            inputSnapshots = new List<InputSnapshot>();
            // Starting at the limit keeps the first tap of a state from counting as a second tap.
            msSinceTap = msDoubleTapLimit;
            // a press already held when a state starts gives a drag start in it, but its release is no tap
            MouseState mouse = Mouse.GetState();
            heldAtStart = TouchPanel.GetState().Count > 0 || mouse.LeftButton == ButtonState.Pressed;
            loc = new Vector2(mouse.X, mouse.Y);
            oldKeyState = Keyboard.GetState();
            oldPadState = GamePad.GetState(PlayerIndex.One);
        }

        public void Update(GameTime gameTime)
        {
            Update(gameTime, TouchPanel.GetState(), Mouse.GetState(), Keyboard.GetState(), GamePad.GetState(PlayerIndex.One));
        }

        internal void Update(GameTime gameTime, TouchCollection touches, MouseState mouse, KeyboardState keyState, GamePadState padState)
        {
            inputSnapshots = new List<InputSnapshot>();
            msSinceTap += gameTime.ElapsedGameTime.Milliseconds;

            bool touching = false;
            foreach (TouchLocation touch in touches)
            {
                if (touch.State != TouchLocationState.Released)
                {
                    touching = true;
                    // The first touch that is not released sets the location. When every touch is
                    // released, the location stays at the last one seen, so a Tap reports where
                    // the finger was on the previous frame.
                    loc = touch.Position;
                    break;
                }
            }
            if (touches.Count == 0 && mouse.LeftButton == ButtonState.Pressed)
            {
                touching = true;
            }
            if (touches.Count == 0)
            {
                loc = new Vector2(mouse.X, mouse.Y);
            }

            if (touching && !wasTouching)
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.TouchDown, loc));
            }
            else if (touching)
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.TouchHold, loc));
            }
            else if (wasTouching && !heldAtStart)
            {
                // No time or distance limit applies, so the end of a long drag also gives a Tap.
                // Example: two releases 300 ms apart give Tap, then Tap and Maw.
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.Tap, loc));
                if (msSinceTap < msDoubleTapLimit)
                {
                    inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.Maw, loc));
                }
                msSinceTap = 0;
            }
            wasTouching = touching;
            // Once a release clears this flag, it stays false for the life of this translator.
            heldAtStart = heldAtStart && touching;

            if ((padState.Buttons.Back == ButtonState.Pressed && oldPadState.Buttons.Back == ButtonState.Released) || Pressed(Keys.Back, keyState))
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.Back, loc));
            }
            if (Pressed(Keys.P, keyState))
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.Pause, loc));
            }
            if (Pressed(Keys.Escape, keyState))
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.Escape, loc));
            }
            if (keyState.IsKeyUp(Keys.Enter) && oldKeyState.IsKeyDown(Keys.Enter))
            {
                inputSnapshots.Add(new InputSnapshot(InputSnapshot.TranslatedInput.EnterReleased, loc));
            }
            // Stored only after every Pressed check, because Pressed compares against the old
            // state.
            oldKeyState = keyState;
            oldPadState = padState;
        }

        private bool Pressed(Keys key, KeyboardState keyState)
        {
            return keyState.IsKeyDown(key) && oldKeyState.IsKeyUp(key);
        }

        public static bool Contains(InputSnapshot.TranslatedInput input, List<InputSnapshot> snapshots)
        {
            // An empty list gives false.
            foreach (InputSnapshot snapshot in snapshots)
            {
                if (snapshot.Input == input)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
