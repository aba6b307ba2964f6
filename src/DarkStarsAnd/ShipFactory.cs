/*
 * Builds enemy ships, hazards and boss parts from text scripts and adds them to the field. The
 * constructor loads every sprite once and keeps a single BulletFactory. BuildShip then resets its
 * per-ship working fields and picks a sprite, collision settings, joint and thruster offsets and a
 * faction from the first behavior entry. It constructs a plain Ship or, for the special kinds, a
 * LaserCross, Brain, ProxMine, Missile, HomingMissile or LightningGate. Finally it appends the
 * ship to fieldManager.Ships and gives that newest entry the shared bullet factory and the chosen
 * faction.
 */
using Android.OS;
using Java.IO;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Android.Text.Method;

namespace DarkStarsAnd
{
    /// <summary>
    /// Holds preloaded textures plus working fields (sprite, animation, joints, thrusters,
    /// collision settings, faction) that BuildShip overwrites on each call, so each call describes
    /// only the ship it is currently building.
    /// </summary>
    class ShipFactory
    {
        /// <summary>
        /// BuildShip casts this enum to Ship.Faction by underlying integer value, so Samurai=0,
        /// Eldritch=1, Royal=2, Meat=3 must line up with the members of Ship.Faction in the same
        /// order.
        /// </summary>
        public enum Faction { Samurai, Eldritch, Royal, Meat };

        private Texture2D asteroidBigSprite; //Contains the sprite for the big asteroid
        private Texture2D asteroidLongSprite; //Contains the sprite for the long asteroid
        private Texture2D asteroidSmallSprite; //Contains the sprite for the small asteroid

        /// <summary>
        /// The textures from here down are filled in by the constructor, and BuildShip only copies
        /// one of these references into sprite, so no texture is loaded while ships are being
        /// built.
        /// </summary>
        private Texture2D meatAsteroidSprite;
        private Texture2D holyAsteroidBigSprite;
        private Texture2D holyAsteroidLongSprite;
        private Texture2D holyAsteroidSmallSprite;
        private Texture2D holyMeatAsteroidSprite;
        private Texture2D eldritchCrabSprite;
        private Texture2D eldritchSquidSprite;
        private Texture2D eldritchBrainSprite;
        private Texture2D eldritchGateEmptySprite;
        private Texture2D eldritchGateSprite;
        private Texture2D eldritchMantaSprite;
        private Texture2D eldritchSegmentSprite;
        private Texture2D eldritchPillbugSprite;
        private Texture2D eldritchTurretSprite;

        private Texture2D royalBulletSprite;
        private Texture2D beetleSprite;
        private Texture2D rollcageSprite;
        private Texture2D royalKiteSprite;
        private Texture2D laserCrossSprite;
        private Texture2D royalMoonSprite;
        private Texture2D royalMoonFlipSprite;

        private Texture2D meatBrainShipSprite;
        private Texture2D meatClawSprite;
        private Texture2D meatGiantBoneSprite;
        private Texture2D meatFighterSprite;

        private Texture2D leftBoneSprite;
        private Texture2D rightBoneSprite;
        private Texture2D giantHeadSprite;

        private Texture2D finalBossSprite;
        private Texture2D finalBossTentacleRightSprite;
        private Texture2D finalBossTentacleLeftSprite;
        private Texture2D boneFanSprite;

        private Texture2D angelSprite;
        private Texture2D umpireSprite;
        private Texture2D cruiseMissileSprite;
        private Texture2D missileSheet;
        private Texture2D samuraiTurretSprite;
        private Texture2D emperorMothSprite;
        private Texture2D samuraiBrainShipSprite;
        private Texture2D samuraiBrainLeftSprite;
        private Texture2D samuraiBrainRightSprite;
        private Texture2D samuraiStationSprite;
        private Texture2D samuraiBuzzerSprite;
        private Texture2D stationFanSprite;
        private Texture2D transparentSprite;
        private Texture2D proxMineSprite;
        private Texture2D velociMineSprite;

