/*
 * A beam weapon that emits its beam as a chain of BouncingBullets added to the field's bullet
 * list: a start piece on the first update, middle pieces at a fixed interval, and an end piece
 * once its lifespan runs out, after which it adds nothing. Every piece shares the same position,
 * direction, speed and bounce count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace DarkStarsAnd
{
    class BouncingLaser : LaserCannon
    {

        ////////////////////////
        /// VARIABLES ///
        ////////////////////////



        //Bullet Construction Variables

        int timesToBounce;

        
        
        public BouncingLaser(Player newPlayer, Ship newShip, FieldManager newFieldManager, BulletFactory newBulletFactory, Vector2 newPosition,
           Vector2 newDirection, float newBulletSpeed, float newDiameter, float newOpacity, Texture2D newSegmentSprite, 
           Texture2D newEndSprite, Texture2D newStartSprite, Animation newAnimation, float newMsMaxLifespan) : base(newPlayer, newShip,
            newFieldManager, newBulletFactory, newPosition, newDirection, newBulletSpeed, newDiameter, newOpacity,
            newSegmentSprite, newEndSprite, newStartSprite, newAnimation, newMsMaxLifespan)
        {
            // The diameter argument is reused as the bounce count and truncated, so 3.7 gives 3
            // bounces.
            timesToBounce = (int)newDiameter;
            
        }
        
        public override void Update(GameTime gameTime)
        {
            msSinceFired += gameTime.ElapsedGameTime.Milliseconds;
            msLifespan += gameTime.ElapsedGameTime.Milliseconds;

            if (!firstFired)
            {
                
                fieldManager.Bullets.Add(new BouncingBullet(player, position, bulletDirection, bulletSpeed, timesToBounce, 
                    2.1f, opacity, startSprite, null, graphicsDevice));
                firstFired = true;
            }
            // The end piece takes priority: because of the else, no segment is added in the frame
            // the lifespan runs out, and endFired blocks both branches afterwards.
            if (!endFired && msLifespan >= msMaxLifespan)
            {
                fieldManager.Bullets.Add(new BouncingBullet(player, position, bulletDirection, bulletSpeed, 
                    timesToBounce, 2.1f, opacity, endSprite, null, graphicsDevice));
                endFired = true;
            }
            else if (!endFired && msSinceFired >= msFireDuration)
            {
                fieldManager.Bullets.Add(new BouncingBullet(player, position, bulletDirection, bulletSpeed, 
                    timesToBounce, 2.1f, opacity, segmentSprite, null, graphicsDevice));
                // Resetting to zero rather than subtracting the interval drops any overshoot, so
                // reaching the threshold 20 ms late delays the next segment by 20 ms.
                msSinceFired = 0.0f;
            }

        }

        

    }
}
