/*
 * Maps a bullet kind name to a tint by exact, case-sensitive match, and names sharing a case share
 * a colour. Any other name, null included, falls through to white.
 */
using Microsoft.Xna.Framework;

namespace DarkStarsAnd
{
    // The muzzle flash's colour for each bullet kind of BulletFactory.FireBullet.
    static class ColorGetter
    {
        public static Color GetColor(string bulletKind)
        {
            // Spaces count: "blue bolt" matches, but "blue_bolt" gets white.
            switch (bulletKind)
            {
                case "skull":
                case "fire":
                case "fireball":
                    return Color.OrangeRed;
                case "red_laser":
                    return Color.Red;
                case "green_laser":
                case "bolt":
                    return Color.LimeGreen;
                case "blue bolt":
                    return Color.DeepSkyBlue;
                case "twin bullets":
                    return Color.Gold;
                case "pinkball":
                    return Color.HotPink;
                case "box":
                    return Color.Cyan;
                case "eye":
                case "screamer":
                    return Color.MediumPurple;
                default: // "big bullet", "big bullet2"
                    return Color.White;
            }
        }
    }
}