        /// <summary>
        /// Sprite sheet handed only to HomingMissile as an extra constructor argument.
        /// </summary>
        private Texture2D sparkSprite;

        /// <summary>
        /// Reset to Samurai at the start of every BuildShip, so any case that does not set it, such
        /// as veloci_mine or an unknown key, ends up Samurai.
        /// </summary>
        protected Faction shipFaction;

        private Texture2D sprite; //Contains the texture of the ship
        private Animation animation; //Contains the animation for ships with animated sprites, otherwise null
        /// <summary>
        /// Set from behavior[7], true only when that entry is exactly the lowercase string "true".
        /// </summary>
        private bool sappable;
        private String collisionMode; //Tells the CollisionManager if this ship has an alternate collision shape
        /// <summary>
        /// Most cases set this explicitly; the transparent case and unknown keys leave whatever
        /// value the previous build left (4 before any build, from the constructor).
        /// </summary>
        private int collisionSegments; //Tells the CollisionManager how many individual bodies to make the colliision shape with
        /// <summary>
        /// Replaced with a fresh list at the start of every BuildShip, so the list handed to an
        /// earlier ship is not added to by later builds.
        /// </summary>
        private List<Vector2> joints; //Stores the positions of collision objects
        /// <summary>
        /// Created fresh in each BuildShip; many cases add none, and then the ship receives an
        /// empty list.
        /// </summary>
        private List<Vector2> thrusters; //Stores the positions of animated attachments like the thruster
        private bool specialShip; //Tells us if this ship is really a script placeholder and not one that actually generates like the LaserCross
        /// <summary>
        /// Parsed from behavior[5] with Convert.ToInt32, which throws on text that is not a whole
        /// number.
        /// </summary>
        private int maxLife;
        /// <summary>
        /// Screen scale read once in the constructor; BuildShip multiplies every joint and thruster
        /// offset after the first joint by it and passes it to each ship, but the first joint
        /// (sprite centre) stays in unscaled texture pixels.
        /// </summary>
        protected float resScale;

        /// <summary>
        /// These four references are stored once and passed unchanged into every ship BuildShip
        /// creates.
        /// </summary>
        private ContentManager contentManager;
        private FieldManager fieldManager;
        private Player player;
        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// One instance is created in the constructor and the same instance is given to every ship
        /// this factory builds.
        /// </summary>
        private BulletFactory bulletFactory; //Used to assign a BulletFactory to created Ship objects

