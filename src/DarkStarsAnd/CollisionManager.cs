/*
 * Builds collision shapes from line segments and tests them. GenerateBoundLines and GenerateGrid
 * lay segments over a box and, through MakeLine, record each end as an offset from the box's
 * centre. UpdateCollisionLines then turns those fixed offsets and moves them to a new centre, so
 * it can run every frame without the turns adding up. LineCollide checks two such sets for any
 * crossing, while Collides and GetBoundsWithRotation give the cheaper upright-rectangle test.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    static class CollisionManager
    {
        // the box's outline in that many straight segments: with four or more each side is split evenly into
        // a share of them by its length, with fewer the outline is cut into equal runs joined straight
        public static Line[] GenerateBoundLines(Texture2D sprite, Rectangle box, int segments)
        {
            Vector2[] corners = { new Vector2(box.Left, box.Top), new Vector2(box.Right, box.Top), new Vector2(box.Right, box.Bottom), new Vector2(box.Left, box.Bottom) };
            float perimeter = 2 * (box.Width + box.Height);
            Line[] lines = new Line[segments];
            // Example: a 30 by 10 box cut into 2 gives two runs 40 long, from the top-left corner
            // to the bottom-right and back, so both segments lie on the diagonal. With 0 segments
            // the array stays empty.
            if (segments < 4)
            {
                for (int i = 0; i < segments; i++)
                {
                    lines[i] = MakeLine(box, PointOnOutline(corners, perimeter * i / segments), PointOnOutline(corners, perimeter * (i + 1) / segments));
                }
                return lines;
            }
            int[] counts = new int[4];
            for (int side = 0; side < 4; side++)
            {
                counts[side] = 1;
            }
            // Each side starts with one segment. On a 30 by 10 box with 6 segments the top gets
            // the fifth, because it ties with the bottom and only a strictly longer share moves
            // the choice past a lower side. The bottom gets the sixth.
            for (int extra = 4; extra < segments; extra++)
            {
                // the next segment goes to the side whose segments are longest
                int longest = 0;
                for (int side = 1; side < 4; side++)
                {
                    if (Length(corners, side) / counts[side] > Length(corners, longest) / counts[longest])
                    {
                        longest = side;
                    }
                }
                counts[longest]++;
            }
            int n = 0;
            for (int side = 0; side < 4; side++)
            {
                Vector2 a = corners[side];
                Vector2 b = corners[(side + 1) % 4];
                for (int i = 0; i < counts[side]; i++)
                {
                    // Sides are filled top, right, bottom, left, so the array runs clockwise on
                    // screen from the top-left corner.
                    lines[n++] = MakeLine(box, Vector2.Lerp(a, b, i / (float)counts[side]), Vector2.Lerp(a, b, (i + 1) / (float)counts[side]));
                }
            }
            return lines;
        }

        // that many lines across the box each way
        public static Line[] GenerateGrid(Texture2D sprite, Rectangle box, int segments)
        {
            Line[] lines = new Line[segments * 2];
            for (int i = 0; i < segments; i++)
            {
                // Lines sit at cell centres: with 2 segments on a box 100 high, the horizontal
                // lines are 25 and 75 below its top. Even slots hold horizontal lines and odd
                // slots vertical ones.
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
            // Example: a 40 by 20 box turned a quarter turn gives about 20 by 40 around the same
            // centre. All values are rounded to whole pixels.
            return new Rectangle((int)Math.Round(centre.X - width / 2f), (int)Math.Round(centre.Y - height / 2f), (int)Math.Round(width), (int)Math.Round(height));
        }

        private static Line MakeLine(Rectangle box, Vector2 a, Vector2 b)
        {
            Vector2 centre = new Vector2(box.X + box.Width / 2f, box.Y + box.Height / 2f);
            Line line = new Line(a.X, a.Y, b.X, b.Y);
            line.Offset1 = a - centre;
            line.Offset2 = b - centre;
            return line;
        }

        private static float Length(Vector2[] corners, int side)
        {
            return Vector2.Distance(corners[side], corners[(side + 1) % 4]);
        }

        private static Vector2 PointOnOutline(Vector2[] corners, float distance)
        {
            int side = 0;
            // Walks the sides from the top-left corner until the distance falls within one. Side 3
            // takes whatever remains, so the full perimeter lands back on the top-left corner.
            while (side < 3 && distance > Length(corners, side))
            {
                distance -= Length(corners, side);
                side++;
            }
            return Vector2.Lerp(corners[side], corners[(side + 1) % 4], distance / Length(corners, side));
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        private static bool Intersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            Vector2 r = p2 - p1;
            Vector2 s = q2 - q1;
            // A zero cross product means the segments are parallel or collinear, and these count
            // as not crossing even when they overlap.
            float denominator = Cross(r, s);
            if (denominator == 0)
            {
                return false;
            }
            float t = Cross(q1 - p1, s) / denominator;
            float u = Cross(q1 - p1, r) / denominator;
            // t and u are the fractions along p and q at the crossing point. The inclusive bounds
            // make segments that only touch at an end count as crossing.
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }
    }
}
