/*
 * Gives a level's brain its own type of Ship. It adds no state or behaviour, so everything it does
 * comes from Ship, and code can tell it apart from other ships by its type alone.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    // A level's brain ship: PlayState calls "BRAIN DEAD" once it is converted, FieldManager then blows it up.
    class Brain : Ship
    {
        /// <summary>
        /// Hands every argument to Ship's constructor unchanged and in the same order, so any
        /// change to that constructor's parameters has to be matched here.
        /// </summary>
        public Brain(Player newPlayer, List<Vector2> newJoints, List<Vector2> newThrusters, float newScale, float newOpacity, Texture2D newSprite,
            Animation newAnimation, FieldManager newFieldManager, GraphicsDevice newGraphicsDevice, ContentManager newContent,
            string newMoveScript, string newFacingMode, string newRotationSpeed, string newWaypointInterval, string newGun,
            List<string> newBulletScriptList, string newCollisionMode, int newCollisionSegments, int newMaxLife, bool newSappable, bool newExplodable)
            : base(newPlayer, newJoints, newThrusters, newScale, newOpacity, newSprite, newAnimation, newFieldManager, newGraphicsDevice, newContent,
                newMoveScript, newFacingMode, newRotationSpeed, newWaypointInterval, newGun,
                newBulletScriptList, newCollisionMode, newCollisionSegments, newMaxLife, newSappable, newExplodable)
        {
        }
    }
}