        /// <summary>
        /// Stores the shared game objects, sets default working state, then loads every sprite
        /// through the ContentManager; asset names are relative to the content root, and any
        /// missing asset makes the constructor throw before the factory can be used.
        /// </summary>
        public ShipFactory(ContentManager newContentManager, FieldManager newFieldManager, Player newPlayer, GraphicsDevice newGraphicsDevice)
        {
            contentManager = newContentManager;
            fieldManager = newFieldManager;
            player = newPlayer;
            graphicsDevice = newGraphicsDevice;
            // Built from the same field, player and graphics device the ships receive, so bullets
            // and ships act on the same field.
            bulletFactory = new BulletFactory(fieldManager, player, graphicsDevice);

            animation = null;

            // These defaults only matter until the first BuildShip call, which replaces joints and
            // usually overwrites the collision settings.
            joints = new List<Vector2>();
            collisionMode = "grid"; //Defaults to using segmented ship collision
            collisionSegments = 4;

            specialShip = false;

            // Captured once here; if the resolution ratio changes later, ships built afterwards
            // still use this value.
            resScale = Resolution.GetResolutionRatio();

            asteroidBigSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/asteroidBig");
            asteroidLongSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/asteroidLong");
            asteroidSmallSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/asteroidSmall");

            holyAsteroidBigSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/holyAsteroidBig");
            holyAsteroidLongSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/holyAsteroidLong");
            holyAsteroidSmallSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/holyAsteroidSmall");
            holyMeatAsteroidSprite = contentManager.Load<Texture2D>("Ships/Environmental Hazards/meat_asteroid");

            eldritchCrabSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_crab_sprite");
            // The eldritch_gate case uses this texture as its sprite.
            eldritchGateEmptySprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_gate_sprite_3");
            eldritchSquidSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_squid_sprite");
            eldritchMantaSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_manta_sprite");
            eldritchBrainSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_brain_ship_sprite");
            eldritchSegmentSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_segment_sprite");
            eldritchPillbugSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_pillbug_sprite");
            eldritchTurretSprite = contentManager.Load<Texture2D>("Ships/Eldritch/eldritch_turret_sprite");

            beetleSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_beetle_sprite");
            rollcageSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_rollcage_sprite");
            royalKiteSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_kite_sprite");
            royalBulletSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_bullet_sprite");
            laserCrossSprite = contentManager.Load<Texture2D>("Ships/Royal/laser_cross_sprite");
            royalMoonSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_moon_sprite");
            royalMoonFlipSprite = contentManager.Load<Texture2D>("Ships/Royal/royal_moon_flip_sprite");

            meatBrainShipSprite = contentManager.Load<Texture2D>("Ships/Meat/meat_brain_ship_sprite");
            meatClawSprite = contentManager.Load<Texture2D>("Ships/Meat/meat_claw_sprite");
            meatFighterSprite = contentManager.Load<Texture2D>("Ships/Meat/meat_fighter_sprite");
            meatGiantBoneSprite = contentManager.Load<Texture2D>("Ships/Meat/meat_bone_sprite");
            leftBoneSprite = contentManager.Load<Texture2D>("Ships/Meat/left_bone_sprite");
            rightBoneSprite = contentManager.Load<Texture2D>("Ships/Meat/right_bone_sprite");
            giantHeadSprite = contentManager.Load<Texture2D>("Ships/Meat/skull3_sprite");
            finalBossSprite = contentManager.Load<Texture2D>("Ships/Meat/final_boss3_sprite");
            finalBossTentacleRightSprite = contentManager.Load<Texture2D>("Ships/Meat/final_boss_tent_right_sprite");
            finalBossTentacleLeftSprite = contentManager.Load<Texture2D>("Ships/Meat/final_boss_tent_left_sprite");
            boneFanSprite = contentManager.Load<Texture2D>("Ships/Meat/bone_star_sprite");

            angelSprite = contentManager.Load<Texture2D>("Ships/Samurai/angel");
            cruiseMissileSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_missile_sprite");
            missileSheet = contentManager.Load<Texture2D>("Ships/Samurai/missile_exploding_sheet");
            emperorMothSprite = contentManager.Load<Texture2D>("Ships/Samurai/emperor_moth_sprite");
            umpireSprite = contentManager.Load<Texture2D>("Ships/Samurai/umpire_sprite");
            samuraiTurretSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_turret_sprite");
            samuraiBrainShipSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_brain_ship_only");
            samuraiBrainLeftSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_brain_left_arm");
            samuraiBrainRightSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_brain_right_arm");
            samuraiStationSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_space_station_sprite6");
            samuraiBuzzerSprite = contentManager.Load<Texture2D>("Ships/Samurai/samurai_buzzer_sprite");
            stationFanSprite = contentManager.Load<Texture2D>("Ships/Samurai/station_fan_sprite");

            // Used by the transparent case, which sets no collision mode or segment count of its
            // own.
            transparentSprite = contentManager.Load<Texture2D>("Ships/transparent ship");
            velociMineSprite = contentManager.Load<Texture2D>("Ships/veloci_mine_sprite");

            // Passed only to HomingMissile, in addition to its main sprite and animation.
            sparkSprite = contentManager.Load<Texture2D>("Ships/ember_spritesheet_2");
        }

