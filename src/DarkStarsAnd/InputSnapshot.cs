using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // One translated input of a frame, with the touch's location (in window pixels) at that frame.
    class InputSnapshot
    {
        public enum TranslatedInput { Tap, TouchDown, TouchHold, Maw, Back, Pause, Escape, EnterReleased };

        private TranslatedInput input;
        private Vector2 loc;

        public TranslatedInput Input
        {
            get { return input; }
        }

        public Vector2 Loc
        {
            get { return loc; }
        }

        public InputSnapshot(TranslatedInput newInput, Vector2 newLoc)
        {
            input = newInput;
            loc = newLoc;
        }
    }
}
