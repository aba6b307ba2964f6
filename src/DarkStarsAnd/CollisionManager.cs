using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    static class CollisionManager
    {
        // the box's outline, walked clockwise from its top left corner, in that many straight segments
        public static Line[] GenerateBoundLines(Texture2D sprite, Rectangle box, int segments)
        {
            float perimeter = 2 * (box.Width + box.Height);
            Line[] lines = new Line[segments];
            for (int i = 0; i < segments; i++)
            {
                Vector2 a = PointOnOutline(box, perimeter * i / segments);
                Vector2 b = PointOnOutline(box, perimeter * (i + 1) / segments);
                lines[i] = MakeLine(box, a, b);
            }
            return lines;
        }

        // that many lines across the box each way
        public static Line[] GenerateGrid(Texture2D sprite, Rectangle box, int segments)
        {
            Line[] lines = new Line[segments * 2];
            for (int i = 0; i < segments; i++)
            {
                float t = (i + 0.5f) / segments;
                float y = box.Y + box.Height * t;
                float x = box.X + box.Width * t;
                lines[i * 2] = MakeLine(box, new Vector2(box.Left, y), new Vector2(box.Right, y));
                lines[i * 2 + 1] = MakeLine(box, new Vector2(x, box.Top), new Vector2(x, box.Bottom));
            }
            return lines;
        }

        // places the lines on the box whose top left is (x, y), turned by radians about its centre
        public static void UpdateCollisionLines(Line[] lines, float x, float y, float radians, float halfWidth, float halfHeight)
        {
            Vector2 centre = new Vector2(x + halfWidth, y + halfHeight);
            Matrix rotation = Matrix.CreateRotationZ(radians);
            foreach (Line line in lines)
            {
                line.Start = centre + Vector2.Transform(line.Offset1, rotation);
                line.End = centre + Vector2.Transform(line.Offset2, rotation);
            }
        }

        // some segment of a crosses some segment of b
        public static bool LineCollide(Line[] a, Line[] b)
        {
            foreach (Line p in a)
            {
                foreach (Line q in b)
                {
                    if (Intersect(p.Start, p.End, q.Start, q.End))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool Collides(Rectangle a, Rectangle b)
        {
            return a.Intersects(b);
        }

        // the upright box around the rectangle turned about its centre
        public static Rectangle GetBoundsWithRotation(Rectangle rect, float radians)
        {
            float cos = Math.Abs((float)Math.Cos(radians));
            float sin = Math.Abs((float)Math.Sin(radians));
            float width = rect.Width * cos + rect.Height * sin;
            float height = rect.Width * sin + rect.Height * cos;
            Vector2 centre = new Vector2(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
            return new Rectangle((int)(centre.X - width / 2f), (int)(centre.Y - height / 2f), (int)Math.Ceiling(width), (int)Math.Ceiling(height));
        }

        private static Line MakeLine(Rectangle box, Vector2 a, Vector2 b)
        {
            Vector2 centre = new Vector2(box.X + box.Width / 2f, box.Y + box.Height / 2f);
            Line line = new Line(a.X, a.Y, b.X, b.Y);
            line.Offset1 = a - centre;
            line.Offset2 = b - centre;
            return line;
        }

        private static Vector2 PointOnOutline(Rectangle box, float distance)
        {
            if (distance <= box.Width)
            {
                return new Vector2(box.Left + distance, box.Top);
            }
            distance -= box.Width;
            if (distance <= box.Height)
            {
                return new Vector2(box.Right, box.Top + distance);
            }
            distance -= box.Height;
            if (distance <= box.Width)
            {
                return new Vector2(box.Right - distance, box.Bottom);
            }
            distance -= box.Width;
            return new Vector2(box.Left, box.Bottom - distance);
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        private static bool Intersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            Vector2 r = p2 - p1;
            Vector2 s = q2 - q1;
            float denominator = Cross(r, s);
            if (denominator == 0)
            {
                return false;
            }
            float t = Cross(q1 - p1, s) / denominator;
            float u = Cross(q1 - p1, r) / denominator;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }
    }
}
