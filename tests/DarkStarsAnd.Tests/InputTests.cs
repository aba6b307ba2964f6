using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DarkStarsAnd.Tests
{
    public class InputTests
    {
        private GameHarness game = GameHarness.Instance;
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets a new translator, fed only
        /// by Frame.
        /// </summary>
        private InputTranslator translator = new InputTranslator();

        private List<InputSnapshot> Frame(bool mouseDown, int ms = 50, KeyboardState keys = default, GamePadState pad = default)
        {
            // The mouse always stands at (30, 40); only the button and the elapsed time change.
            MouseState mouse = new MouseState(30, 40, 0, mouseDown ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // No touches, and the total time is zero: only the elapsed ms between frames counts.
            translator.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms)), new TouchCollection(new TouchLocation[0]), mouse, keys, pad);
            return translator.InputSnapshots;
        }

        private static bool Has(InputSnapshot.TranslatedInput input, List<InputSnapshot> snapshots)
        {
            return InputTranslator.Contains(input, snapshots);
        }

        // on a screen wider than the game's, the play window is centred and a touch maps into it
        [Fact]
        public void OnAWideScreenATouchMapsIntoTheCentredPlayWindow()
        {
            GraphicsDevice device = game.Game.GraphicsDevice;
            Viewport phone = device.Viewport;
            // The scale comes from the viewport when a manager is made, so one is made at 720 by
            // 720 and another back at the phone's viewport before any assert. 720/800 is 0.9,
            // giving 432 pixels of play width, centred (720 − 432) / 2 = 144 in.
            device.Viewport = new Viewport(0, 0, 720, 720);
            new GameStateManager(game.Game.Content, device, new Activity1());
            Vector2 corner = GameStateManager.GetTouchScale(new Vector2(144, 720));
            device.Viewport = phone;
            new GameStateManager(game.Game.Content, device, new Activity1());
            Assert.Equal(0, corner.X, 1);
            Assert.Equal(800, corner.Y, 1);
        }

        [Fact]
        public void APressStartsHoldsAndEndsInATapAtItsLocation()
        {
            List<InputSnapshot> down = Frame(true);
            Assert.True(Has(InputSnapshot.TranslatedInput.TouchDown, down));
            Assert.Equal(new Vector2(30, 40), down[0].Loc);
            Assert.True(Has(InputSnapshot.TranslatedInput.TouchHold, Frame(true)));
            List<InputSnapshot> up = Frame(false);
            Assert.True(Has(InputSnapshot.TranslatedInput.Tap, up));
            Assert.False(Has(InputSnapshot.TranslatedInput.Maw, up));
            // With the button up and no tap pending, a frame gives no snapshot at all.
            Assert.Empty(Frame(false));
        }

        [Fact]
        public void APressHeldWhenAStateStartsStartsADragThereButEndsInNoTap()
        {
            game.Press();
            game.Step();
            // The translator is made while the game's real button is down.
            translator = new InputTranslator();
            game.Release();
            game.Step();

            Assert.True(Has(InputSnapshot.TranslatedInput.TouchDown, Frame(true)));
            Assert.Empty(Frame(false));
        }

        [Fact]
        public void ASecondTapWithin400MsIsTheMawAndALaterOneIsNot()
        {
            Frame(true);
            Frame(false);
            // The second tap takes 100 + 100 = 200 ms, inside 400; the last one takes 300 + 300 =
            // 600 ms.
            Frame(true, 100);
            Assert.True(Has(InputSnapshot.TranslatedInput.Maw, Frame(false, 100)));

            Frame(true, 300);
            Assert.False(Has(InputSnapshot.TranslatedInput.Maw, Frame(false, 300)));
        }

        [Fact]
        public void BackComesFromThePadsBackButtonOrBackspaceOncePerPress()
        {
            GamePadState back = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.Back), new GamePadDPad());
            Assert.True(Has(InputSnapshot.TranslatedInput.Back, Frame(false, pad: back)));
            // Still held on the next frame gives no second Back: one per press.
            Assert.False(Has(InputSnapshot.TranslatedInput.Back, Frame(false, pad: back)));
            // A frame with nothing pressed, so the backspace below is a new press.
            Frame(false);

            KeyboardState backspace = new KeyboardState(Keys.Back);
            Assert.True(Has(InputSnapshot.TranslatedInput.Back, Frame(false, keys: backspace)));
            Assert.False(Has(InputSnapshot.TranslatedInput.Back, Frame(false, keys: backspace)));
        }

        [Fact]
        public void PauseAndEscapeCountOncePerPressAndEnterWhenReleased()
        {
            List<InputSnapshot> keys = Frame(false, keys: new KeyboardState(Keys.P, Keys.Escape, Keys.Enter));
            Assert.True(Has(InputSnapshot.TranslatedInput.Pause, keys));
            Assert.True(Has(InputSnapshot.TranslatedInput.Escape, keys));
            // Enter counts only on the frame it is let go.
            Assert.False(Has(InputSnapshot.TranslatedInput.EnterReleased, keys));
            List<InputSnapshot> released = Frame(false);
            Assert.True(Has(InputSnapshot.TranslatedInput.EnterReleased, released));
            Assert.False(Has(InputSnapshot.TranslatedInput.Pause, released));
        }
    }
}
