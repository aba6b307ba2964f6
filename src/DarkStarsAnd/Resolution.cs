using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // The play window that every state draws into (GameStateManager scales it to the real window),
    // and the scale of the art, which was drawn for a play window 480 pixels wide.
    static class Resolution
    {
        private const float artWidth = 480f;

        public static int PlayWindowWidth { get { return 480; } }
        public static int PlayWindowHeight { get { return 800; } }
        public static Vector2 PlayWindowOrigin { get { return Vector2.Zero; } }
        public static Vector2 TargetPlayWindowOrigin { get { return Vector2.Zero; } }

        public static float GetResolutionRatio()
        {
            // The play window is 480 wide, so this is 1 and the art draws at its native size.
            return PlayWindowWidth / artWidth;
        }
    }
}
