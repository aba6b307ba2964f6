/*
 * Turns one bullet script entry into projectiles and adds them to the field manager's collections.
 * The constructor loads the textures once. FireBullet reads entries 1 to 5 of a string list. A
 * sprite key picks the texture, and for animated homers it also picks the frame layout, looping,
 * turn radius and count. A pattern name then decides how many projectiles spawn from the ship's
 * gun and where they go: fixed angles, the ship's heading, toward the player, or random. Ordinary
 * bullets go to FieldManager.Bullets and lasers go to FieldManager.LaserCannons, and several
 * fields keep their values from one call to the next.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd
{
    class BulletFactory
    {
        /// <summary>
        /// FireBullet chooses among these textures; any field here that the constructor does not
        /// assign keeps its default null.
        /// </summary>
        private Texture2D bubbleSprite, smallWhiteSprite, fireballSprite, flamingSkullSprite;
        private Texture2D whiteLaserSegmentSprite, whiteLaserEndcapSprite, whiteLaserStartcapSprite;
        private Texture2D greenLaserSegmentSprite, greenLaserEndcapSprite, greenLaserStartcapSprite;
        private Texture2D redLaserStartcapSprite, redLaserEndcapSprite, redLaserSegmentSprite;
        private Texture2D fireBulletSprite, twinBulletSprite, bigBulletSprite, bigBullet2Sprite;
        private Texture2D boltSprite, blueBoltSprite, pinkballSprite, boxHomerSprite, screamerSheet;
        /// <summary>
        /// Static so other code can read it through GetExplosionBulletSprite without holding a
        /// factory; it stays null until the first BulletFactory constructor runs, and each later
        /// construction overwrites it.
        /// </summary>
        private static Texture2D explosionBulletSprite;
        private Animation homingAnimation;
        /// <summary>
        /// Frame layout and looping for homing animations; set only by the "box", "eye" and
        /// "screamer" keys and kept across calls, so a homing pattern fired with another key reuses
        /// the last values set, or the defaults if none was ever set.
        /// </summary>
        private Vector2 animationFrames;
        private bool animationLooping;
        public static Texture2D GetExplosionBulletSprite { get { return explosionBulletSprite; } }
        private SoundEffect firingSoundEffect;
        /// <summary>
        /// Static, so one counter is shared by every factory; it grows only through Update.
        /// </summary>
        private static float msSinceFired;
        private float msFiredEffectThreshold;
        /// <summary>
        /// Number of bullets in a "homing circle"; "box" sets 12 and "eye" sets 8. It is kept
        /// between calls and is zero until one of those keys is seen, in which case the ring spawns
        /// nothing.
        /// </summary>
        private int homers;
        /// <summary>
        /// Laser textures are set only by the "red_laser" and "green_laser" keys and are never
        /// reset, so a laser pattern uses the pair chosen by the most recent call that named one;
        /// before any such call they are null.
        /// </summary>
        private Texture2D segSprite, endSprite, startSprite, emberSheet, pulsingWhiteSquareSpritesheet, purplePulsingBulletSheet;
        private Texture2D moonphaseSheet, blinkingBulletSheet, sprite;
        private Color glowColor, bulletColor;
        /// <summary>
        /// Rebuilt for every bouncing bullet, so bullets never share an Animation instance through
        /// this field.
        /// </summary>
        private Animation animation;
        /// <summary>
        /// Scratch values for the current FireBullet call only; they are overwritten before each
        /// use by every pattern that reads them.
        /// </summary>
        private Vector2 vectHeading;
        private float radianHeading, radians;
        /// <summary>
        /// Stored as an int, so fractional angles computed for rings are truncated toward zero.
        /// </summary>
        private int degrees;
        /// <summary>
        /// Incremented once per FireBullet call whatever the pattern, so the rotation of "spinning
        /// circle" rings depends on how many shots this factory has fired in total.
        /// </summary>
        private float spinCounter;
        private ContentManager contentManager;
       
        private FieldManager fieldManager;
        private Player player;
        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// Builds a factory bound to one field manager, player and graphics device, loading its
        /// textures from the shared ContentManager.
        /// </summary>
        public BulletFactory(FieldManager newFieldManager, Player newPlayer, GraphicsDevice newGraphicsDevice)
        {
            // The ContentManager must already be registered with GameServices before any factory
            // is created, since every Load below goes through it.
            contentManager = GameServices.GetService<ContentManager>();
            fieldManager = newFieldManager;
            player = newPlayer;
            graphicsDevice = newGraphicsDevice;

         
            degrees = 0;
            radianHeading = 0;

           
            smallWhiteSprite = contentManager.Load<Texture2D>("Bullets/small_white_sprite");
            twinBulletSprite = contentManager.Load<Texture2D>("Bullets/twin_bullets_sprite");

            greenLaserSegmentSprite = contentManager.Load<Texture2D>("Bullets/green_laser_segment");
            greenLaserEndcapSprite = contentManager.Load<Texture2D>("Bullets/green_laser_endcap");
            greenLaserStartcapSprite = contentManager.Load<Texture2D>("Bullets/green_laser_startcap");

            redLaserSegmentSprite = contentManager.Load<Texture2D>("Bullets/red_laser_segment_sprite");
            redLaserEndcapSprite = contentManager.Load<Texture2D>("Bullets/red_laser_endcap_sprite");
            redLaserStartcapSprite = contentManager.Load<Texture2D>("Bullets/red_laser_startcap_sprite");

            bigBulletSprite = contentManager.Load<Texture2D>("Bullets/big_bullet_sprite");
            bigBullet2Sprite = contentManager.Load<Texture2D>("Bullets/big_bullet2_sprite");
            boltSprite = contentManager.Load<Texture2D>("Bullets/green_bolt");
            blueBoltSprite = contentManager.Load<Texture2D>("Bullets/blueBoltSprite");
            pinkballSprite = contentManager.Load<Texture2D>("Bullets/pinkball");
            fireballSprite = contentManager.Load<Texture2D>("Bullets/fireballSprite");
            fireBulletSprite = contentManager.Load<Texture2D>("Bullets/fire_bullet_sprite");
            flamingSkullSprite = contentManager.Load<Texture2D>("Bullets/flaming_skull_sprite");
            // Also publishes a shared explosion texture; it reuses the already loaded second big
            // bullet texture rather than loading another asset.
            explosionBulletSprite = bigBullet2Sprite;
          
            purplePulsingBulletSheet = contentManager.Load<Texture2D>("Bullets/purple_pulsing_bullet_sheet");
            blinkingBulletSheet = contentManager.Load<Texture2D>("Bullets/homing_bullet_sprite");
            boxHomerSprite = contentManager.Load<Texture2D>("Bullets/homing_bullet2_sprite");
            // Loaded from the Ships folder and handed to FlamingBullet by the "tracking skull"
            // pattern.
            emberSheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet_2");
            screamerSheet = contentManager.Load<Texture2D>("Bullets/screamer_spritesheet");

          

            spinCounter = 0;
        }

        /// <summary>
        /// Static per-frame tick shared by all factories; it only advances the elapsed counter.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // ElapsedGameTime.Milliseconds is the millisecond component of the TimeSpan (0 to
            // 999), not its total, so only the sub-second part of a frame's duration is added.
            msSinceFired += gameTime.ElapsedGameTime.Milliseconds;
        }

        public void FireBullet(List<String> bulletScriptList, Ship ship)
        {
            float pixelWidth = Resolution.PlayWindowWidth;
            // Scales animation sizes and, for some patterns, the speed arguments, so projectiles
            // keep their proportions across resolutions.
            float extraSizeRatio = Resolution.GetResolutionRatio();
            // Incremented before the pattern runs, so the first call sees 1.
            spinCounter++;
            // Default turn radius passed only to HomingBullet; "box" and "eye" lower it to 50, and
            // "screamer" leaves it at 110.
            float turnRadius = 110;

            // Every projectile and animation in this volley starts at the ship's gun position.
            Vector2 gun = ship.Gun;

            // Unit vector for the ship's heading, since sin² + cos² = 1. Heading 0 gives (0, 1),
            // which is straight down because the patterns below treat positive Y as down. A
            // heading of π/2 gives (-1, 0).
            Vector2 direction = new Vector2(-(float)Math.Sin(ship.RadianHeading),
                                                             (float)Math.Cos(ship.RadianHeading));
                
            // Converts the script's fractional speed into pixels; for example 0.01 with an
            // 800-pixel-wide play window gives 8.
            float bulletSpeed = (float)Convert.ToDouble(bulletScriptList[4])*pixelWidth;
            // Its meaning depends on the pattern: ring size for circles, bounce count for bouncing
            // bullets (truncated to int), and an extra constructor value for homing, fading,
            // revolving and laser projectiles.
            float patternParameter = (float)Convert.ToDouble(bulletScriptList[5]);

            // All projectiles here start fully opaque.
            float opacity = 1;

            // Reset on every call so a texture picked by the previous key does not leak into this
            // volley; an unrecognised key therefore fires the small white bullet.
            sprite = smallWhiteSprite;
            // Passed as the projectile's second speed argument in most patterns. Some patterns
            // replace it with a literal or a resolution-scaled value, "spinning circle" also uses
            // it for the ring's rotation, and the revolver patterns turn it into a signed, scaled
            // value.
            float speed = (float)Convert.ToDouble(bulletScriptList[2]);

            // Chooses textures only; laser keys leave sprite untouched and instead set the laser
            // part textures.
            switch (bulletScriptList[1])
            {
                   
                case "skull":
                    sprite = flamingSkullSprite;
                    break;

                case "red_laser":
                    segSprite = redLaserSegmentSprite;
                    endSprite = redLaserEndcapSprite;
                    startSprite = redLaserStartcapSprite;
                    break;

                case "green_laser":
                    segSprite = greenLaserSegmentSprite;
                    endSprite = greenLaserEndcapSprite;
                    startSprite = greenLaserStartcapSprite;
                    break;

                case "bolt":
                    sprite = boltSprite;
                    break;

                case "blue bolt":
                    sprite = blueBoltSprite;
                    break;

                case "fire":
                    sprite = fireBulletSprite;
                    break;
                case "twin bullets":
                    sprite = twinBulletSprite;
                    break;
                case "big bullet":
                    sprite = bigBulletSprite;
                    break;
                case "big bullet2":
                    sprite = bigBullet2Sprite;
                    break;
                case "pinkball":
                    sprite = pinkballSprite;
                    break;
                
                case "fireball":
                    sprite = fireballSprite;
                    break;
                //homers
                case "box":
                    sprite = boxHomerSprite;
                    animationFrames = new Vector2(6, 1);
                    turnRadius = 50;
                    animationLooping = true;
                    homers = 12;
                    break;
                // Animated homer with a 36-by-1 frame sheet that plays once, a turn radius of 50
                // and 8 bullets per ring.
                case "eye":
                    sprite = blinkingBulletSheet;
                    animationFrames = new Vector2(36, 1);
                    turnRadius = 50;
                    animationLooping = false;
                    homers = 8;
                    break;

                // Sets frames and looping but leaves homers and turnRadius as they were; the "down
                // screamer spray" pattern uses its own fixed 8-by-1 layout.
                case "screamer":
                    sprite = screamerSheet;
                    animationFrames = new Vector2(8, 1);
                    animationLooping = true;
                    break;
            }

            // Exact, case-sensitive match on the pattern name; an unknown name falls through every
            // case and spawns nothing.
            switch (bulletScriptList[3])
            {
                case "spinning circle":
                    {
                        // The loop compares an int against a float, so a fractional count rounds
                        // up in effect: 5.5 spawns 6 bullets spaced 360 / 5.5 ≈ 65.45 degrees
                        // apart, leaving a wider gap before 0. Zero or a negative value spawns
                        // none.
                        for (int i = 0; i < patternParameter; i++)
                        {
                            // Example with 7 bullets: i * 51.43 truncates to 0, 51, 102, 154, 205,
                            // 257 and 308 degrees, so the spacing alternates between 51 and 52.
                            degrees = (int)(i * (360f / patternParameter));
                            // Subtracting spinCounter * speed / 12 radians turns the whole ring
                            // further on each call. With speed 1.2 the ring advances 0.1 radian
                            // per call, so on the tenth call it is turned by 1 radian (about 57
                            // degrees). Because Y points down, a decreasing angle turns the ring
                            // counter-clockwise on screen.
                            radians = (float)(degrees * (Math.PI / 180d)) - spinCounter * speed / 12f;
                            vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                            vectHeading.Normalize();


                            // This pattern passes a literal 2 as the second speed argument; the
                            // script speed only drives the rotation above.
                            this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                                bulletSpeed, 2, opacity, sprite, null, this.graphicsDevice));
                        }
                    }
                    break;
                // Same evenly spaced ring as above but fixed: bullet 0 always points right (angle
                // 0) and the script speed is passed through.
                case "circle":
                    {
                        for (int i = 0; i < patternParameter; i++)
                        {
                            degrees = (int)(i * (360f / patternParameter));
                            radians = (float)(degrees * (Math.PI) / 180f);
                            vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                            vectHeading.Normalize();


                            this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                                bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                        }
                    }
                    break;
                // Ring layout as in "circle", but each bullet is drawn by its own looping
                // animation of the selected sheet.
                case "animated circle":
                    {
                        for (int i = 0; i < patternParameter; i++)
                        {

                            degrees = (int)(i * (360f / patternParameter));
                            radians = (float)(degrees * (Math.PI) / 180f);
                            vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                            vectHeading.Normalize();


                            // The bullet's base texture is the fireball. The Animation uses the
                            // selected sheet as 8-by-1 frames scaled by the resolution ratio, and
                            // each bullet gets its own random value from 0 to 10 as the seventh
                            // argument.
                            this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                                bulletSpeed, speed, opacity, fireballSprite,
                                new Animation(gun, sprite, Color.White, new Vector2(8, 1), 70,
                                    new Vector2(1f*extraSizeRatio, 1f*extraSizeRatio),
                                    MyMathHelper.RandomFloat(0, 10f), 1f, true, "middle"), this.graphicsDevice));
                        }
                    }
                    break;



                // The ring size comes from homers, set by the sprite key, not from the pattern
                // parameter; the pattern parameter and turnRadius go to each HomingBullet instead.
                case "homing circle":
                    {
                        for (int i = 0; i < homers; i++)
                        {
                            // Integer division, so 12 homers sit 30 degrees apart and 8 sit 45
                            // degrees apart.
                            degrees = i * (360 / homers);
                            radians = (float)(degrees * (Math.PI) / 180f);
                            vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                            vectHeading.Normalize();

                            // A fresh Animation per bullet, built from the frame layout and
                            // looping left by the last homer key, so bullets do not share playback
                            // state.
                            homingAnimation = new Animation(gun, sprite, Color.White, animationFrames,
                                70,
                                new Vector2(1, 1) * extraSizeRatio, 0f, 1f, animationLooping, "middle");

                          
                                // Opacity is a literal 1 and the base texture is the fireball; the
                                // animation supplies the visible sheet.
                                this.fieldManager.Bullets.Add(
                                    new HomingBullet(this.player, gun, vectHeading, bulletSpeed, speed,
                                        1, fireballSprite, homingAnimation,
                                        this.graphicsDevice, patternParameter, turnRadius));
                        }
                    }
                    break;
                // One homing bullet launched roughly perpendicular to the line toward the player
                // rather than straight at them.
                case "homing spray":
                    {
                        // Atan2(-v.X, v.Y) equals the angle of v minus 90 degrees, so degrees = 90
                        // points exactly along v. The 85 to 95 range therefore jitters the shot
                        // about five degrees either way; this same construction recurs in every
                        // spray pattern below. In this case, though, v is the gun-to-player
                        // vector. Example: v = (0, 1) gives Atan2(0, 1) = 0, and degrees 90 gives
                        // (cos 90°, sin 90°) = (0, 1).
                        degrees = MyMathHelper.RandomInt(85, 95);
                        vectHeading = this.player.Position - gun;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        homingAnimation = new Animation(gun, sprite, Color.White, animationFrames,
                            70,
                            new Vector2(1, 1) * extraSizeRatio, 0f, 1f, animationLooping, "middle");

                       

                            // The second speed argument here is 1 scaled by the resolution ratio
                            // instead of the script speed.
                            this.fieldManager.Bullets.Add(new HomingBullet(this.player, gun, vectHeading,
                                bulletSpeed, 1*extraSizeRatio, opacity, fireballSprite, homingAnimation,
                                this.graphicsDevice, patternParameter, turnRadius));
                    }
                    break;
                case "down":
                    {
                        // Range 89 to 91 around straight down (0, 1), so the shot wobbles by at
                        // most about one degree.
                        degrees = MyMathHelper.RandomInt(89, 91);
                        vectHeading = new Vector2(0, 1);
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                case "down screamer spray":
                    {
                        // Range 45 to 135 around straight down gives up to about 45 degrees of
                        // spread either side.
                        degrees = MyMathHelper.RandomInt(45, 135);
                        vectHeading = new Vector2(0, 1);
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        // Speed is recomputed from entry 4 exactly as bulletSpeed was. The
                        // selected sheet is animated as 8-by-1 frames over a fireball base, with a
                        // fixed second speed argument of 1 scaled by the resolution ratio.
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            (float)Convert.ToDouble(bulletScriptList[4])* pixelWidth, 1f * extraSizeRatio,
                            opacity, fireballSprite,
                                new Animation(gun, sprite, Color.White, new Vector2(8, 1), 70,
                                    new Vector2(1f*extraSizeRatio, 1f*extraSizeRatio), 
                                    MyMathHelper.RandomFloat(0, 10f), 1f, true, "middle"), this.graphicsDevice)); 
                    }
                    break;
                case "down spray":
                    {
                        // Range 78 to 102 around straight down: about twelve degrees of spread
                        // either side.
                        degrees = MyMathHelper.RandomInt(78, 102);
                        vectHeading = new Vector2(0, 1);
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed,
                            opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                // (0, -1) is straight up, so its Atan2 term is π and degrees 90 again points along
                // it.
                case "up spray":
                    {
                        // Range 70 to 110: about twenty degrees of spread either side of straight
                        // up.
                        degrees = MyMathHelper.RandomInt(70, 110);
                        vectHeading = new Vector2(0, -1);
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                case "up":
                    {
                        // Range 85 to 95: a near-straight upward shot with about five degrees of
                        // jitter.
                        degrees = MyMathHelper.RandomInt(85, 95);
                        vectHeading = new Vector2(0, -1);
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                    
                // Aimed straight at the player's position at the moment of firing.
                case "tracking skull":
                    {
                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        // FlamingBullet also receives the ember sheet, the fireball texture and
                        // the field manager.
                        this.fieldManager.Bullets.Add(new FlamingBullet(this.player, gun, vectHeading, 
                           bulletSpeed, speed, opacity, sprite, emberSheet, fireballSprite, null, this.graphicsDevice,
                           this.fieldManager));
                    }
                    break;

                // Same aim as "tracking skull" but spawns a plain Bullet with the selected sprite.
                case "tracking":
                    {
                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                case "tracking spray":
                    {
                        // About ten degrees of jitter either side of the line to the player.
                        degrees = MyMathHelper.RandomInt(85, 95);
                        vectHeading = this.player.Position - gun;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                case "triple heading":
                    {

                        direction.Normalize();
                        // The arguments are swapped relative to the usual Atan2(y, x) so that (sin
                        // r, cos r) rebuilds the same vector. For the ship heading h, direction
                        // (-sin h, cos h) gives r = -h.
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        // 0.2 radian is about 11.5 degrees. With h = 0 the flanks come out near
                        // (-0.199, 0.980) and (0.199, 0.980).
                        radianHeading -= .2f;
                        Vector2 tripFront = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        tripFront.Normalize();

                        // Flank shots fly at 95% of the centre shot's speed, so the volley leaves
                        // in a slight arrow shape.
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, tripFront,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));


                        direction.Normalize();
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        radianHeading += .2f;
                        Vector2 trip2 = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        trip2.Normalize();
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, trip2,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));

                        direction.Normalize();

                        // The centre shot follows the ship's heading at full speed and is added
                        // last.
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, direction,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));

                    }
                    break;
                // Adds the outer pair at ±0.4 radian (about 23 degrees) and 87% speed, the inner
                // pair at ±0.2 radian and 95%, then the centre shot at full speed. The angles are
                // built the same way as in "triple heading".
                case "five heading":
                    {

                        direction.Normalize();
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        radianHeading -= .4f;
                        Vector2 trip = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        trip.Normalize();

                        fieldManager.Bullets.Add(new Bullet(this.player, gun, trip,
                            bulletSpeed*.87f, speed, opacity, sprite, null, this.graphicsDevice));

                        direction.Normalize();
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        radianHeading -= .2f;
                        Vector2 tripFront = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        tripFront.Normalize();

                        fieldManager.Bullets.Add(new Bullet(this.player, gun, tripFront,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));


                        direction.Normalize();
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        radianHeading += .2f;
                        Vector2 trip2 = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        trip2.Normalize();
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, trip2,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));

                        direction.Normalize();
                        radianHeading = (float)Math.Atan2(direction.X, direction.Y);
                        radianHeading += .4f;
                        Vector2 trip22 = new Vector2((float)Math.Sin(radianHeading),
                                                         (float)Math.Cos(radianHeading));
                        trip22.Normalize();
                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, trip22,
                            bulletSpeed*.87f, speed, opacity, sprite, null, this.graphicsDevice));

                        direction.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, direction,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));

                    }
                    break;


                // A single shot along the ship's heading, already unit length.
                case "heading":
                    {
                        direction.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, direction,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));

                    }
                    break;

                case "heading spray":
                    {
                        // About ten degrees of jitter either side of the ship's heading.
                        degrees = MyMathHelper.RandomInt(80, 100);
                        vectHeading = direction;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        this.fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                // The laser points along the ship's heading. The cannon is added to LaserCannons
                // and receives the ship, the field manager, this factory and the pattern
                // parameter.
                case "heading laser":
                    {
                        vectHeading.Normalize();
                        // Uses the laser textures left by the last laser key; they are null if
                        // none has been seen.
                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, direction,
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;
                // The cannon fires straight down regardless of the ship's heading.
                case "down laser":
                    {
                        vectHeading = new Vector2(0, 1);
                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, new Vector2(0,1),
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;
                // The cannon fires straight up regardless of the ship's heading.
                case "up laser":
                    {
                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, new Vector2(0, -1),
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;

                // Any whole-degree direction; cos and sin already give a unit vector, so no
                // normalisation step is needed.
                case "random":
                    {
                        degrees = MyMathHelper.RandomInt(0, 360);
                        radians = (float)(degrees * (Math.PI / 180d));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));



                        fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));


                    }
                    break;
                // Same random direction as "random", but a FadingBullet takes the pattern
                // parameter before bulletSpeed.
                case "random fading":
                    {
                        degrees = MyMathHelper.RandomInt(0, 360);
                        radians = (float)(degrees * (Math.PI / 180d));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));



                        fieldManager.Bullets.Add(new FadingBullet(this.player, gun, vectHeading, patternParameter,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));


                    }
                    break;
                // A laser cannon pointed in a random whole-degree direction.
                case "random laser":
                    {
                        degrees = MyMathHelper.RandomInt(0, 360);
                        radians = (float)(degrees * (Math.PI / 180d));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));

                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, vectHeading, bulletSpeed, speed, opacity, segSprite, endSprite, startSprite,
                            null, patternParameter));

                    }
                    break;
                // Three shots aimed at the player: the centre at full speed and two flanks at ±0.3
                // radian and 95% speed.
                case "triple tracking":
                    {
                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        // This uses the same swapped-Atan2 and (sin, cos) pairing as the heading
                        // patterns. With the player directly below the gun, the aim is (0, 1), r =
                        // 0, and the flanks come out near (-0.296, 0.955) and (0.296, 0.955).
                        radianHeading = (float)Math.Atan2(vectHeading.X, vectHeading.Y);
                        radianHeading -= .3f;
                        Vector2 trip = new Vector2((float)Math.Sin(radianHeading), (float)Math.Cos(radianHeading));
                        trip.Normalize();

                        fieldManager.Bullets.Add(new Bullet(this.player, gun, trip,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));

                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();
                        radianHeading = (float)Math.Atan2(vectHeading.X, vectHeading.Y);
                        radianHeading += .3f;
                        Vector2 trip2 = new Vector2((float)Math.Sin(radianHeading), (float)Math.Cos(radianHeading));
                        trip2.Normalize();
                        fieldManager.Bullets.Add(new Bullet(this.player, gun, trip2,
                            bulletSpeed*.95f, speed, opacity, sprite, null, this.graphicsDevice));

                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        fieldManager.Bullets.Add(new Bullet(this.player, gun, vectHeading,
                            bulletSpeed, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                // Fires along +X. The pattern parameter is cast to int for BouncingBullet, so 3.9
                // becomes 3.
                case "right bouncing":
                    {
                        animation = new Animation(gun, purplePulsingBulletSheet, Color.White,
                            new Vector2(6, 1),
                            70, new Vector2(1 * extraSizeRatio, 1 * extraSizeRatio), 
                            0f, 1f, true, "middle");

                        // The pink ball is the base texture, and the pulsing purple sheet (6-by-1
                        // frames, looping) is the visible animation.
                        fieldManager.Bullets.Add(new BouncingBullet(this.player, gun, new Vector2(1, 0),
                            bulletSpeed, (int)patternParameter, speed, opacity, pinkballSprite, animation, this.graphicsDevice));
                    }
                    break;
                case "left bouncing":
                    {
                        animation = new Animation(gun, purplePulsingBulletSheet, Color.White,
                            new Vector2(6, 1),
                            70, new Vector2(1 * extraSizeRatio, 1 * extraSizeRatio), 
                            0f, 1f, true, "middle");

                        fieldManager.Bullets.Add(new BouncingBullet(this.player, gun, new Vector2(-1, 0),
                            bulletSpeed, (int)patternParameter, speed, opacity, pinkballSprite, animation, this.graphicsDevice));
                    }
                    break;

                // Same as the other bouncing patterns, but the starting direction is straight
                // down.
                case "down bouncing":
                    {
                        animation = new Animation(gun, purplePulsingBulletSheet, Color.White,
                            new Vector2(6, 1),
                            70, new Vector2(1 * extraSizeRatio, 1 * extraSizeRatio), 
                            0f, 1f, true, "middle");


                        fieldManager.Bullets.Add(new BouncingBullet(this.player, gun, new Vector2(0, 1),
                            bulletSpeed, (int)patternParameter, speed, opacity, pinkballSprite, animation, this.graphicsDevice));
                    }
                    break;
                case "up bouncing":
                    {
                        animation = new Animation(gun, purplePulsingBulletSheet, Color.White,
                            new Vector2(6, 1),
                            70, new Vector2(1 * extraSizeRatio, 1 * extraSizeRatio), 
                            0f, 1f, true, "middle");

                        fieldManager.Bullets.Add(new BouncingBullet(this.player, gun, new Vector2(0, -1),
                            bulletSpeed, (int)patternParameter, speed, opacity, pinkballSprite, animation, this.graphicsDevice));
                    }
                    break;

                // Five upward shots spread by X offsets. The vectors are not normalised here;
                // (0.3, -1) has length about 1.044.
                case "up five split":
                    {

                        // Outer shots lean about 16.7 degrees from vertical (atan 0.3) at 87%
                        // speed. The inner pair leans about 8.5 degrees (atan 0.15) at 95%.
                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(-.3f, -1),
                            bulletSpeed * .87f, speed, opacity, sprite, null, this.graphicsDevice));

                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(-.15f, -1),
                            bulletSpeed * .95f, speed, opacity, sprite, null, this.graphicsDevice));


                        // Unlike the heading patterns, the centre shot here is at 98% of
                        // bulletSpeed rather than full speed.
                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(0, -1),
                            bulletSpeed * .98f, speed, opacity, sprite, null, this.graphicsDevice));

                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(.15f, -1),
                            bulletSpeed * .95f, speed, opacity, sprite, null, this.graphicsDevice));


                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(.3f, -1),
                            bulletSpeed * .87f, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                // Wider than the upward split: the inner pair leans about 11.3 degrees (atan 0.2)
                // and the outer pair about 21.8 degrees (atan 0.4). The same 87/95/98 speed
                // scaling applies.
                case "down five split":
                    {

                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(-.4f, 1),
                            bulletSpeed * .87f, speed, opacity, sprite, null, this.graphicsDevice));

                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(-.2f, 1),
                            bulletSpeed * .95f, speed, opacity, sprite, null, this.graphicsDevice));


                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(0, 1),
                            bulletSpeed * .98f, speed, opacity, sprite, null, this.graphicsDevice));

                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(.2f, 1),
                            bulletSpeed * .95f, speed, opacity, sprite, null, this.graphicsDevice));


                        fieldManager.Bullets.Add(new Bullet(this.player,
                            gun, new Vector2(.4f, 1),
                            bulletSpeed * .87f, speed, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                case "tracking bouncing spray":
                    {
                        // About fifteen degrees of spread either side of the line to the player,
                        // using the spray construction.
                        degrees = MyMathHelper.RandomInt(75, 105);
                        vectHeading = this.player.Position - gun;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();


                        animation = new Animation(gun, purplePulsingBulletSheet, Color.White,
                            new Vector2(6, 1),
                            70, new Vector2(1 * extraSizeRatio, 1 * extraSizeRatio), 
                            0f, 1f, true, "middle");

                        // Starts with the same pink ball base and a fresh pulsing animation as the
                        // axis-aligned bouncing patterns, but along the jittered aim.
                        fieldManager.Bullets.Add(new BouncingBullet(this.player, gun, vectHeading,
                            bulletSpeed, (int)patternParameter, speed, opacity, pinkballSprite, animation, this.graphicsDevice));
                    }
                    break;
                case "tracking bouncing laser":
                    {
                        // About twenty degrees of spread either side of the line to the player.
                        degrees = MyMathHelper.RandomInt(70, 110);
                        vectHeading = this.player.Position - gun;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();

                        // A BouncingLaser goes into LaserCannons with the same arguments a
                        // LaserCannon takes.
                        fieldManager.LaserCannons.Add(new BouncingLaser(this.player, ship, fieldManager, this,
                            gun, vectHeading, bulletSpeed, speed, opacity, segSprite, endSprite, startSprite,
                            null, patternParameter));
                    }
                    break;

                case "heading bouncing laser":
                    {

                        // A bouncing laser that follows the ship's heading.
                        fieldManager.LaserCannons.Add(new BouncingLaser(this.player, ship, fieldManager, this,
                            gun, direction, bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null,
                            patternParameter));
                    }
                    break;
                case "down bouncing laser":
                    {


                        // A bouncing laser that fires straight down.
                        fieldManager.LaserCannons.Add(new BouncingLaser(this.player, ship, fieldManager, this,
                            gun, new Vector2(0, 1),
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;
                // A laser cannon aimed straight at the player.
                case "tracking laser":
                    {
                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();
                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, vectHeading,
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;

                case "tracking laser spray":
                    {
                        // About five degrees of jitter either side of the line to the player.
                        degrees = MyMathHelper.RandomInt(85, 95);
                        vectHeading = this.player.Position - gun;
                        radians = (float)(degrees * (Math.PI / 180d) + Math.Atan2(-vectHeading.X, vectHeading.Y));
                        vectHeading = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
                        vectHeading.Normalize();
                        fieldManager.LaserCannons.Add(new LaserCannon(this.player, ship, fieldManager, this,
                            gun, vectHeading,
                            bulletSpeed, speed, opacity, segSprite, endSprite, startSprite, null, patternParameter));
                    }
                    break;


                // Two RevolvingBullets share the same aim but get opposite signs on their first
                // speed argument. For example, speed 4 with a resolution ratio of 1.5 gives +3 and
                // -3.
                case "double tracking revolver":
                    {

                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        // Argument order differs from Bullet: the signed, scaled value and the
                        // pattern parameter come before bulletSpeed, and a literal 2 follows it.
                        fieldManager.Bullets.Add(new RevolvingBullet(player, gun, vectHeading,
                            speed * .5f * extraSizeRatio, patternParameter, 
                            bulletSpeed, 2, opacity, sprite, null, this.graphicsDevice));

                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();
                        fieldManager.Bullets.Add(new RevolvingBullet(player, gun, vectHeading,
                            -speed * .5f * extraSizeRatio, patternParameter, 
                            bulletSpeed, 2, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
                // One RevolvingBullet with the positive signed value only.
                case "single tracking revolver":
                    {

                        vectHeading = this.player.Position - gun;
                        vectHeading.Normalize();

                        fieldManager.Bullets.Add(new RevolvingBullet(player, gun, vectHeading,
                            speed * .5f * extraSizeRatio, patternParameter, 
                            bulletSpeed, 2, opacity, sprite, null, this.graphicsDevice));
                    }
                    break;
            }
        }
    }
}
