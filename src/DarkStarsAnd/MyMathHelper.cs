using System;
using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // Headings: a heading h points along (-sin h, cos h), so 0 points down the screen (Ship, BulletFactory).
    // Vector2ToRadians measures counterclockwise with y up, the angle that HomingBullet moves by (cos, -sin) of.
    static class MyMathHelper
    {
        private static Random random = new Random();

        // both ends included
        public static int RandomInt(int min, int max)
        {
            return random.Next(min, max + 1);
        }

        public static float RandomFloat(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static float CalculateDistance(Vector2 a, Vector2 b)
        {
            return Vector2.Distance(a, b);
        }

        public static float DegreesToRadians(float degrees)
        {
            return MathHelper.ToRadians(degrees);
        }

        public static Vector2 RadiansToVector2(float radians)
        {
            return new Vector2(-(float)Math.Sin(radians), (float)Math.Cos(radians));
        }

        public static float Vector2ToRadians(Vector2 vector)
        {
            return (float)Math.Atan2(-vector.Y, vector.X);
        }

        // the offset from position of the point at distance, turned by radians from the offset angle
        public static Vector2 RevolveAroundPosition(Vector2 position, float distance, float radians, float offsetRadians)
        {
            return new Vector2((float)Math.Cos(offsetRadians + radians), (float)Math.Sin(offsetRadians + radians)) * distance;
        }

        // the point at radians on the circle of radius about origin
        public static Vector2 RotateAboutOrigin(GameTime gameTime, Vector2 origin, float speed, float radius, float radians)
        {
            return origin + new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians)) * radius;
        }

        public static string GenerateIDTag()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
