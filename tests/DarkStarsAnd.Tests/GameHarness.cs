using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DarkStarsAnd.Tests
{
    // One game for the whole run, made as Activity1 makes it, stepped frame by frame the way Game1 hands
    // frames on to GameStateManager. The player's mouse and keys come in through the X server (XTest), so
    // they reach the game as a player's do.
    sealed class GameHarness
    {
        /// <summary>
        /// One game and window serve the whole run: tests run one at a time (assembly attribute),
        /// and each test sets up its own state with Restart or Push.
        /// </summary>
        private static GameHarness instance;
        /// <summary>
        /// Game time only ever grows across the run; each Step adds its ms, and Restart does not
        /// set it back.
        /// </summary>
        private TimeSpan total;
        private IntPtr display;
        private object platform;
        private MethodInfo pumpEvents;

        public Game1 Game;
        public GameState FirstState;

        public static GameHarness Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameHarness();
                }
                return instance;
            }
        }

        public GameStateManager StateManager
        {
            get { return GameServices.GetService<GameStateManager>(); }
        }

        public GameState Top
        {
            get { return StateManager.GetState(); }
        }

        private GameHarness()
        {
            // The save is reset before Game1 is made, so the first frame runs on a new player's
            // save.
            ScriptParser.ResetSaveFile();
            // A null name opens the display named by DISPLAY; this connection carries every faked
            // mouse and key event.
            display = XOpenDisplay(IntPtr.Zero);
            Game = new Game1(new Activity1());
            // One frame pushes the game's first state, so FirstState is not read from an empty
            // manager.
            Game.RunOneFrame();
            FirstState = StateManager.GetState();
            // Reaches MonoGame's private Platform field and SdlRunLoop by name; if either is
            // renamed, GetField or GetMethod gives null and every test fails here.
            platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            // shown as Game.Run shows it; a window manager would then give it the keyboard
            SDL_ShowWindow(Game.Window.Handle);
            // The waits give the X server time to act on the show and focus requests before SDL's
            // events are pumped.
            System.Threading.Thread.Sleep(200);
            pumpEvents.Invoke(platform, null);
            SDL_SetWindowInputFocus(Game.Window.Handle);
            System.Threading.Thread.Sleep(100);
            pumpEvents.Invoke(platform, null);
        }

        // back to a new player's save and the main menu (its first-run notice already shown)
        public MainMenuState Restart()
        {
            ScriptParser.ResetSaveFile();
            ScriptParser.CreateSaveFile();
            ScriptParser.ReplaceLine(9, "off");
            // With alone set, every state is popped first, so the menu is the only state.
            return (MainMenuState)Push(new MainMenuState(Game), true);
        }

        public GameState Push(GameState state, bool alone)
        {
            // Without alone, the state goes on top of those already there, as Play needs for the
            // Top it hands to PlayState.
            while (alone && !StateManager.isEmpty())
            {
                StateManager.PopGameState();
            }
            StateManager.PushGameState(state);
            // One step, so the state has updated and drawn once before a test looks at it.
            Step();
            return state;
        }

        // a level as the level select starts it; null scripts are the level's own
        public PlayState Play(int levelIndex, List<string> gameplay = null, List<string> background = null, List<string> story = null)
        {
            // levelIndex counts from zero and the resources from one: index 0 reads
            // level1Gameplay.txt.
            string level = "DarkStarsAnd.Resources.level" + (levelIndex + 1);
            // The default story is eight strings, twice the four that
            // AStoryOfOneDialogueBoxShowsIt shows as one box.
            PlayState play = new PlayState(Game, levelIndex, 0, new List<bool>() { false, false },
                gameplay ?? ScriptParser.ReadFile(level + "Gameplay.txt"),
                background ?? ScriptParser.ReadFile(level + "Background.txt"),
                story ?? new List<string>() { "0", "brain", "a line", "left", "10", "brain", "a line", "left" },
                Game.Content.Load<Song>("Songs/8.NightOfTheCreeps"), Top);
            return (PlayState)Push(play, false);
        }

        public static FieldManager Field(PlayState play)
        {
            return Field<FieldManager>(play, "fieldManager");
        }

        // software GL draws slowly: a long run may draw only some of its frames
        public void Step(int frames = 1, int ms = 50, bool draw = true)
        {
            for (int i = 0; i < frames; i++)
            {
                // Pumping first delivers the XTest input sent since the last frame before Update
                // reads the mouse and keys; FrameworkDispatcher.Update keeps XNA's media playing.
                pumpEvents.Invoke(platform, null);
                FrameworkDispatcher.Update();
                // With the default 50 ms, 20 steps are one second of game time; Step(40, 16) is
                // 640 ms.
                total += TimeSpan.FromMilliseconds(ms);
                StateManager.Update(new GameTime(total, TimeSpan.FromMilliseconds(ms)));
                // Pixel reads the back buffer, so after a step with draw off it still sees the
                // last frame that was drawn.
                if (draw)
                {
                    StateManager.Draw(GameServices.GetService<SpriteBatch>());
                }
            }
        }

        // steps until the condition holds, at most that many frames
        public bool StepUntil(Func<bool> condition, int frames, int ms = 50)
        {
            // The condition is checked before each step, so it can hold with no step taken; the
            // last check follows the last step.
            for (int i = 0; i < frames && !condition(); i++)
            {
                Step(1, ms);
            }
            return condition();
        }

        // the colour on the screen at a share of the window's width and height
        public Color Pixel(float x, float y)
        {
            Color[] pixel = new Color[1];
            GraphicsDevice device = Game.GraphicsDevice;
            // x and y are shares from 0 up to below 1, truncated: 0.5 of a 480-wide viewport is
            // column 240.
            device.GetBackBufferData(new Rectangle((int)(device.Viewport.Width * x), (int)(device.Viewport.Height * y), 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        #region The player's hands
        // a point of the play window, in the window's pixels on the screen
        public void MoveTo(Vector2 playPoint)
        {
            Rectangle window = Game.Window.ClientBounds;
            // Both axes use the width's ratio: with a window twice the play width, (100, 300)
            // lands 200 and 600 pixels into its client area.
            float toWindow = window.Width / (float)Resolution.PlayWindowWidth;
            // Screen -1 is the pointer's current screen; XSync makes the server take the event
            // before the next pump.
            XTestFakeMotionEvent(display, -1, window.X + (int)(playPoint.X * toWindow), window.Y + (int)(playPoint.Y * toWindow), UIntPtr.Zero);
            XSync(display, 0);
        }

        public void Press()
        {
            // Button 1 is the left button; 1 presses it and 0 releases it.
            XTestFakeButtonEvent(display, 1, 1, UIntPtr.Zero);
            XSync(display, 0);
        }

        public void Release()
        {
            XTestFakeButtonEvent(display, 1, 0, UIntPtr.Zero);
            XSync(display, 0);
        }

        /// <summary>
        /// The press and the release fall in separate frames, so the game sees one frame down, then
        /// one up.
        /// </summary>
        public void Tap(Vector2 playPoint)
        {
            MoveTo(playPoint);
            Press();
            Step();
            Release();
            Step();
        }

        /// <summary>
        /// An X keysym; Key turns it into this server's keycode.
        /// </summary>
        public const int BackSpace = 0xff08;

        public void Key(int keysym)
        {
            // A keysym missing from the keyboard map gives keycode 0.
            byte code = XKeysymToKeycode(display, (UIntPtr)keysym);
            XTestFakeKeyEvent(display, code, 1, UIntPtr.Zero);
            XSync(display, 0);
            // Down and up a frame apart, so a check that counts once per press sees exactly one
            // new press.
            Step();
            XTestFakeKeyEvent(display, code, 0, UIntPtr.Zero);
            XSync(display, 0);
            Step();
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_ShowWindow(IntPtr window);
        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_SetWindowInputFocus(IntPtr window);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XSync(IntPtr display, int discard);
        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr display, UIntPtr keysym);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, uint button, int isPress, UIntPtr delay);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, UIntPtr delay);
        #endregion

        /// <summary>
        /// Walks up the base types, because GetField does not return a base class's private fields.
        /// A name found on no type throws NullReferenceException once the walk passes object; a
        /// wrong T throws InvalidCastException.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            FieldInfo field = null;
            while (field == null)
            {
                field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                type = type.BaseType;
            }
            return (T)field.GetValue(owner);
        }
    }
}
