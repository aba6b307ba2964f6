using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DarkStarsAnd.Tests
{
    // The rules under the jobs: animation, collision, headings, the level clock and what flies off the field.
    public class RulesTests
    {
        private GameHarness game = GameHarness.Instance;
        private Texture2D sheet = new Texture2D(GameHarness.Instance.Game.GraphicsDevice, 40, 10);

        private static GameTime Ms(int ms)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
        }

        [Fact]
        public void ALoopingAnimationWrapsAndAOneShotOneFinishesAfterItsLastFrame()
        {
            Animation looping = new Animation(Vector2.Zero, sheet, Color.White, new Vector2(4, 1), 100, Vector2.One, 0, 1, true, "middle");
            Animation oneShot = new Animation(Vector2.Zero, sheet, Color.White, new Vector2(4, 1), 100, Vector2.One, 0, 1, false, "bottom middle");
            Assert.Equal(10, oneShot.FrameWidth);
            for (int i = 0; i < 3; i++)
            {
                looping.Update(Ms(100));
                oneShot.Update(Ms(100));
            }
            Assert.False(oneShot.Finished);
            looping.Update(Ms(150));
            oneShot.Update(Ms(150));
            Assert.Equal(0, GameHarness.Field<int>(looping, "currentFrame"));
            Assert.False(looping.Finished);
            Assert.True(oneShot.Finished);
            Assert.Equal(new Vector2(5, 10), GameHarness.Field<Vector2>(oneShot, "origin"));
        }

        [Fact]
        public void LinesCollideOnlyWhereTheyCross()
        {
            Line[] cross = { new Line(0, 0, 10, 10) };
            Assert.True(CollisionManager.LineCollide(cross, new[] { new Line(0, 10, 10, 0) }));
            Assert.False(CollisionManager.LineCollide(cross, new[] { new Line(20, 0, 30, 10), new Line(0, 12, 10, 22) }));
        }

        [Fact]
        public void BoundLinesOutlineTheBoxAndFollowItWhenItMovesAndTurns()
        {
            Rectangle box = new Rectangle(0, 0, 20, 10);
            Line[] lines = CollisionManager.GenerateBoundLines(sheet, box, 4);
            Assert.Equal(new Vector2(20, 0), lines[0].End);
            Assert.Equal(new Vector2(20, 10), lines[1].End);

            CollisionManager.UpdateCollisionLines(lines, 100, 100, MathHelper.PiOver2, 10, 5);
            Assert.Equal(115, lines[0].Start.X, 3);
            Assert.Equal(95, lines[0].Start.Y, 3);
            Assert.True(CollisionManager.LineCollide(lines, new[] { new Line(110, 80, 110, 120) }));
            Assert.False(CollisionManager.LineCollide(lines, new[] { new Line(118, 80, 118, 120) }));

            Line[] grid = CollisionManager.GenerateGrid(sheet, box, 3);
            Assert.Equal(6, grid.Length);
            Assert.True(CollisionManager.LineCollide(grid, new[] { new Line(4, 1, 16, 9) }));
        }

        [Fact]
        public void ATurnedBoxIsBoundedUprightAboutItsCentre()
        {
            Rectangle bounds = CollisionManager.GetBoundsWithRotation(new Rectangle(0, 0, 20, 10), MathHelper.PiOver2);
            Assert.Equal(new Rectangle(5, -5, 10, 20), bounds);
            Assert.True(CollisionManager.Collides(bounds, new Rectangle(14, 14, 5, 5)));
            Assert.False(CollisionManager.Collides(bounds, new Rectangle(16, 0, 5, 5)));
        }

        [Fact]
        public void HeadingsPointDownAtZeroAndJointsTurnWithTheShip()
        {
            float h = 0.7f;
            Assert.Equal(new Vector2(-(float)Math.Sin(h), (float)Math.Cos(h)), MyMathHelper.RadiansToVector2(h));
            Assert.Equal(new Vector2(0, 1), MyMathHelper.RadiansToVector2(0));

            Vector2 joint = new Vector2(0, 10);
            Vector2 gun = MyMathHelper.RevolveAroundPosition(new Vector2(50, 50), joint.Length(), h, (float)Math.Atan2(joint.Y, joint.X));
            Assert.Equal(MyMathHelper.RadiansToVector2(h).X * 10, gun.X, 3);
            Assert.Equal(MyMathHelper.RadiansToVector2(h).Y * 10, gun.Y, 3);

            float up = MyMathHelper.Vector2ToRadians(new Vector2(0, -5));
            Assert.Equal(90, MathHelper.ToDegrees(up), 3);
            Assert.Equal(new Vector2(13, 7), MyMathHelper.RotateAboutOrigin(Ms(16), new Vector2(10, 7), 1, 3, 0));
        }

        [Fact]
        public void RandomIntsIncludeBothEndsAndIdTagsDiffer()
        {
            HashSet<int> seen = new HashSet<int>();
            for (int i = 0; i < 200; i++)
            {
                seen.Add(MyMathHelper.RandomInt(0, 1));
            }
            Assert.Equal(2, seen.Count);
            Assert.NotEqual(MyMathHelper.GenerateIDTag(), MyMathHelper.GenerateIDTag());
        }

        [Fact]
        public void TheLevelClockCountsOnFromItsOffset()
        {
            MyStopwatch clock = new MyStopwatch(3000);
            clock.UpdateElapsedMilliseconds(16);
            clock.UpdateElapsedMilliseconds(17);
            Assert.Equal(3033, clock.GetElapsedMilliseconds());
        }

        [Fact]
        public void ALostSoulDriftsAwayAndIsDoneWhenItsAnimationEnds()
        {
            Animation animation = new Animation(Vector2.Zero, sheet, Color.White, new Vector2(4, 1), 100, Vector2.One, 0, 1, false, "middle");
            DyingSoul soul = new DyingSoul(animation, new Vector2(10, 10), 100, 0, new Vector2(1, 0));
            soul.Update(Ms(200));
            Assert.True(soul.IsActive);
            Assert.Equal(30, GameHarness.Field<Vector2>(soul, "position").X, 3);
            soul.Update(Ms(250));
            Assert.False(soul.IsActive);
        }

        // a soul flies to the ship, faster once within a fifth of the field's width of it
        [Fact]
        public void ASoulSpeedsUpNearTheShip()
        {
            Vector2 start = new Vector2(240, 400);
            Soul near = new Soul(sheet, sheet, start, null);
            Soul far = new Soul(sheet, sheet, start, null);
            near.Update(Ms(100), start + new Vector2(0, 90));
            far.Update(Ms(100), start + new Vector2(0, 300));
            Assert.Equal(48, Vector2.Distance(start, near.Position), 1);
            Assert.Equal(19.2, Vector2.Distance(start, far.Position), 1);
        }

        [Fact]
        public void ASkullLaunchedFromOffTheScreenFliesOntoIt()
        {
            Vector2 start = new Vector2(-200, -300);
            Skull skull = new Skull(sheet, start);
            float before = Vector2.Distance(start, new Vector2(240, 400));
            skull.Update(Ms(500));
            Assert.True(Vector2.Distance(GameHarness.Field<Vector2>(skull, "position"), new Vector2(240, 400)) < before - 40);
        }

        [Fact]
        public void BackdropObjectsAppearByTheClockAndDriftOut()
        {
            MyStopwatch clock = new MyStopwatch(0);
            CelestialObjectsManager space = new CelestialObjectsManager(null, GameServices.GetService<SpriteBatch>(), game.Game.GraphicsDevice, clock,
                game.Game.Content, new List<string>() { "0;Stars/newGiantStarfield;0.5;0.5;0;2", "1000;Planets/dust sprite 1;0.5;0.9;0.5;1" });
            System.Collections.IList objects = GameHarness.Field<System.Collections.IList>(space, "objects");
            space.Update(Ms(16));
            Assert.Equal(1, objects.Count);
            clock.UpdateElapsedMilliseconds(1000);
            space.Update(Ms(16));
            Assert.Equal(2, objects.Count);
            space.Update(Ms(500));
            Assert.Equal(1, objects.Count);
        }
    }
}
