using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // A collision segment; Offset1 and Offset2 hold its ends against the centre of the box it was made for.
    class Line
    {
        public Vector2 Start;
        public Vector2 End;
        public Vector2 Offset1;
        public Vector2 Offset2;

        public Line(float x1, float y1, float x2, float y2)
        {
            Start = new Vector2(x1, y1);
            End = new Vector2(x2, y2);
        }
    }
}
