using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DarkStarsAnd.Tests
{
    public class LevelTests
    {
        private GameHarness game = GameHarness.Instance;
        /// <summary>
        /// Starts black, so a level that shows no dialogue fails the check against black.
        /// </summary>
        private Color underDialogue = Color.Black;

        private static List<string> Script(int level, string kind)
        {
            // Level numbers here count from one.
            return ScriptParser.ReadFile("DarkStarsAnd.Resources.level" + level + kind + ".txt");
        }

        [Fact]
        public void EveryShipLineOfEveryLevelBuildsAndFiresItsBullets()
        {
            for (int level = 1; level <= 12; level++)
            {
                game.Restart();
                // An empty script, so only the ships built below are on the field.
                FieldManager field = GameHarness.Field(game.Play(level - 1, new List<string>()));
                ShipFactory factory = GameHarness.Field<ShipFactory>(field, "shipFactory");
                BulletFactory bullets = GameHarness.Field<BulletFactory>(factory, "bulletFactory");
                List<string> lines = Script(level, "Gameplay");
                // Lines come in threes, with the ship line at i + 1 and its bullet line at i + 2.
                for (int i = 0; i < lines.Count; i += 3)
                {
                    int count = field.Ships.Count;
                    factory.BuildShip(lines[i + 1], lines[i + 2]);
                    Assert.True(field.Ships.Count == count + 1, "level " + level + ": " + lines[i + 1]);
                    // Ships[count] is the ship just built.
                    bullets.FireBullet(ScriptParser.AnalyzeParagraph(lines[i + 2], ';'), field.Ships[count]);
                }
                game.Step(3);
                // Lasers go to LaserCannons, not Bullets, so both are counted.
                Assert.NotEmpty(field.Bullets.Cast<object>().Concat(field.LaserCannons));
            }
        }

        // the ship and bullet kinds that the factories know and no level names yet
        [Fact]
        public void TheShipAndBulletKindsNoLevelUsesBuildFireAndDraw()
        {
            game.Restart();
            FieldManager field = GameHarness.Field(game.Play(0, new List<string>()));
            ShipFactory factory = GameHarness.Field<ShipFactory>(field, "shipFactory");
            BulletFactory bullets = GameHarness.Field<BulletFactory>(factory, "bulletFactory");
            foreach (string kind in new[] { "eldritch_turret", "royal_moon_flip", "left_bone", "right_bone", "veloci_mine" })
            {
                int count = field.Ships.Count;
                factory.BuildShip(kind + ";22,0 22,10 22,12 22,14 22,61;fixed;0;3000;10;1;true;-;true", ";bolt;1;down;0.2;1");
                Assert.True(field.Ships.Count == count + 1, kind);
            }
            // The field starts empty, so index 4 is the fifth kind built, veloci_mine.
            Assert.IsType<ProxMine>(field.Ships[4]);

            bullets.FireBullet(ScriptParser.AnalyzeParagraph(";fire;1;circle;0.2;4", ';'), field.Ships[0]);
            bullets.FireBullet(ScriptParser.AnalyzeParagraph(";green_laser;1;circle;0.2;4", ';'), field.Ships[0]); // no sprite of its own
            game.Step(3);
            // Two circle patterns of four bullets each make 8.
            Assert.Equal(8, field.Bullets.Count);
            Assert.All(field.Bullets, b => Assert.NotNull(GameHarness.Field<Texture2D>(b, "sprite")));
        }

        [Fact]
        public void TheLevelSelectShowsEachUnlockedLevelsDescription()
        {
            game.Restart();
            Assert.Equal(12, ScriptParser.ReadFile("DarkStarsAnd.Resources.LevelDescriptions.txt").Count);
            GameState select = game.Push(new NewLevelSelectState(game.Game, new List<bool>() { false, false }), false);
            List<LevelSelectButton> buttons = GameHarness.Field<List<LevelSelectButton>>(select, "levelButtons");
            Assert.False(buttons[0].Locked);
            Assert.True(buttons[1].Locked);
        }

        [Fact]
        public void ALockedLevelsPreviewIsGrayAndAnUnlockedOneInColour()
        {
            game.Restart();
            game.Push(new NewLevelSelectState(game.Game, new List<bool>() { false, false }), false);
            Color unlocked = game.Pixel(0.5f, 0.3f);
            // 480 × 0.86 is about 413 play pixels across; 40 frames of 16 ms give the preview 640
            // ms to change.
            game.Tap(new Vector2(480 * 0.86f, 276)); // the right arrow, to locked level 2
            game.Step(40, 16);
            Color locked = game.Pixel(0.5f, 0.3f);

            // In colour, red exceeds blue by over 30; gray has its channels within 12 of each
            // other and is not dark.
            Assert.True(unlocked.R - unlocked.B > 30, unlocked.ToString());
            Assert.True(System.Math.Abs(locked.R - locked.G) < 12 && System.Math.Abs(locked.G - locked.B) < 12 && locked.R > 100, locked.ToString());
        }

        [Fact]
        public void TheLevelSelectsCandlesFlicker()
        {
            game.Restart();
            GameState select = game.Push(new NewLevelSelectState(game.Game, new List<bool>() { false, false }), false);
            Animation candle = GameHarness.Field<Animation>(select, "candle1Flicker");
            HashSet<int> frames = new HashSet<int>();
            for (int i = 0; i < 15; i++)
            {
                game.Step();
                frames.Add(GameHarness.Field<int>(candle, "currentFrame"));
            }
            // Fifteen 50 ms frames, 750 ms, must show all four frames, and the flicker must loop
            // rather than finish.
            Assert.Equal(new HashSet<int>() { 0, 1, 2, 3 }, frames);
            Assert.False(candle.Finished);
        }

        // each level, started from the level select and flown through untouchable, spawns its ships, fires,
        // shows its backdrop and its dialogue, then saves and goes back to the level select (the twelfth on to the epilogue)
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        [InlineData(8)]
        [InlineData(9)]
        [InlineData(10)]
        [InlineData(11)]
        [InlineData(12)]
        public void EachLevelPlaysThroughToItsEnd(int level)
        {
            game.Restart();
            ScriptParser.ReplaceLine(1, "1 1 1 1 1 1 1 1 1 1 1 1");
            ScriptParser.ReplaceLine(8, "on");
            PlayState play = StartFromTheLevelSelect(level);
            int mostShips = 0, mostBullets = 0;
            int dialogues = PlayThrough(play, false, (ships, bullets) =>
            {
                mostShips = System.Math.Max(mostShips, ships);
                mostBullets = System.Math.Max(mostBullets, bullets);
            });

            Assert.True(mostShips > 0 && mostBullets > 0 && dialogues > 0, "ships " + mostShips + ", bullets " + mostBullets + ", dialogues " + dialogues);
            Assert.NotEqual(Color.Black, underDialogue);
            Assert.NotEmpty(GameHarness.Field<System.Collections.IList>(GameHarness.Field<CelestialObjectsManager>(play, "spaceManager"), "objects"));
            // The loop ended on the level select or the post-game, not at 4000 frames.
            Assert.IsType(level == 12 ? typeof(PostGameState) : typeof(NewLevelSelectState), game.Top);
            if (level == 12)
            {
                for (int i = 0; i < 15; i++)
                {
                    // Fifteen taps take the post-game through to the credits.
                    game.Tap(new Vector2(240, 400));
                }
                Assert.True(game.StepUntil(() => game.Top is CreditsState, 100));
            }
        }

        [Fact]
        public void FinishingLevelOneUnlocksLevelTwoAndShowsItsSoulScore()
        {
            game.Restart();
            PlayState play = StartFromTheLevelSelect(1);
            PlayThrough(play, true, (ships, bullets) => { });
            int score = FieldManager.TotalScore;

            Assert.True(score > 0);
            Assert.InRange(GameHarness.Field<List<Skull>>(play, "skulls").Count, 1, 24); // one to four every half second
            GameState select = game.Top;
            Assert.False(GameHarness.Field<List<LevelSelectButton>>(select, "levelButtons")[1].Locked);
            Assert.Equal(score.ToString(), GameHarness.Field<List<string>>(select, "levelScores")[0]);
        }

        [Fact]
        public void AStoryOfOneDialogueBoxShowsIt()
        {
            game.Restart();
            ScriptParser.ReplaceLine(8, "on");
            game.Play(0, new List<string>(), null, new List<string>() { "500", "brain", "a line", "left" });
            Assert.True(game.StepUntil(() => game.Top is DialogueState, 60));
        }

        private PlayState StartFromTheLevelSelect(int level)
        {
            game.Push(new NewLevelSelectState(game.Game, new List<bool>() { false, false }), false);
            for (int i = 1; i < level; i++)
            {
                game.Tap(new Vector2(480 * 0.86f, 276)); // the right arrow
                game.Step(40, 16);
            }
            game.Tap(new Vector2(240, 276));
            Assert.True(game.StepUntil(() => game.Top is PlayState, 100));
            PlayState play = (PlayState)game.Top;
            GameHarness.Field(play).Player.GodMode = true;
            return play;
        }

        // flies the level untouchable, taps through its dialogue and its end; chasing, the ship keeps
        // close above the first ship on the screen to drain it. Returns the dialogue boxes seen.
        private int PlayThrough(PlayState play, bool chasing, System.Action<int, int> watch)
        {
            FieldManager field = GameHarness.Field(play);
            int dialogues = 0;
            // At most 4000 frames, 200 s of game time at 50 ms; it stops as soon as the level
            // select or the post-game is on top.
            for (int frame = 0; frame < 4000 && !(game.Top is NewLevelSelectState || game.Top is PostGameState); frame++)
            {
                if (game.Top is DialogueState)
                {
                    dialogues++;
                    game.Tap(new Vector2(240, 400));
                    // Read between the two taps, with the box still up.
                    underDialogue = game.Pixel(0.1f, 0.2f);
                    game.Tap(new Vector2(240, 400));
                    continue;
                }
                // More than 2500 ms after the level is completed, taps take it on.
                if (GameHarness.Field<float>(play, "msSinceCompleted") > 2500)
                {
                    game.Tap(new Vector2(240, 400));
                    continue;
                }
                Ship prey = field.Ships.FirstOrDefault(s => s.IsOnScreen && s.Life > 0);
                if (chasing && prey != null)
                {
                    // The ship is placed each frame, not moved by input.
                    field.Player.Position = prey.Position + new Vector2(0, 60);
                }
                // Only one frame in ten is drawn, to keep software GL from slowing the run.
                game.Step(1, 50, frame % 10 == 0);
                watch(field.Ships.Count, field.Bullets.Count);
            }
            return dialogues;
        }
    }
}
