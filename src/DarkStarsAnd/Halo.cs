/*
 * Models a halo that sits on a ship and, once independent, drifts by a fixed velocity while a
 * pulsing ring grows and fades around it. It appears only when converted and after at least one
 * second since construction, and its static sprite is hidden once collected. Collect must run so
 * that the pickup animation exists. Update then advances that animation and marks the halo
 * inactive when it finishes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    class Halo
    {
        //information that only matters when no longer attached to a ship
        Vector2 velocity;
        /// <summary>
        /// Seconds since construction, not since conversion; Draw waits for it to reach 1.
        /// </summary>
        float displayDelay;
        bool velocityCollected;

        Vector2 position;
        Texture2D sprite;
        Texture2D sheet;

        Animation collection;

        float scale;

        float radius;

        bool collected;
        bool active;
        bool converted;
        bool independent;

        string id;

        float resScale;

        //for when the halo is independent
        float pulseScale;
        float pulseMaxScale;
        float pulseOpacity;
        float pulseFadeSpeed;

        public Vector2 Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
            }
        }

        public bool VelocityCollected
        {
            get
            {
                return velocityCollected;
            }
            set
            {
                velocityCollected = value;
            }
        }

        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                radius = value;
            }
        }

        public bool Collected
        {
            get
            {
                return collected;
            }
            set
            {
                collected = value;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public bool Converted
        {
            get
            {
                return converted;
            }
            set
            {
                converted = value;
            }
        }

        public bool Independent
        {
            get
            {
                return independent;
            }
            set
            {
                independent = value;
            }
        }

        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public Halo(Texture2D newSprite, Texture2D newSheet, Vector2 newPosition)
        {
            //information that only matters when no longer attached to a ship
            displayDelay = 0f;

            sheet = newSheet;
            sprite = newSprite;
            resScale = Resolution.GetResolutionRatio();
            scale = resScale;
            radius = sprite.Width * 1.2f * resScale;
            active = true;
            independent = false;
            collected = false;
            converted = false;
            velocityCollected = false;
            velocity = new Vector2(0f, 0f);

            pulseScale = 1 * resScale;
            pulseMaxScale = 2 * resScale;
            pulseOpacity = 1f;
            pulseFadeSpeed = 0.75f;
        }

        /// <summary>
        /// Builds the seven-frame pickup animation at the current position. Until this runs,
        /// collection is null, and Update and Draw skip the pickup entirely.
        /// </summary>
        public void Collect()
        {
            collection = new Animation(position, sheet, Color.White, new Vector2(7, 1), 50, new Vector2(1 * resScale, 1 * resScale), 0, 1, false, "middle");
        }

        public void Update(GameTime gameTime)
        {
            float elapsedSeconds = gameTime.ElapsedGameTime.Milliseconds/1000f;

            displayDelay += elapsedSeconds;

            if (independent)
            {
                //visual growth and fade symbolizing distance
                pulseScale += pulseFadeSpeed * 1.8f * elapsedSeconds;
                pulseOpacity -= pulseFadeSpeed * elapsedSeconds;

                // Opacity falls at 0.75 per second, so a cycle lasts about 1.33 s. Over that time
                // the scale grows by 0.75 × 1.8 × 1.33 = 1.8, and then both values reset.
                if(pulseOpacity <= 0)
                {
                    pulseScale = 1 * resScale;
                    pulseOpacity = 1f;
                }

                // Velocity is added once per Update without scaling by elapsed time, so drift
                // distance per second depends on the frame rate.
                position += velocity;
            }

            // Both checks matter: if Collected is set without calling Collect, collection stays
            // null and the halo never deactivates through this path.
            if(collected && collection != null)
            {
                collection.Update(gameTime);
                if(collection.Finished)
                {
                    active = false;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The static halo is drawn only when converted, at least one second old and not
            // collected; this leaves only the pickup animation visible after collection.
            if ((converted && displayDelay >= 1f) && !collected)
            {
                if(independent)
                {
                    // The pulse copy is drawn first, with fading opacity and growing scale, so the
                    // solid halo drawn next sits on top of it.
                    spriteBatch.Draw(sprite, position, null, Color.White * pulseOpacity, 0f, new Vector2(sprite.Width / 2f, sprite.Height / 2f), pulseScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(sprite, position, null, Color.White, 0f, new Vector2(sprite.Width / 2f, sprite.Height / 2f), scale, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(sprite, position, null, Color.White, 0f, new Vector2(sprite.Width / 2f, sprite.Height / 2f), scale, SpriteEffects.None, 0f);
                }
            }

            if(collected && collection != null)
            {
                collection.Draw(spriteBatch);
            }
        }
    }
}