        /// <summary>
        /// Exposes the live working list, not a copy; a value set here is discarded by the next
        /// BuildShip, which assigns a new list first.
        /// </summary>
        public List<Vector2> Joints
        {
            get { return joints; }
            set { joints = value; }
        }

        /// <summary>
        /// Sets sprite and collision settings, then appends each given joint to the current list
        /// instead of replacing it, so joints already present stay in front; a null newJoints
        /// throws on its Count.
        /// </summary>
        private void ShipParameters(Texture2D newSprite, String newCollisionMode, int newCollisionSegments, List<Vector2> newJoints)
        {
            sprite = newSprite;
            collisionMode = newCollisionMode;
            collisionSegments = newCollisionSegments;
            for (int i = 0; i < newJoints.Count; i += 1) { joints.Add(newJoints[i]); }
        }

        /// <summary>
        /// Parses both scripts into lists, resets the working fields, fills them in from the
        /// behavior[0] key, then constructs one ship and appends it to fieldManager.Ships. behavior
        /// needs at least 10 entries, because indices 0 to 7 and 9 are read by position; fewer
        /// throws ArgumentOutOfRangeException. Every key that passes the first switch, known or
        /// not, leads to exactly one added ship.
        /// </summary>
        public void BuildShip(String behaviorScript, String bulletScript)
        {
            bool explodable = false;
            // Both scripts go to ScriptParser.AnalyzeParagraph with ';' as the separator argument;
            // the resulting lists are read by position, and the bullet list is passed whole to the
            // ship.
            List<String> behavior = ScriptParser.AnalyzeParagraph(behaviorScript, ';');
            List<String> bullet = ScriptParser.AnalyzeParagraph(bulletScript, ';'); //Values for creating bullet factory for this ship

            // Reset before the switch so nothing from the previous ship leaks through on these
            // fields; collisionMode and collisionSegments are not reset here.
            sprite = null;
            animation = null;
            shipFaction = Faction.Samurai;
            joints = new List<Vector2>();
            thrusters = new List<Vector2>();
            maxLife = Convert.ToInt32(behavior[5]);
            specialShip = false;
            sappable = (behavior[7] == "true") ? true : false;
            // Same exact-match test as sappable: "True" or "TRUE" give false.
            explodable = (behavior[9] == "true") ? true : false;

            // Each case sets the sprite and collision settings, adds the sprite's centre as the
            // first joint, then adds further offsets scaled by resScale. Example: a 200-pixel-high
            // sprite with resScale 1.5 and factor 0.4 gives a joint at (0, 120). An unknown key
            // matches no case, so sprite stays null and a plain Ship is built with the previous
            // collision settings.
            switch (behavior[0])
            {
                case "asteroid_small": 
                    sprite = asteroidSmallSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    // Texture2D.Width and Height are ints, so this is integer division: a
                    // 101-pixel-wide texture gives a centre x of 50, not 50.5.
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    // A second joint at (0, 0), so these asteroids get two joints with the second
                    // at zero offset.
                    joints.Add(new Vector2(0, 0));
                    break;

                case "asteroid_big": 
                    sprite = asteroidBigSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                case "asteroid_long":  
                    sprite = asteroidLongSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                case "holy_asteroid_small": 
                    sprite = holyAsteroidSmallSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                case "holy_asteroid_big": 
                    sprite = holyAsteroidBigSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                case "holy_asteroid_long":  
                    sprite = holyAsteroidLongSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                // Marked special so the second switch builds a ProxMine with this sprite instead
                // of a plain Ship.
                case "holy_meat_asteroid":
                    specialShip = true;
                    sprite = holyMeatAsteroidSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    break;

                case "eldritch_manta":
                    sprite = eldritchMantaSprite;
                    collisionMode = "bounds";
                    collisionSegments = 14;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    // Offsets are fractions of the unscaled sprite size times resScale: a
                    // 100-pixel-high manta at resScale 2 gets this joint at (0, 20) and its
                    // thruster at (0, -80).
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.1f));
                    // Thruster offsets in this switch use negative y values.
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale*0.4f));
                    shipFaction = Faction.Eldritch;
                    break;
                
                case "eldritch_pillbug":
                    sprite = eldritchPillbugSprite;
                    collisionMode = "grid";
                    collisionSegments = 10;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.4f));
                    shipFaction = Faction.Eldritch;
                    break;

                // Four boss keys (eldritch_brain, royal_moon, final boss, samurai_brain) are
                // special and overwrite behavior[0] with "brain". The second switch then matches
                // "brain" for all of them and builds a Brain, not a plain Ship.
                case "eldritch_brain":
                    specialShip = true;
                    behavior[0] = "brain";
                    sprite = eldritchBrainSprite;
                    collisionMode = "bounds";
                    collisionSegments = 25;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.4f));
                    shipFaction = Faction.Eldritch;
                    break;

                case "eldritch_segment":
                    sprite = eldritchSegmentSprite;
                    collisionMode = "bounds";
                    collisionSegments = 35;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.4f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale*0.4f));
                    shipFaction = Faction.Eldritch;
                    break;

                case "eldritch_crab":
                    sprite = eldritchCrabSprite;
                    collisionMode = "grid";
                    collisionSegments = 25;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    shipFaction = Faction.Eldritch;
                    break;

                // The only case with two joints past the centre and two thrusters set
                // symmetrically at plus and minus 0.45 of the scaled height; it is built as a
                // LightningGate.
                case "eldritch_gate":
                    sprite = eldritchGateEmptySprite;
                    collisionMode = "bounds";
                    collisionSegments = 12;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, -sprite.Height*resScale*0.3f));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.3f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.45f));
                    thrusters.Add(new Vector2(0, sprite.Height * resScale * 0.45f));
                    specialShip = true;
                    shipFaction = Faction.Eldritch;
                    break;

                case "eldritch_squid":
                    sprite = eldritchSquidSprite;
                    collisionMode = "bounds";
                    collisionSegments = 30;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.3f));
                    thrusters.Add(new Vector2(-sprite.Width * resScale * 0.3f, -sprite.Height * resScale * 0.43f));
                    thrusters.Add(new Vector2(sprite.Width * resScale * 0.3f, -sprite.Height * resScale * 0.43f));
                    shipFaction = Faction.Eldritch;
                    break;

                case "eldritch_turret":
                    sprite = eldritchTurretSprite;
                    collisionMode = "grid";
                    collisionSegments = 3;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.45f));
                    shipFaction = Faction.Eldritch;
                    break;

                case "royal_rollcage":
                    sprite = rollcageSprite;
                    collisionMode = "grid";
                    collisionSegments = 9;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.3f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale*0.26f));
                    shipFaction = Faction.Royal;
                    break;

                case "royal_kite":
                    sprite = royalKiteSprite;
                    collisionMode = "bounds";
                    collisionSegments = 8;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.2f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.48f));
                    shipFaction = Faction.Royal;
                    break;

                case "royal_beetle":
                    sprite = beetleSprite;
                    collisionMode = "grid";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.3f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.22f));
                    shipFaction = Faction.Royal;
                    break;

                // Royal bullet, royal cross, giant bone, left and right bone and station fan add
                // only the centre joint, so their joints list has a single entry.
                case "royal_bullet":
                    sprite = royalBulletSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Royal;
                    break;

                // Special: the second switch builds a LaserCross for this key. royal_cross_nil
                // below uses the same sprite but is not special, so it becomes a plain Ship with
                // an extra zero-offset joint.
                case "royal_cross":
                    specialShip = true;
                    sprite = laserCrossSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Royal;
                    break;

                case "royal_cross_nil":
                    sprite = laserCrossSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    shipFaction = Faction.Royal;
                    break;

                case "royal_moon":
                    specialShip = true;
                    behavior[0] = "brain";
                    sprite = royalMoonSprite;
                    collisionMode = "grid";
                    collisionSegments = 25;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(sprite.Width * resScale * -0.2f, sprite.Height * resScale * -0.3f));
                    shipFaction = Faction.Royal;
                    break;

                // Not special and behavior[0] is not rewritten, so the flipped moon is built as a
                // plain Ship while royal_moon becomes a Brain. Its second joint mirrors
                // royal_moon's x factor (+0.2 instead of -0.2).
                case "royal_moon_flip":
                    sprite = royalMoonFlipSprite;
                    collisionMode = "grid";
                    collisionSegments = 25;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(sprite.Width * resScale * 0.2f, sprite.Height * resScale * -0.3f));
                    shipFaction = Faction.Royal;
                    break;

                case "meat_brain":
                    sprite = meatBrainShipSprite;
                    collisionMode = "bounds";
                    collisionSegments = 35;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.35f));
                    shipFaction = Faction.Meat;
                    break;

                case "meat_claw":
                    sprite = meatClawSprite;
                    collisionMode = "grid";
                    collisionSegments = 15;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.1f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.5f));
                    shipFaction = Faction.Meat;
                    break;

                case "meat_giant_bone":
                    sprite = meatGiantBoneSprite;
                    collisionMode = "grid";
                    collisionSegments = 13;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Meat;
                    break;

                case "meat_fighter":
                    sprite = meatFighterSprite;
                    collisionMode = "bounds";
                    collisionSegments = 3;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.35f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.4f));
                    shipFaction = Faction.Meat;
                    break;

                case "left_bone":
                    sprite = leftBoneSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Meat;
                    break;

                case "right_bone":
                    sprite = rightBoneSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Meat;
                    break;

                case "meathead":
                    sprite = giantHeadSprite;
                    collisionMode = "grid";
                    collisionSegments = 11;
                    // Uses float division (2f), so an odd-sized texture keeps its half pixel: 101
                    // wide gives 50.5, whereas the integer form used elsewhere gives 50.
                    joints.Add(new Vector2(sprite.Width / 2f, sprite.Height / 2f));
                    joints.Add(new Vector2(0, -sprite.Height * resScale * 0.3f));
                    shipFaction = Faction.Meat;
                    break;

                case "final boss":
                    specialShip = true;
                    behavior[0] = "brain";
                    sprite = finalBossSprite;
                    collisionMode = "grid";
                    collisionSegments = 20;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.2f));
                    shipFaction = Faction.Meat;
                    break;

                case "right tent":
                    sprite = finalBossTentacleRightSprite;
                    collisionMode = "bounds";
                    collisionSegments = 9;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.2f));
                    shipFaction = Faction.Meat;
                    break;

                case "left tent":
                    sprite = finalBossTentacleLeftSprite;
                    collisionMode = "bounds";
                    collisionSegments = 9;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.2f));
                    shipFaction = Faction.Meat;
                    break;

                case "bone fan":
                    sprite = boneFanSprite;
                    collisionMode = "grid";
                    collisionSegments = 7;
                    joints.Add(new Vector2(sprite.Width / 2f, sprite.Height / 2f));
                    joints.Add(new Vector2(0, 0));
                    shipFaction = Faction.Meat;
                    break;

                case "angel":
                    sprite = angelSprite;
                    collisionMode = "grid";
                    collisionSegments = 10;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.4f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.35f));
                    shipFaction = Faction.Samurai;
                    break;

                case "samurai_brain":
                    specialShip = true;
                    behavior[0] = "brain";
                    sprite = samuraiBrainShipSprite;
                    collisionMode = "grid";
                    collisionSegments = 20;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.3f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.5f));
                    shipFaction = Faction.Samurai;
                    break;

                case "samurai_left":
                    sprite = samuraiBrainLeftSprite;
                    collisionMode = "grid";
                    collisionSegments = 9;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.5f));
                    shipFaction = Faction.Samurai;
                    break;

                case "samurai_right":
                    sprite = samuraiBrainRightSprite;
                    collisionMode = "grid";
                    collisionSegments = 9;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.5f));
                    shipFaction = Faction.Samurai;
                    break;

                // Missile and homing_missile share the same sprite and identical Animation
                // arguments built from missileSheet and scaled by resScale. They differ in
                // collision settings, the thruster the homing variant adds, and the class built in
                // the second switch.
                case "missile": 
                    sprite = cruiseMissileSprite;
                    animation = new Animation(new Vector2(0, 0), missileSheet, Color.White, new Vector2(8, 1), 100, new Vector2(resScale, resScale), 0, 1, false, "middle");
                    collisionMode = "grid";
                    collisionSegments = 2;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    specialShip = true;
                    shipFaction = Faction.Samurai;
                    break;

                case "homing_missile":
                    sprite = cruiseMissileSprite;
                    animation = new Animation(new Vector2(0, 0), missileSheet, Color.White, new Vector2(8, 1), 100, new Vector2(resScale, resScale), 0, 1, false, "middle");
                    collisionMode = "bounds";
                    collisionSegments = 7;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.5f));
                    specialShip = true;
                    shipFaction = Faction.Samurai;
                    break;

                // Moth and umpire add three joints (centre, one below and one above) and two
                // thrusters mirrored across x.
                case "moth": 
                    sprite = emperorMothSprite;
                    collisionMode = "grid";
                    collisionSegments = 20;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.35f));
                    joints.Add(new Vector2(0, sprite.Height * resScale * -0.5f));
                    thrusters.Add(new Vector2(-sprite.Width * resScale*0.13f, -sprite.Height * resScale * 0.33f));
                    thrusters.Add(new Vector2(sprite.Width * resScale * 0.13f, -sprite.Height * resScale * 0.33f));
                    shipFaction = Faction.Samurai;
                    break;

                case "umpire": 
                    sprite = umpireSprite;
                    collisionMode = "grid";
                    collisionSegments = 15;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.28f));
                    joints.Add(new Vector2(0, -sprite.Height * resScale * 0.4f));
                    thrusters.Add(new Vector2(-sprite.Width * resScale * 0.34f, -sprite.Height * resScale * 0.36f));
                    thrusters.Add(new Vector2(sprite.Width * resScale * 0.34f, -sprite.Height * resScale * 0.36f));
                    shipFaction = Faction.Samurai;
                    break;

                case "turret": 
                    sprite = samuraiTurretSprite;
                    collisionMode = "grid";
                    collisionSegments = 3;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.5f));
                    shipFaction = Faction.Samurai;
                    break;

                case "samurai_station": 
                    sprite = samuraiStationSprite;
                    collisionMode = "grid";
                    collisionSegments = 29;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    shipFaction = Faction.Samurai;
                    break;

                case "station fan":
                    sprite = stationFanSprite;
                    collisionMode = "grid";
                    collisionSegments = 11;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    shipFaction = Faction.Samurai;
                    break;

                case "samurai_buzzer":
                    sprite = samuraiBuzzerSprite;
                    collisionMode = "bounds";
                    collisionSegments = 5;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, sprite.Height * resScale * 0.4f));
                    thrusters.Add(new Vector2(0, -sprite.Height * resScale * 0.4f));
                    shipFaction = Faction.Samurai;
                    break;

                // Only sprite, joints and faction are set here, so collisionMode and
                // collisionSegments keep whatever the previous BuildShip left (the constructor's
                // "grid" and 4 if this is the first build).
                case "transparent": 
                    sprite = transparentSprite;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    shipFaction = Faction.Meat;
                    break;

                // Uses the holy meat asteroid texture, not a mine texture of its own, and becomes
                // a ProxMine in the second switch.
                case "prox_mine": 
                    sprite = holyMeatAsteroidSprite;
                    collisionMode = "bounds";
                    collisionSegments = 4;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    specialShip = true;
                    shipFaction = Faction.Meat;
                    break;

                // Sets no faction, so it keeps the Samurai value from the reset at the top. Its
                // "grid" and 2 are not what the ProxMine gets, because that constructor call
                // passes fixed collision values.
                case "veloci_mine":
                    sprite = velociMineSprite;
                    collisionMode = "grid";
                    collisionSegments = 2;
                    joints.Add(new Vector2(sprite.Width / 2, sprite.Height / 2));
                    joints.Add(new Vector2(0, 0));
                    specialShip = true;
                    break;
            }

            // The argument list is the same for every class: behavior entries 1 to 4 and 6 are
            // passed through as strings in that order. Entries 5, 7 and 9 have already been turned
            // into maxLife, sappable and explodable.
            if (!specialShip) { fieldManager.Ships.Add(new Ship(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager,graphicsDevice, contentManager, behavior[1],behavior[2],behavior[3],behavior[4],behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable)); }
            else
            {
                // behavior[0] here may be the rewritten "brain" key from the first switch. Every
                // key that sets specialShip has a matching case below, so a special key always
                // adds one ship.
                switch (behavior[0])
                {
                    case "royal_cross":
                        fieldManager.Ships.Add(new LaserCross(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager, graphicsDevice, contentManager, behavior[1],behavior[2],behavior[3],behavior[4],behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable));
                        break;
                    case "brain":
                        fieldManager.Ships.Add(new Brain(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager, graphicsDevice, contentManager, behavior[1],behavior[2],behavior[3],behavior[4],behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable));
                        break;
                    case "prox_mine":
                    case "veloci_mine":
                    case "holy_meat_asteroid":
                        // Passes fixed "bounds" and 3 instead of the collisionMode and
                        // collisionSegments set above, so prox_mine, veloci_mine and
                        // holy_meat_asteroid all end up with the same collision settings whatever
                        // their case chose.
                        fieldManager.Ships.Add(new ProxMine(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager, graphicsDevice, contentManager, behavior[1], behavior[2], behavior[3], behavior[4], behavior[6], bullet, "bounds", 3, maxLife, sappable, explodable));
                        break;
                    case "missile":
                        fieldManager.Ships.Add(new Missile(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager,graphicsDevice, contentManager, behavior[1],behavior[2],behavior[3],behavior[4],behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable));
                        break;
                    case "homing_missile":
                        // The only constructor call with sparkSprite as an extra argument, right
                        // after the main sprite.
                        fieldManager.Ships.Add(new HomingMissile(player, joints, thrusters, resScale, 1, sprite, sparkSprite, animation, fieldManager, graphicsDevice, contentManager, behavior[1], behavior[2], behavior[3], behavior[4], behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable));
                        break;
                    case "eldritch_gate":
                        fieldManager.Ships.Add(new LightningGate(player, joints, thrusters, resScale, 1, sprite, animation, fieldManager, graphicsDevice, contentManager, behavior[1],behavior[2],behavior[3],behavior[4],behavior[6], bullet, collisionMode, collisionSegments, maxLife, sappable, explodable));
                        break;
                }
            }
            // The new ship is reached as the last element of fieldManager.Ships, which relies on
            // the Add calls above appending to the end; all ships share the one bulletFactory.
            fieldManager.Ships[fieldManager.Ships.Count - 1].GiveBulletFactory(bulletFactory);
            // Converts by numeric value, so a ship built as Faction.Meat (3) receives whatever
            // Ship.Faction member has the value 3.
            fieldManager.Ships[fieldManager.Ships.Count-1].ShipFaction = (Ship.Faction)shipFaction;
        }
    }
}
