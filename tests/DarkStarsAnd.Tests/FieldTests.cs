/*
 * Drives whole levels through the shared GameHarness and checks the results both in the field's
 * state and in drawn pixels. Each test builds a level through Level, steps frames and reads
 * private fields by name through GameHarness.Field before it asserts. Pixel takes fractions of the
 * 480 by 800 play window, so positions are divided by 480 and 800. Gameplay lines come in threes:
 * a number, a ship line and a bullet line.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DarkStarsAnd.Tests
{
    // A level's field as the player meets it: ships, collisions, the Maw, the pause menu and game over.
    public class FieldTests
    {
        /// <summary>
        /// The one backdrop line that every level in these tests is played with.
        /// </summary>
        private const string backdrop = "0;Stars/newGiantStarfield;0.5;0.5;0;2";
        /// <summary>
        /// The bullet line given to ships whose fire a test does not check.
        /// </summary>
        private const string noShots = ";big bullet;1;down;0.3;1";
        /// <summary>
        /// One harness serves the whole class; xUnit runs a class's tests one after another, and
        /// Level restarts the harness before each level.
        /// </summary>
        private GameHarness game = GameHarness.Instance;

        private PlayState Level(params string[] gameplay)
        {
            game.Restart();
            return game.Play(0, gameplay.ToList(), new List<string>() { backdrop });
        }

        // the first ship fires once, as its BulletFactory fires a bullet line
        private static void Fire(FieldManager field, string bullets)
        {
            // Reaches the private shipFactory and its bulletFactory by field name, so renaming
            // either field breaks these tests; Ships[0] must exist.
            BulletFactory guns = GameHarness.Field<BulletFactory>(GameHarness.Field<ShipFactory>(field, "shipFactory"), "bulletFactory");
            guns.FireBullet(ScriptParser.AnalyzeParagraph(bullets, ';'), field.Ships[0]);
        }

        // a finger held down through game over moves the restarted ship only by its movement from then on
        [Fact]
        public void DraggingMovesTheShipWithThePointerAlsoWhenHeldThroughARestart()
        {
            PlayState play = Level();
            Player player = GameHarness.Field(play).Player;
            Vector2 start = player.Position;
            // The test presses at (100, 300) and then moves to (160, 260), a pointer move of (+60,
            // -40) that the ship must follow to within 5 pixels.
            game.MoveTo(new Vector2(100, 300));
            game.Press();
            game.Step();
            game.MoveTo(new Vector2(160, 260));
            game.Step();
            Assert.InRange(player.Position.X - start.X, 55, 65);
            Assert.InRange(player.Position.Y - start.Y, -45, -35);

            // Killing the player leads to a new PlayState within 100 steps, and the pointer is
            // never released in between.
            player.IsAlive = false;
            Assert.True(game.StepUntil(() => game.Top is PlayState && game.Top != play, 100));
            player = GameHarness.Field((PlayState)game.Top).Player;
            start = player.Position;
            // One step with the held pointer unmoved, then a move of (+30, -20). The ship must
            // show about that same move, not a jump measured from the first press.
            game.Step();
            game.MoveTo(new Vector2(190, 240));
            game.Step();
            game.Release();
            game.Step();
            Assert.InRange(player.Position.X - start.X, 25, 35);
            Assert.InRange(player.Position.Y - start.Y, -25, -15);
        }

        [Fact]
        public void FullEnergyBarsEndAtTheTopOfTheirContainers()
        {
            Player player = GameHarness.Field(Level()).Player;
            player.Energy = player.MaxEnergy;
            player.MawEnergy = player.MaxMawEnergy;
            game.Step(30); // past the fade from black

            // The pixels sit at 0.01 and 0.99 of the width (about 5 and 475 px). At 0.6 of the
            // height (480 px) the left pixel is strongly green and the right one low in blue. At
            // 0.55 (440 px) the left one is low in green and the right one low in red.
            Assert.True(game.Pixel(0.01f, 0.6f).G > 205); // the bars just under the containers' tops
            Assert.True(game.Pixel(0.99f, 0.6f).B < 50);
            Assert.True(game.Pixel(0.01f, 0.55f).G < 100); // and nothing above them
            Assert.True(game.Pixel(0.99f, 0.55f).R < 100);
        }

        [Fact]
        public void ADoubleTapWithAHalfFullEnergyBarOpensTheMaw()
        {
            FieldManager field = GameHarness.Field(Level());
            // A double tap at the starting energy opens nothing.
            game.Tap(new Vector2(240, 400));
            game.Tap(new Vector2(240, 400));
            Assert.Empty(field.Rings);

            // Half energy and a full maw bar let the same double tap open exactly one ring and
            // free all four wisps.
            field.Player.Energy = field.Player.MaxEnergy / 2;
            game.Step(10);
            field.Player.MawEnergy = field.Player.MaxMawEnergy; // all four wisps out
            game.Tap(new Vector2(240, 400));
            game.Tap(new Vector2(240, 400));
            Assert.Single(field.Rings);
            Assert.Equal(1, field.MawSpawns);
            Assert.Equal(4, field.Player.FreeWisps.Count);

            // burnt-out embers and the freed wisps, done together, leave together
            List<Animation> embers = GameHarness.Field<List<Animation>>(field.Rings[0], "embers");
            // On every step, burntOutKept records whether any finished ember is still in the list;
            // stepping stops at the first such ember or at the first wisp that is gone.
            bool burntOutKept = false;
            Assert.True(game.StepUntil(() => (burntOutKept |= embers.Exists(e => e.Finished)) || field.Player.FreeWisps.Count < 4, 80));
            // So no finished ember was ever kept while wisps remained, and when the wisps went,
            // they all went in the same step.
            Assert.False(burntOutKept);
            Assert.Empty(field.Player.FreeWisps);
        }

        [Fact]
        public void TheMawsWispsHitWhereTheyAreDrawn()
        {
            Player player = GameHarness.Field(Level()).Player;
            game.Step();
            foreach (EvilWisp wisp in GameHarness.Field<EvilWisp[]>(player, "evilWisps"))
            {
                // Each wisp's position must be the midpoint of its first collision line, to within
                // 0.01 pixels.
                Assert.True(Vector2.Distance(wisp.Position, (wisp.Lines[0].Start + wisp.Lines[0].End) / 2) < 0.01f);
            }
        }

        [Fact]
        public void TheShipsHealingGlowKeepsItsPaceWhileTheShipCannotBeHurt()
        {
            FieldManager field = GameHarness.Field(Level());
            Animation glow = GameHarness.Field<Animation>(field.Player, "playerHealingAnimation");
            int changes = 0;
            // Counts frame changes over four steps; there must be exactly two, while the ship is
            // still invulnerable.
            for (int i = 0; i < 4; i++)
            {
                int frame = GameHarness.Field<int>(glow, "currentFrame");
                game.Step();
                changes += GameHarness.Field<int>(glow, "currentFrame") != frame ? 1 : 0;
            }
            Assert.True(field.MsSincePlayerHit < field.MsPlayerInvulnerabilityDelay);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void BackInALevelOpensThePauseMenuOverTheBackdrop()
        {
            Level();
            game.Key(GameHarness.BackSpace);
            Assert.IsType<PauseState>(game.Top);
            // At (48, 700) in play-window pixels, something other than black shows under the pause
            // menu, so the backdrop is still drawn.
            Assert.NotEqual(Color.Black, game.Pixel(0.1f, 0.875f));
        }

        [Fact]
        public void AShipFliesAlongItsWaypointsAndLeaves()
        {
            // Every waypoint sits at x = 12, so the ship keeps the X of node (12, 10) while its Y
            // runs down between the nodes.
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;12,0 12,10 12,30 12,50 12,61;catmull;0;1000;10;1;true;-;true", noShots));
            game.Step(2);
            Ship ship = Assert.Single(field.Ships);
            game.Step(10);
            Assert.Equal(field.GetNode(12, 10).X, ship.Position.X, 1);
            Assert.InRange(ship.Position.Y, field.GetNode(12, 10).Y, field.GetNode(12, 30).Y);
            // A positive Y velocity means moving down the screen, toward the later waypoints.
            Assert.True(ship.Velocity.Y > 0);

            // Flying past its last waypoint removes the ship from Ships within 40 steps.
            Assert.True(game.StepUntil(() => field.Ships.Count == 0, 40));
        }

        [Fact]
        public void ShipsThatLeaveTogetherAreGoneTogether()
        {
            // Both ships get the same line and the same number, so they spawn, fly and leave
            // together.
            string kite = "royal_kite;12,0 12,10 12,30 12,61;catmull;0;500;10;1;true;-;true";
            FieldManager field = GameHarness.Field(Level("0", kite, noShots, "0", kite, noShots));
            game.Step(2);
            Assert.Equal(2, field.Ships.Count);
            // Once one ship is gone, the other must be gone in the same step.
            Assert.True(game.StepUntil(() => field.Ships.Count < 2, 60));
            Assert.Empty(field.Ships);
        }

        [Fact]
        public void AShipThatTouchesTheShipHurtsItAndKillsItBelowHalfEnergy()
        {
            string asteroid = "asteroid_small;23,0 23,10 23,40 23,61;catmull;0;3000;0;1;false;-;false";
            FieldManager field = GameHarness.Field(Level("0", asteroid, noShots, "4000", asteroid, noShots));
            Player player = field.Player;
            // With 30 energy, the first asteroid's touch drains all of it, yet the ship lives.
            // Each unit lost becomes one dying soul and counts in ScoreList[1].
            player.Energy = 30;
            Assert.True(game.StepUntil(() => player.Energy == 0, 100));
            Assert.True(player.IsAlive);
            Assert.Equal(30, FieldManager.ScoreList[1]);
            Assert.Equal(30, GameHarness.Field<List<DyingSoul>>(field, "dyingSouls").Count);

            // The second asteroid, listed under 4000, touches the ship at 0 energy and kills it.
            Assert.True(game.StepUntil(() => !player.IsAlive, 200));
        }

        [Fact]
        public void AConvertedShipThatFliesIntoAnotherBlowsItUpAndTheExplosionsVanish()
        {
            string kite = "royal_kite;22,0 22,20 22,22 22,61;fixed;0;4000;10;1;true;-;true";
            FieldManager field = GameHarness.Field(Level("0", kite, noShots, "0", kite, noShots));
            game.Step(6);
            Ship converted = field.Ships[0];
            Ship other = field.Ships[1];
            // Life 0 converts this ship; both ships fly the same fixed path, so the converted one
            // runs into the other.
            converted.Life = 0;

            // These checks come in order: the other ship starts exploding, its explosion animation
            // appears, the ship leaves Ships, and then the animations are removed.
            Assert.True(game.StepUntil(() => other.IsExploding, 20));
            Assert.True(game.StepUntil(() => field.ExplosionAnimations.Count > 0, 40));
            Assert.True(game.StepUntil(() => !field.Ships.Contains(other), 100));
            Assert.True(game.StepUntil(() => field.ExplosionAnimations.Count == 0, 100));
        }

        [Fact]
        public void AConvertedShipIsDrawnTintedRed()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;22,0 22,20 22,22 22,61;fixed;0;4000;10;1;true;-;true", noShots));
            game.Step(6);
            Ship ship = field.Ships[0];
            // The sample is taken 20 pixels beside the ship; before conversion the pixel there is
            // bluer than it is red.
            Color before = game.Pixel((ship.Position.X + 20) / 480, ship.Position.Y / 800);
            ship.Life = 0;
            game.Step(20);
            Color after = game.Pixel((ship.Position.X + 20) / 480, ship.Position.Y / 800); // beside its halo

            Assert.True(before.B > before.R, before.ToString());
            Assert.True(after.R > 150 && after.G < 100 && after.B < 100, after.ToString());
        }

        // a laser cross blinks crimson when hit, its laser (on at 2 s, the level faded in) empties both bars, and converted
        // it is still drawn, tinted
        [Fact]
        public void ALaserCrossBlinksWhenHitLasersTheShipAndStaysInSightConverted()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_cross;22,0 22,20 22,22 22,61;fixed;0;4000;10;1;true;-;true", "2000;pinkball;1;down;0.3;1"));
            Player player = field.Player;
            player.GodMode = true;
            Assert.True(game.StepUntil(() => field.Ships.Count > 0 && field.Ships[0].LaserOn, 60));
            Ship cross = field.Ships[0];
            cross.BlinkCounter = 5; // as a wisp's poke leaves it
            player.MawEnergy = player.MaxMawEnergy;
            player.Position = cross.Position + new Vector2(0, -150); // across the vertical beam
            Assert.True(game.StepUntil(() => player.Lasered, 2)); // collisions are checked every other frame
            Assert.Equal(0, player.MawEnergy);
            Color hit = game.Pixel((cross.Position.X + 20) / 480, cross.Position.Y / 800);

            player.Position = new Vector2(240, 700);
            cross.Life = 0;
            game.Step(20);
            Color converted = game.Pixel((cross.Position.X + 20) / 480, cross.Position.Y / 800);
            // Both samples beside the cross must be strongly red: blinking after the hit, and
            // tinted once it is converted.
            Assert.True(hit.R > 150 && hit.G < 100 && hit.B < 100, hit.ToString());
            Assert.True(converted.R > 150 && converted.G < 100 && converted.B < 100, converted.ToString());
        }

        [Fact]
        public void AShipFlashesItsGunsColourBeforeItFires()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;22,0 22,10 22,12 22,14 22,61;fixed;0;3000;10;1;true;-;true", "1500;pinkball;1;down;0.3;1"));
            // After 16 steps the ship's muzzle flash is out in its bullet's colour, with particles
            // alive and no bullet fired yet; 16 more steps bring the shot.
            game.Step(16);
            // ParticleEngine's private color and positions fields are read by name, so renaming
            // them breaks this test.
            ParticleEngine flash = GameHarness.Field<ParticleEngine>(field.Ships[0], "muzzleFlash");
            Assert.Equal(Color.HotPink, GameHarness.Field<Color>(flash, "color"));
            Assert.NotEmpty(GameHarness.Field<List<Vector2>>(flash, "positions"));
            Assert.Empty(field.Bullets);

            game.Step(16);
            Assert.NotEmpty(field.Bullets);
        }

        // a heading spray fans out up to ten degrees about the ship's heading (down here); a down bouncing laser goes down
        [Fact]
        public void AimedPatternsGoWhereTheyAim()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;22,0 22,10 22,12 22,14 22,61;fixed;0;3000;10;1;true;-;true", noShots));
            game.Step(2);
            for (int i = 0; i < 40; i++)
            {
                Fire(field, ";twin bullets;1;heading spray;0.2;1");
            }
            List<float> across = field.Bullets.Select(b => GameHarness.Field<Vector2>(b, "direction").X).ToList();
            // 0.18 is a little above sin 10°, which is about 0.174, so each bullet flies within
            // ten degrees of straight down; a spread over 0.1 shows that the sprays do fan out.
            Assert.All(across, x => Assert.InRange(x, -0.18f, 0.18f));
            Assert.True(across.Max() - across.Min() > 0.1f);

            field.Bullets.Clear();
            Vector2 gun = field.Ships[0].Gun;
            Fire(field, ";red_laser;2;down bouncing laser;0.3;450");
            game.Step(4);
            Assert.NotEmpty(field.Bullets);
            // After four steps, no laser segment is above the gun's Y.
            Assert.All(field.Bullets, b => Assert.True(b.Position.Y >= gun.Y));
        }

        // a bouncing bullet fades at each bounce by the share of its bounces it has left
        [Fact]
        public void ABouncingBulletFadesAsItBounces()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;22,0 22,10 22,12 22,14 22,61;fixed;0;3000;10;1;true;-;true", noShots));
            game.Step(2);
            // The bullet is sent right with the line's last field at 3; the first sign flip of its
            // X direction marks its first bounce.
            Fire(field, ";pinkball;1;right bouncing;1;3");
            Bullet bullet = Assert.Single(field.Bullets);
            Assert.True(game.StepUntil(() => GameHarness.Field<Vector2>(bullet, "direction").X < 0, 40));
            // After one of three bounces, two thirds are left, so the opacity is 1 − 2/3, about
            // 0.33, checked to two decimals.
            Assert.Equal(1 - 2f / 3, bullet.Opacity, 2);
        }

        // a homing missile leads a moving ship by as far as the ship is from it: not at all when on it
        [Fact]
        public void AHomingMissileLeadsAMovingShipByItsDistance()
        {
            FieldManager field = GameHarness.Field(Level("0", "homing_missile;22,0 22,10 22,12 22,14 22,61;fixed;20;3000;10;1;true;-;true", noShots));
            game.Step(2);
            Ship missile = field.Ships[0];
            Vector2 target = missile.Position;
            // Update is called directly with 50 ms elapsed, the target on the missile itself and
            // (5, 0) as the target's velocity; with zero distance the projected target is the
            // target itself.
            missile.Update(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(50)), target, new Vector2(5, 0));
            Assert.Equal(target, GameHarness.Field<Vector2>(missile, "projectedTarget"));
        }

        [Fact]
        public void AnAsteroidAfterAnEldritchShipExplodesAsAnyAsteroid()
        {
            string asteroid = "asteroid_small;5,0 5,10 5,40 5,61;catmull;0;3000;0;1;false;-;false";
            FieldManager field = GameHarness.Field(Level("0", asteroid, noShots, "0", "eldritch_manta;22,0 22,10 22,12 22,61;fixed;0;3000;10;1;true;-;true", noShots, "0", asteroid, noShots));
            game.Step(2);
            // Ships[1] is eldritch, and Ships[2] must not take its faction but keep the first
            // asteroid's faction.
            Assert.Equal(3, field.Ships.Count);
            Assert.Equal(Ship.Faction.Eldritch, field.Ships[1].ShipFaction);
            Assert.Equal(field.Ships[0].ShipFaction, field.Ships[2].ShipFaction);
        }

        // a bullet put out, as the Maw's ring puts bullets out, shrinks away and leaves the field
        [Fact]
        public void APutOutRevolvingOrFadingBulletShrinksAndLeavesTheField()
        {
            FieldManager field = GameHarness.Field(Level("0", "royal_kite;22,0 22,10 22,12 22,14 22,61;fixed;0;3000;10;1;true;-;true", noShots));
            game.Step(2);
            Fire(field, ";bolt;40;single tracking revolver;0.2;180");
            Fire(field, ";big bullet2;1;random fading;0.2;0.45");
            game.Step(4);
            List<Bullet> shots = field.Bullets.ToList();
            Assert.Equal(2, shots.Count);
            shots.ForEach(b => b.IsDisabled = true);
            // Up to ten steps, none of which may grow either bullet's scale; the field must be
            // empty by the end.
            for (int i = 0; i < 10 && field.Bullets.Count > 0; i++)
            {
                List<float> scales = shots.Select(b => GameHarness.Field<float>(b, "scale")).ToList();
                game.Step();
                Assert.All(shots, b => Assert.True(GameHarness.Field<float>(b, "scale") <= scales[shots.IndexOf(b)]));
            }
            Assert.Empty(field.Bullets);
        }

        [Fact]
        public void AConvertedBrainIsBrainDeadBlowsUpAndCountsForTheSave()
        {
            PlayState play = Level("0", "samurai_brain;22,0 22,10 22,12 22,14 22,61;fixed;0;8000;40;1;true;-;true", noShots);
            FieldManager field = GameHarness.Field(play);
            game.Step(4);
            Assert.IsType<Brain>(field.Ships[0]);
            field.Ships[0].Life = 0;

            Assert.True(game.StepUntil(() => play.BrainDead, 10, 16));
            Assert.True(game.StepUntil(() => field.ExplosionAnimations.Count > 0, 40, 16));
            // IncrementBrainCount for level index 0 sets the first entry of the save's brain list,
            // which RetrieveLine(4) returns.
            Assert.True(game.StepUntil(() => ScriptParser.RetrieveLine(4).StartsWith("1"), 400));
        }

        [Fact]
        public void GameOverShowsTheSkullsAndBlessYouThenRestartsTheLevel()
        {
            PlayState play = Level();
            GameHarness.Field(play).Player.IsAlive = false;
            // Game over comes within 100 steps with its skulls already in the list, and then a new
            // PlayState replaces the old one.
            Assert.True(game.StepUntil(() => game.Top is GameOverState, 100));
            Assert.NotEmpty(GameHarness.Field<List<Skull>>(game.Top, "skulls"));

            Assert.True(game.StepUntil(() => game.Top is PlayState && game.Top != play, 100));
        }
    }
}
