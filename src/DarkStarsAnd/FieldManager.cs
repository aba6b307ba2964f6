/*
 * Runs the play field: it owns the player, every enemy ship, bullet, soul, halo, ring of fire and
 * effect animation, and it advances and draws them each frame. The constructor loads textures and
 * sounds, resets the static score counters and turns a flat list of script strings into timed
 * spawn queues. Update moves everything, builds ships when the stopwatch passes each queued time
 * and prunes inactive objects. On every second frame it then settles collisions, sapping,
 * conversion, player damage and pickups, and finally plays the player's death effects.
 * ExplodeShip, DamageShip, DamagePlayer and SapShip are the shared results those checks trigger,
 * and Draw layers the same lists onto a SpriteBatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkStarsAnd
{
    /// <summary>
    /// Holds one instance's gameplay lists plus static score counters; the constructor resets the
    /// statics, so building a new FieldManager starts a fresh score for every reader of TotalScore
    /// and ScoreList.
    /// </summary>
    class FieldManager
    {
        #region Declarations
        /// <summary>
        /// Size of the debug grid in nodes; with tileLength at one fortieth of the play height the
        /// grid is 46 by 62 tiles, starting ten tiles up and left of the play window origin.
        /// </summary>
        int horizNodes = 46, vertNodes = 62;
        readonly int _width;
        readonly int _height;
        readonly Vector2 playWindowOrigin;
        readonly int tileLength;
        /// <summary>
        /// When true, Draw paints every grid node as a red dot; it starts false and changes only
        /// through GridOn.
        /// </summary>
        bool gridOn;


        /// <summary>
        /// Resolution ratio from Resolution.GetResolutionRatio, used to scale sprite sizes, radii
        /// and animation scales so distances match the current screen.
        /// </summary>
        readonly float resScale;

        GameState state;

        readonly SamplerState customSamplerState;
        readonly GraphicsDevice graphicsDevice;
        readonly ContentManager contentManager;
        readonly ShipFactory shipFactory;
        Player player;
        readonly MyStopwatch stopWatch;

        /// <summary>
        /// Gameplay switches read by index: when entry 0 is true SapShip does nothing, and when
        /// entry 1 is true proximity sapping runs twice and every ExplodeShip call also fires six
        /// bullets; both entries must exist before the first Update.
        /// </summary>
        readonly List<bool> modList;

        int mawSpawns;

        readonly SoundEffect explosionEffect;
        readonly SoundEffect spearPokeEffect;

        /// <summary>
        /// Live object lists; Update advances each one and removes entries once IsActive (Active
        /// for halos) is false, walking backward so RemoveAt never skips an element.
        /// </summary>
        List<RingOfFire> rings;
        List<Ship> ships;
        readonly List<Ship> activeShips;

        List<Bullet> bullets;
        List<HomingBullet> homers;
        public List<LaserCannon> laserCannons;
        List<Halo> halos;

        /// <summary>
        /// World positions for the debug grid, indexed [column, row]; filled once in the
        /// constructor and read by Draw and GetNode.
        /// </summary>
        readonly Vector2[,] nodes;
        readonly Texture2D haloSprite;
        readonly Texture2D haloSheet;
        readonly Texture2D gridDot;

        int haloTick;

        /// <summary>
        /// Parallel queues built by CreateSpawnQueue: the head of spawnTimes is the stopwatch
        /// millisecond at which the ship described by the heads of behaviorScripts and
        /// bulletScripts is built, so all three are dequeued together.
        /// </summary>
        readonly Queue<string> behaviorScripts;
        readonly Queue<string> bulletScripts;

        readonly Queue<int> spawnTimes;

        readonly Texture2D laserPoofSprite;
        readonly List<Animation> laserPoofs;
        /// <summary>
        /// Minimum gap in milliseconds between laser poof animations while the player touches a
        /// laser cross beam; 333 caps them at about three per second.
        /// </summary>
        float msPoofThreshold;
        float msSincePoofed;

        List<Soul> souls;
        readonly Texture2D soulSpritesheet;
        readonly Texture2D soulAbsorbingSheet;

        readonly SoundEffect soulAbsorptionEffect;
        readonly SoundEffect damagePlayerEffect;

        /// <summary>
        /// Counts spawned ships that received a halo; this class only ever increments it.
        /// </summary>
        float convertableShips;
        readonly Texture2D dyingSoulSheet;
        List<DyingSoul> dyingSouls;

        /// <summary>
        /// The player cannot take contact or bullet damage until msSincePlayerHit reaches this 2000
        /// ms delay after the last DamagePlayer call.
        /// </summary>
        float msPlayerInvulnerabilityDelay;
        float msSincePlayerHit;

        /// <summary>
        /// Collision work runs only when tickSinceColDet exceeds tickColDetThres; with a threshold
        /// of 1 the counter goes 1, then 2 (run and reset to 0), then 1, 2 again, so collisions are
        /// settled on every second frame.
        /// </summary>
        int tickSinceColDet;
        int tickColDetThres;

        readonly Texture2D heavenBeamSprite;
        /// <summary>
        /// Heaven beam animations started by SapShip, capped at 12 live beams.
        /// </summary>
        readonly List<Animation> beams;

        readonly Texture2D explosionSheet;
        readonly Texture2D explosion2Sheet;
        readonly Texture2D explosion3Sheet;
        readonly Animation explosionAnimation;

        readonly Texture2D emberSheet;
        readonly Texture2D ember2Sheet;
        readonly Texture2D ember3Sheet;
        readonly Texture2D sparkSheet;
        readonly Animation emberAnimation;
        List<Animation> explosionAnimations;
        List<DyingSoul> emberAnimations;

        readonly Texture2D shockwaveSprite;
        /// <summary>
        /// Set from outside through BrainDead; while true the player takes no contact or bullet
        /// damage and cannot eat halos or souls, and every Brain ship is exploded again each time
        /// brainDeadMsSinceExplode passes 250 ms.
        /// </summary>
        bool brainDead;
        float brainDeadMsSinceExplode;
        readonly float brainDeadMsExplodThreshold;

        readonly Texture2D playerExplosionSheet;
        readonly Texture2D playerSparkSheet;
        readonly Texture2D playerShockwaveSprite;

        /// <summary>
        /// Largest growth of the death explosion orbit in pixels per second, equal to the play
        /// window width.
        /// </summary>
        readonly float explosionRadiusSpeed;
        readonly float numOfSparks;
        float playerExplosionsRadius;
        /// <summary>
        /// Player position captured on the first dead frame; the death explosions orbit this point
        /// even if the player object keeps moving.
        /// </summary>
        Vector2 playerDeathSnapshotPosition;
        Vector2 playerShockwavePosition;
        readonly Vector2 playerShockwaveOrigin;
        bool deathSnapshotTaken;
        float playerShockwaveScale;
        readonly float playerShockwaveScaleSpeed;
        List<Animation> playerExplosions;
        List<Animation> playerSparks;

        /// <summary>
        /// Score counters are static so TotalScore and ScoreList can be read without an instance;
        /// the constructor zeroes them.
        /// </summary>
        static int soulsLost;
        static int shipsConverted;
        static int score;
        /// <summary>
        /// Seconds collected toward the next survival step; each time it passes 10,
        /// survivalIncrement rises by one, and any player hit resets both to 0.
        /// </summary>
        static float secSinceSurvivalTick;
        static float survivalIncrement;
        static float survivalMultiplier;

        /// <summary>
        /// Milliseconds since a ship was last converted; reset when a convertable ship's Life
        /// reaches zero or below.
        /// </summary>
        float msSinceLastConv;

        static float soulsCaptured;
        static float soulsFed;
        static float haloMultiplier;


        /// <summary>
        /// One shared list that ScoreList clears and refills on every read.
        /// </summary>
        static List<float> scoreList;

        readonly List<string> gameplayScripts;
        #endregion

        public bool GridOn
        {
            get { return gridOn; }
            set { gridOn = value; }
        }
        public List<bool> ModList
        {
            get { return modList; }
        }
        public int MawSpawns
        {
            get { return mawSpawns; }
            set { mawSpawns = value; }
        }
        public float PlayerEnergy
        {
            get { return player.Energy; }
        }
        public Player Player
        {
            get { return player; }
        }
        public bool IsPlayerAlive
        {
            get { return player.IsAlive; }
        }
        public List<RingOfFire> Rings
        {
            get { return rings; }
            set { rings = value; }
        }
        public List<Ship> Ships
        {
            get { return ships; }
        }
        public List<Bullet> Bullets
        {
            get { return bullets; }
            set { bullets = value; }
        }
        public List<HomingBullet> Homers
        {
            get { return homers; }
            set { homers = value; }
        }
        public List<LaserCannon> LaserCannons
        {
            get { return laserCannons; }
            set { laserCannons = value; }
        }
        public Queue<int> SpawnTimes
        {
            get { return spawnTimes; }
        }
        public float MsPlayerInvulnerabilityDelay
        {
            get { return msPlayerInvulnerabilityDelay; }
        }
        public float MsSincePlayerHit
        {
            get { return msSincePlayerHit; }
        }
        public List<Animation> ExplosionAnimations
        {
            get { return explosionAnimations; }
            set { explosionAnimations = value; }
        }

        public bool BrainDead
        {
            get { return brainDead; }
            set { brainDead = value; }
        }

        public float MsSinceLastConv
        {
            get { return msSinceLastConv; }
        }
        /// <summary>
        /// Feeding a soul to a ring counts double, lost souls subtract, and the sum is scaled by
        /// both multipliers and then truncated. Example: 10 captured, 5 fed and 4 lost give 16;
        /// with haloMultiplier 1.2 and survivalMultiplier 1.1 that is 21.12, returned as 21.
        /// </summary>
        public static int TotalScore
        {
            get { return (int)((soulsCaptured + (soulsFed * 2) - soulsLost) * haloMultiplier * survivalMultiplier); }
        }
        /// <summary>
        /// Returns the same static list every time, cleared and refilled in the order captured,
        /// lost, fed, survival multiplier, halo multiplier, so a caller that keeps the reference
        /// sees it change on the next read.
        /// </summary>
        public static List<float> ScoreList
        {
            get
            {
                scoreList.Clear();
                scoreList.Add(soulsCaptured);
                scoreList.Add(soulsLost);
                scoreList.Add(soulsFed);
                scoreList.Add(survivalMultiplier);
                scoreList.Add(haloMultiplier);
                return scoreList;
            }
        }
        /// <summary>
        /// Rebuilt at the end of each Update; the loop there decides which ships qualify.
        /// </summary>
        public List<Ship> ActiveShips
        {
            get { return activeShips; }
        }

        /// <summary>
        /// Loads every texture and sound through the content manager, places the player, builds the
        /// spawn queues and resets all score statics. stopWatch must be set before CreateSpawnQueue
        /// runs, because that method drops entries whose time has already passed.
        /// </summary>
        public FieldManager(PlayState newState, GraphicsDevice newGraphicsDevice, ContentManager newContentManager,
            MyStopwatch newStopWatch, List<String> newGameplayScripts, List<bool> newModList)
        {
            state = newState;
            graphicsDevice = newGraphicsDevice;
            contentManager = newContentManager;
            gameplayScripts = newGameplayScripts;

     
            // Play window size and origin are read from Resolution once and kept in readonly
            // fields, so later resolution changes do not reach this instance.
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;
            playWindowOrigin = Resolution.PlayWindowOrigin;
            resScale = Resolution.GetResolutionRatio();


            // The player starts at half the width and two thirds of the height; a 1280 by 720 play
            // window puts it at (640, 475.2).
            player = new Player(new Vector2(_width / 2, _height * .66f), 1, 2, this);
            shipFactory = new ShipFactory(contentManager, this, player, graphicsDevice);

            

            stopWatch = newStopWatch;

            halos = new List<Halo>();
            ships = new List<Ship>();
            homers = new List<HomingBullet>();
            bullets = new List<Bullet>();
            laserCannons = new List<LaserCannon>();
            souls = new List<Soul>();
            rings = new List<RingOfFire>();
            dyingSouls = new List<DyingSoul>();

            tickColDetThres = 1;
            tickSinceColDet = 0;

            haloSprite = contentManager.Load<Texture2D>("Ships/halo_sprite");
            haloSheet = contentManager.Load<Texture2D>("Ships/halo_sheet");

            damagePlayerEffect = contentManager.Load<SoundEffect>("Sound Effects/player_damage_effect");
            soulAbsorptionEffect = contentManager.Load<SoundEffect>("Sound Effects/soul_collection_effect");
            spearPokeEffect = contentManager.Load<SoundEffect>("Sound Effects/spear.poke.effect.2");

            soulSpritesheet = contentManager.Load<Texture2D>("Ships/flailingPersonSheet");
            soulAbsorbingSheet = contentManager.Load<Texture2D>("Ships/flailingPersonAbsorbingSheet");

            gridDot = contentManager.Load<Texture2D>("Planets/dust sprite 1");
            gridOn = false;

            laserPoofSprite = contentManager.Load<Texture2D>("Ships/laser_poof_sprite");
            laserPoofs = new List<Animation>();
            msPoofThreshold = 333;
            msSincePoofed = 0;

            explosionSheet = contentManager.Load<Texture2D>("Ships/generic_explosion_sheet");
            explosion2Sheet = contentManager.Load<Texture2D>("Ships/generic_explosion_sheet2");
            explosion3Sheet = contentManager.Load<Texture2D>("Ships/generic_explosion_sheet3");

            emberSheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet_2");
            ember2Sheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet_3");
            ember3Sheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet");
            sparkSheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet_4");
            explosionAnimations = new List<Animation>();
            emberAnimations = new List<DyingSoul>();

            shockwaveSprite = contentManager.Load<Texture2D>("Ships/shockwave_sprite");
            playerExplosionSheet = contentManager.Load<Texture2D>("Ships/blue_explosion_sheet");
            playerSparkSheet = contentManager.Load<Texture2D>("Ships/player_spark_sheet");
            playerShockwaveSprite = contentManager.Load<Texture2D>("Ships/player_shockwave_sprite");
            explosionRadiusSpeed = _width;
            numOfSparks = 20;
            playerShockwaveScale = .5f;
            // Centre of the shockwave sprite, so Draw scales it around the player's position and
            // not around its corner.
            playerShockwaveOrigin = new Vector2(playerShockwaveSprite.Width * .5f, playerShockwaveSprite.Height * .5f);
            playerExplosionsRadius = 0;
            deathSnapshotTaken = false;
            playerExplosions = new List<Animation>();
            playerSparks = new List<Animation>();
            heavenBeamSprite = contentManager.Load<Texture2D>("Ships/heaven_beam_sheet");
            beams = new List<Animation>();
            brainDead = false;
            brainDeadMsExplodThreshold = 250;
            brainDeadMsSinceExplode = 0;
            spawnTimes = new Queue<int>();
            behaviorScripts = new Queue<string>();
            bulletScripts = new Queue<string>();
            // Must follow the three queue allocations above, which CreateSpawnQueue fills.
            CreateSpawnQueue(gameplayScripts);

            modList = newModList;

            msPlayerInvulnerabilityDelay = 2000;
            msSincePlayerHit = 0;

            msSinceLastConv = 0;

            dyingSoulSheet = contentManager.Load<Texture2D>("Ships/dying_soul_sheet");

            explosionEffect = contentManager.Load<SoundEffect>("Sound Effects/explosion_effect");


            scoreList = new List<float>();

            soulsCaptured = 0;
            soulsLost = 0;
            soulsFed = 0;
            shipsConverted = 0;
            secSinceSurvivalTick = 0;
            survivalIncrement = 0;
            survivalMultiplier = 1;
            haloMultiplier = 1;

            haloTick = 0;

            score = 0;

            activeShips = new List<Ship>();

            // tileLength uses integer division: a 720 pixel play height gives 18 pixels per tile,
            // so the grid spans 828 by 1116 pixels.
            nodes = new Vector2[horizNodes, vertNodes];
            tileLength = _height / 40;
            for (int i = 0; i < horizNodes; i++)
            {
                for (int j = 0; j < vertNodes; j++)
                {
                    nodes[i, j] = new Vector2((i * tileLength) + playWindowOrigin.X, (j * tileLength) + playWindowOrigin.Y);
                }
            }

            // Shifts the whole grid ten tiles up and left, so node [10, 10] sits exactly on the
            // play window origin; with 18 pixel tiles that is 180 pixels each way.
            for (int i = 0; i < horizNodes; i++)
            {
                for (int h = 0; h < vertNodes; h++)
                {
                    nodes[i, h].X -= tileLength * 10;
                    nodes[i, h].Y -= tileLength * 10;
                }
            }
        }


        /// <summary>
        /// Reads the script list as consecutive triples of spawn time in milliseconds, behavior
        /// script and bullet script, and loads them into the three parallel queues. A time that has
        /// already passed on the stopwatch is dropped along with its two scripts. The list length
        /// should be a multiple of three so every queue gets the same count, and each time must
        /// parse as an integer or Convert.ToInt32 throws.
        /// </summary>
        void CreateSpawnQueue(List<string> newStrings)
        {
            List<String> protoQueue = newStrings;
            int numOfShipsSkipped = 0;
            // Peek reads the queue head, not the value just added, so only leading entries can be
            // dropped and the times need to ascend. Example: times 0 and 5000 with 1000 ms elapsed
            // drop 0, count one skip and keep 5000.
            for (int i = 0; i < protoQueue.Count(); i += 3)
            {
                spawnTimes.Enqueue(Convert.ToInt32(protoQueue[i]));
                if (spawnTimes.Peek() < stopWatch.GetElapsedMilliseconds())
                {
                    spawnTimes.Dequeue();
                    
                    numOfShipsSkipped++;
                }
            }

            for (int i = 1; i < protoQueue.Count(); i += 3)
            {
                behaviorScripts.Enqueue(protoQueue[i]);
            }
            for (int i = 2; i < protoQueue.Count(); i += 3)
            {
                bulletScripts.Enqueue(protoQueue[i]);
            }

            // Drops the same number of script pairs from the front, keeping the three queues
            // aligned; in the example above the first behavior and bullet scripts go and the
            // second pair becomes the head.
            for (int i = 0; i < numOfShipsSkipped; i++)
            {
                behaviorScripts.Dequeue();
                bulletScripts.Dequeue();
            }
        }

        /// <summary>
        /// Advances one frame in a fixed order: timers and the player, spawning, object updates,
        /// halo tracking, pruning, collisions and pickups on alternate frames, death effects, then
        /// the activeShips rebuild. Pruning runs before collisions, so objects deactivated during
        /// collisions stay in their lists, and are drawn, until the next frame removes them.
        /// </summary>
        public void Update(GameTime gameTime, List<InputSnapshot> newInputs)
        {

            
            // TimeSpan.Milliseconds is the millisecond component (0 to 999), not the total, so the
            // whole seconds of a very long frame are not counted by any timer fed from it.
            float elapsed = gameTime.ElapsedGameTime.Milliseconds;
            msSincePlayerHit += elapsed;
            msSincePoofed += elapsed;
            msSinceLastConv += elapsed;

            // The player updates first, so ship, bullet and soul updates this frame see its new
            // position.
            player.Update(gameTime, newInputs);
            tickSinceColDet++;

            // Example: after 30 seconds without a hit survivalIncrement is 3 and the multiplier
            // becomes 1.3; the division is floating point because survivalIncrement is a float.
            secSinceSurvivalTick += (elapsed / 1000);
            if (secSinceSurvivalTick > 10)
            {
                secSinceSurvivalTick = 0;
                survivalIncrement++;
            }
            survivalMultiplier = survivalIncrement / 10 + 1;

            // Emptied now and refilled at the very end of Update, so anything that reads it
            // between these two points sees an empty list.
            activeShips.Clear();

            foreach (Animation a in beams)
                a.Update(gameTime);
            foreach (Animation a in explosionAnimations)
                a.Update(gameTime);
            foreach (DyingSoul a in emberAnimations)
                a.Update(gameTime);

            if (spawnTimes.Count() > 0)
            {
                // Builds every ship whose time has passed, so a long pause can release several in
                // one frame; each spawn pops one entry from all three queues.
                while (spawnTimes.Count() > 0 && stopWatch.GetElapsedMilliseconds() > spawnTimes.Peek()) //if its time to take the queue's head off
                {
                    spawnTimes.Dequeue();
                    shipFactory.BuildShip(behaviorScripts.Dequeue(), bulletScripts.Dequeue());
                    // Looks at the newest entry in ships; if its Life is nonzero it gets a halo
                    // carrying the same ID, which the halo loop below uses to keep the halo
                    // attached.
                    if (ships.Count > 0 && ships[ships.Count - 1].Life != 0)
                    {
                        convertableShips++;
                        halos.Add(new Halo(haloSprite, haloSheet, ships[ships.Count - 1].Position));
                        halos[halos.Count - 1].ID = ships[ships.Count - 1].IDTag;
                    }
                }
            }


            if (laserPoofs.Count > 0)
            {
                foreach (Animation a in laserPoofs)
                {
                    a.Update(gameTime);
                }
            }

            if (ships.Count > 0)
            {
                foreach (Ship enm in ships)
                {
                    // Homing missiles steer using the player's position and current velocity;
                    // other ships update on their own.
                    if (enm is HomingMissile)
                    {
                        enm.Update(gameTime, player.Position, player.InstantaneousVelocity);
                    }
                    else
                    {
                        enm.Update(gameTime);
                    }
                }
            }


            if (bullets.Count > 0)
            {
                // Homing bullets receive the player's position to chase; plain bullets update on
                // their own.
                for (int i = 0; i < bullets.Count; i++)
                {
                    if (bullets[i] is HomingBullet)
                    {
                        bullets[i].Update(gameTime, player.Position);
                    }
                    else
                    {
                        bullets[i].Update(gameTime);
                    }
                }
            }
            if (laserCannons.Count > 0)
            {
                foreach (LaserCannon laserCannon in laserCannons)
                {
                    laserCannon.Update(gameTime);
                }
            }
            if (souls.Count > 0)
            {
                foreach (Soul s in souls)
                {
                    s.Update(gameTime, player.Position);
                }
            }
            if (rings.Count > 0)
            {
                foreach (RingOfFire r in rings)
                {
                    r.Update(gameTime);
                }
            }

            if (dyingSouls.Count > 0)
            {
                foreach (DyingSoul ds in dyingSouls)
                {
                    ds.Update(gameTime);
                }
            }

            if (halos.Count > 0)
            {
                foreach (Halo h in halos)
                {
                    h.Update(gameTime);
                }
            }

            // Pairs each halo with its ship by ID: the halo follows the ship, marks itself
            // converted once the ship is converted, and records the ship's speed once when the
            // ship starts exploding. A converted ship's halo then becomes independent and drifts
            // on, while an unconverted one is deactivated and removed by the pruning pass below.
            for (int i = 0; i < ships.Count; i++)
            {
                for (int h = 0; h < halos.Count; h++)
                {
                    if (halos[h].ID == ships[i].IDTag)
                    {
                        halos[h].Position = ships[i].Position;
                        if (!ships[i].IsExploding && ships[i].Converted)
                        {
                            halos[h].Converted = true;
                        }
                        if (ships[i].IsExploding)
                        {
                            if (halos[h].VelocityCollected == false)
                            {
                                halos[h].VelocityCollected = true;
                                halos[h].Velocity = ships[i].InstantaneousSpeed;
                            }

                            if (ships[i].Converted)
                            {
                                halos[h].Independent = true;
                            }
                            else
                            {
                                halos[h].Active = false;
                            }
                        }
                    }

                }
            }

            // All removal loops run backward so RemoveAt does not shift an unvisited element into
            // the current index.
            if (explosionAnimations.Count > 0)
            {
                for (int i = explosionAnimations.Count - 1; i >= 0; i--)
                {
                    if (explosionAnimations[i].Finished)
                    {
                        explosionAnimations.RemoveAt(i);
                    }
                }
            }
            if (beams.Count > 0)
            {
                for (int i = beams.Count - 1; i >= 0; i--)
                {
                    if (beams[i].Finished)
                    {
                        beams.RemoveAt(i);
                    }
                }
            }
            if (laserPoofs.Count > 0)
            {
                for (int i = laserPoofs.Count - 1; i >= 0; i--)
                {
                    if (laserPoofs[i].Finished)
                    {
                        laserPoofs.RemoveAt(i);
                    }
                }
            }

            if (ships.Count > 0)
            {
                for (int i = ships.Count - 1; i >= 0; i--)
                {
                    if (!ships[i].IsActive)
                    {
                        ships.RemoveAt(i);
                    }
                }
            }
            if (bullets.Count > 0)
            {
                for (int i = bullets.Count - 1; i >= 0; i--)
                {
                    if (!bullets[i].IsActive)
                    {
                        bullets.RemoveAt(i);
                    }
                }
            }
            if (laserCannons.Count > 0)
            {
                for (int i = laserCannons.Count - 1; i >= 0; i--)
                {
                    if (!laserCannons[i].IsActive)
                    {
                        laserCannons.RemoveAt(i);
                    }
                }
            }
            if (souls.Count > 0)
            {
                for (int i = souls.Count - 1; i >= 0; i--)
                {
                    if (!souls[i].IsActive)
                    {
                        souls.RemoveAt(i);
                    }
                }
            }
            if (rings.Count > 0)
            {
                for (int i = rings.Count - 1; i >= 0; i--)
                {
                    if (!rings[i].IsActive)
                    {
                        rings.RemoveAt(i);
                    }
                }
            }

            if (dyingSouls.Count > 0)
            {
                for (int i = dyingSouls.Count - 1; i >= 0; i--)
                {
                    if (!dyingSouls[i].IsActive)
                    {
                        dyingSouls.RemoveAt(i);
                    }
                }
            }


            // Halos use Active rather than IsActive; halos released by unconverted exploding ships
            // disappear here.
            if (halos.Count > 0)
            {
                for (int i = halos.Count - 1; i >= 0; i--)
                {
                    if (!halos[i].Active)
                    {
                        halos.RemoveAt(i);
                    }
                }

            }


            // PROCESS COLLSIONS


            if (tickSinceColDet > tickColDetThres)
            {

               
                //Does a ship do things
                tickSinceColDet = 0;
                // Collision pass, per ship in order: Brain self-destruct timing, ring sapping,
                // collision line refresh, player interactions, conversion, ship-on-ship ramming
                // and ongoing explosion effects. Timers advanced in this pass add only the current
                // frame's time, so they move at about half the rate of the clock.
                if (ships.Count() > 0)
                {
                    for (int i = 0; i < ships.Count; i++)
                    {
                        // The brain timer gains one frame of time for every ship visited, so it
                        // fills faster with more ships; once past the threshold every Brain ship
                        // explodes and the break ends this ship pass, skipping the remaining ships
                        // until the next collision frame.
                        if (brainDead)
                        {
                            brainDeadMsSinceExplode += gameTime.ElapsedGameTime.Milliseconds;
                            if (brainDeadMsSinceExplode > brainDeadMsExplodThreshold)
                            {
                                foreach (Ship s in ships)
                                {
                                    if (s is Brain)
                                    {
                                        ExplodeShip(s);
                                    }
                                }
                                brainDeadMsSinceExplode = 0;
                                break;
                            }
                        }
                        // Only the first ring is tested. The ship's radius is half its larger
                        // sprite side; a 64 by 32 sprite at scale 1 gives 32, so against a ring of
                        // radius 100 the ship is sapped within 132 pixels, at a third of its
                        // normal sap interval.
                        if (ships[i].IsConvertable && ships[i].Sappable && ships[i].Life >= 0 && rings.Count > 0)
                        {
                            //if ship is inside ring of fire then destroy it
                            int radius;


                            if (ships[i].Sprite.Width > ships[i].Sprite.Height)
                            {
                                radius = (int)(ships[i].Sprite.Width * .5f*resScale);
                            }
                            else
                            {
                                radius = (int)(ships[i].Sprite.Height *.5f*resScale);
                            }
                            if (MyMathHelper.CalculateDistance(ships[i].Position, rings[0].Position) < rings[0].Radius + radius)
                            {
                                if (ships[i].MsSinceSoulGiven >= ships[i].MsSoulGiveLimit / 3)
                                {
                                    SapShip(ships[i]);
                                }
                            }

                        }
                        // Rebuilds this ship's collision lines from its box position, half extents
                        // and heading; every line test on ships[i] below depends on this running
                        // first.
                        CollisionManager.UpdateCollisionLines(ships[i].Lines, ships[i].ShipBox.X, ships[i].ShipBox.Y, ships[i].RadianHeading, ships[i].ShipBox.Width / 2f, ships[i].ShipBox.Height / 2f);

                        if (player.IsAlive)
                        {
                            // MsSoulGiveLimit is set to 250 in both branches, so the proximity sap
                            // interval is 250 ms and the ring sap interval above becomes about 83
                            // ms once this has run.
                            if (ships[i].IsOnScreen && ships[i].Life > 0)
                            {
                                ships[i].MsSoulGiveLimit = 250;
                                // The reach is the player's conversion radius plus a sixth of the
                                // ship's rotated box width plus height; a 60 by 30 box adds 15
                                // pixels. When modList[1] is set the ship is sapped twice per
                                // pass.
                                if (MyMathHelper.CalculateDistance(ships[i].Position, player.Position) <= player.ConversionRadius + (ships[i].RotatedBox.Width + ships[i].RotatedBox.Height) / 6 && ships[i].Sappable && ships[i].MsSinceSoulGiven >= ships[i].MsSoulGiveLimit)
                                {
                                    if(modList[1]){
                                        SapShip(ships[i]);
                                    }
                                    SapShip(ships[i]);
                                }
                                // Evil wisps deal 1 damage on contact, no more often than each
                                // wisp's own hit limit allows.
                                foreach (EvilWisp ew in player.EvilWisps)
                                {
                                    if (ew.Active && CollisionManager.LineCollide(ew.Lines, ships[i].Lines))
                                    {
                                        if (ew.MsSinceHit > ew.MsHitLimit)
                                        {

                                            DamageShip(ships[i], 1, ew.Position);
                                            ew.MsSinceHit = 0;
                                        }
                                    }
                                }

                                // Free wisps deal 15 damage only when not already animating and
                                // the ship is on screen; once past the hit limit they switch to
                                // animating even if no damage was dealt.
                                foreach (FreeWisp fw in player.FreeWisps)
                                {
                                    if (fw.Active && CollisionManager.LineCollide(fw.Lines, ships[i].Lines))
                                    {

                                        if (fw.MsSinceHit > fw.MsHitLimit)
                                        {
                                            if (!fw.Animating && ships[i].IsOnScreen)
                                            {
                                                DamageShip(ships[i], 15, fw.Position);

                                            }

                                            fw.Animating = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ships[i].MsSoulGiveLimit = 250;

                            }
                            //if a ship is a laser cross
                            if (ships[i] is LaserCross && ships[i].LaserOn)
                            {
                                // Laser crosses refresh their horizontal and vertical beam lines;
                                // touching either beam zeroes the player's energy and maw energy
                                // and shows a poof at most every 333 ms, and not touching clears
                                // Lasered. Every laser cross writes Lasered, so with several
                                // crosses the last one checked decides it.
                                CollisionManager.UpdateCollisionLines(ships[i].HorizLines, ships[i].HorizBox.X, ships[i].HorizBox.Y, ships[i].RadianHeading, ships[i].HorizBox.Width / 2f, ships[i].HorizBox.Height / 2f);
                                CollisionManager.UpdateCollisionLines(ships[i].VertLines, ships[i].VertBox.X, ships[i].VertBox.Y, ships[i].RadianHeading, ships[i].VertBox.Width / 2f, ships[i].VertBox.Height / 2f);
                                if (CollisionManager.LineCollide(player.HitLines, ships[i].HorizLines) || CollisionManager.LineCollide(player.HitLines, ships[i].VertLines))
                                {
                                    player.Lasered = true;
                                    player.Energy = 0;
                                    player.MawEnergy = 0;
                                    if (msSincePoofed >= msPoofThreshold)
                                    {
                                        laserPoofs.Add(new Animation(player.Position, laserPoofSprite, Color.White,
                                            new Vector2(5, 1), 50, new Vector2(2, 2), 0,
                                            .85f, false, "middle"));
                                        msSincePoofed = 0;
                                    }
                                }
                                else
                                {
                                    player.Lasered = false;
                                }
                            }
                            // if a ship touches a player
                            if (!brainDead && msSincePlayerHit >= msPlayerInvulnerabilityDelay && !player.GodMode && ships[i].Opacity > .9f && CollisionManager.LineCollide(player.HitLines, ships[i].Lines))
                            {
                                // Contact needs the invulnerability window to have passed, god
                                // mode off and the ship nearly opaque, so fading or exploding
                                // ships stop hurting. At half energy or more the hit costs energy
                                // and resets survival progress; below half the player dies. With
                                // MaxEnergy 10, energy 5 survives a hit and 4.9 does not.
                                if (player.Energy >= player.MaxEnergy/2f)
                                {
                                    DamagePlayer();
                                    secSinceSurvivalTick = 0;
                                    survivalIncrement = 0;
                                }
                                else
                                {
                                    player.IsAlive = false;
                                    explosionEffect.Play(.3f*VolumeControl.EffectVolume, -.5f, 0);
                                }
                            }
                        }

                        //if a ship is convertable and its been reduced to zero
                        if (ships[i].IsConvertable && !ships[i].Converted && ships[i].Life <= 0)
                        {
                            // Conversion happens once per ship, when its Life falls to zero or
                            // below; it counts toward shipsConverted and restarts msSinceLastConv.
                            ships[i].Converted = true;
                            shipsConverted++;
                            msSinceLastConv = 0;
                        }

                        // if ships collide with other ships

                        if (ships[i].IsOnScreen && ships[i].Converted)
                        {
                            // A converted ship on screen rams others it overlaps by both rotated
                            // box and collision lines, with size taken as sprite width plus
                            // height. The larger ship destroys the smaller outright; equal ships
                            // both start exploding and the other loses up to 15 Life; a smaller
                            // rammer explodes itself and takes up to 15 Life from the other
                            // without making it explode. Example: 64 by 64 against 32 by 32 is 128
                            // against 64, so the smaller loses all its Life.
                            for (int j = 0; j < ships.Count; j++)
                            {
                                if (ships[i].IDTag != ships[j].IDTag && !ships[i].IsExploding && !ships[j].IsExploding && CollisionManager.Collides(ships[i].RotatedBox, ships[j].RotatedBox) && CollisionManager.LineCollide(ships[i].Lines, ships[j].Lines))
                                {
                                    if(ships[i].Sprite.Height + ships[i].Sprite.Width > ships[j].Sprite.Height + ships[j].Sprite.Width){
                                        if(ships[j].IsExplodable){
                                            DamageShip(ships[j], ships[j].Life, ships[j].Position);
                                            ships[j].IsExploding = true;
                                        }
                                    }else if(ships[i].Sprite.Height + ships[i].Sprite.Width == ships[j].Sprite.Height + ships[j].Sprite.Width){
                                        if (ships[j].IsExplodable)
                                        {
                                            int numToSap = ships[j].Life > 15 ? 15 : ships[j].Life;
                                            DamageShip(ships[j], numToSap, ships[j].Position);
                                            ships[j].IsExploding = true;
                                        }
                                        if (ships[i].IsExplodable)
                                        {
                                            ships[i].IsExploding = true;
                                        }
                                    }
                                        else
                                        {
                                            if(ships[i].IsExplodable){
                                                ships[i].IsExploding = true;
                                            }
                                        if (ships[j].IsExplodable)
                                        {
                                            int numToSap = ships[j].Life > 15 ? 15 : ships[j].Life;
                                            DamageShip(ships[j], numToSap, ships[j].Position);
                                        }
                                    }
                                }
                            }
                        }

                        // if a ship is exploding
                        if (ships[i].IsExploding)
                        {
                            // Exploding ships fade at 8 per second scaled by the player's sprite
                            // size over the ship's; a player summing 64 against a ship summing 128
                            // fades it at 4 per second of counted time. Every 80 to 150 ms of
                            // counted time another explosion burst plays at a random point on the
                            // ship.
                            ships[i].Opacity -= 8f * gameTime.ElapsedGameTime.Milliseconds / 1000f * (player.ShipSprite.Width + player.ShipSprite.Height) / (ships[i].Sprite.Width + ships[i].Sprite.Height);

                            ships[i].MsSinceExploding = ships[i].MsSinceExploding + gameTime.ElapsedGameTime.Milliseconds;
                            if (ships[i].MsSinceExploding >= ships[i].MsExplosionThreshold)
                            {
                                ExplodeShip(ships[i]);
                                ships[i].MsSinceExploding = 0;
                                ships[i].MsExplosionThreshold = MyMathHelper.RandomInt(80, 150);
                            }
                        }
                    }
                }



                // if player gets hit by a bullet or soul
                if (!brainDead && !player.GodMode && bullets.Count > 0)
                {
                    // A bullet inside the first ring is marked disabled and can no longer hurt the
                    // player. A hit needs both distance tests, and the second is the tighter one,
                    // a third of the player's radius plus the bullet's: player radius 30 and
                    // bullet radius 5 give 15 pixels.
                    for (int i = 0; i < bullets.Count; i++)
                    {
                        if (rings.Count > 0)
                        {
                            if (MyMathHelper.CalculateDistance(rings[0].Position, bullets[i].Position) < rings[0].Radius)
                            {
                                bullets[i].IsDisabled = true;
                            }
                        }
                        if (MyMathHelper.CalculateDistance(player.Position, bullets[i].Position) < player.Radius * 2 &&
                            player.IsAlive && !bullets[i].IsDisabled && bullets[i].Opacity >= 0.5 && msSincePlayerHit >= msPlayerInvulnerabilityDelay
                            && MyMathHelper.CalculateDistance(player.Position, bullets[i].Position) < player.Radius*.33f + bullets[i].Radius)
                        {
                            if (player.Energy >= player.MaxEnergy / 2f)
                            {
                                DamagePlayer();
                                secSinceSurvivalTick = 0;
                                survivalIncrement = 0;
                            }
                            else
                            {
                                player.IsAlive = false;
                                explosionEffect.Play(.3f * VolumeControl.EffectVolume, -.5f, 0);
                            }
                            // Setting i to the count ends the loop after one hit; later bullets
                            // are neither tested nor disabled by the ring this pass.
                            i = bullets.Count;
                        }
                    }
                }
                
                
                // PLAYER IS EATING

                if (!brainDead && player.IsAlive)
                {
                    // Touching an uncollected halo within its radius gives 8 energy increments and
                    // raises haloMultiplier by 0.1 per halo collected, so five halos give 1.5.
                    // Independent halos that drift outside 0 to width by 0 to height are
                    // deactivated for removal next frame; these bounds do not add the play window
                    // origin.
                    if (halos.Count > 0)
                    {
                        for (int i = 0; i < halos.Count; i++)
                        {
                            if (!halos[i].Collected && MyMathHelper.CalculateDistance(halos[i].Position, player.Position) < halos[i].Radius)
                            {
                                halos[i].Collected = true;
                                for (int j = 0; j < 8; j++)
                                {
                                    player.IncrementEnergy();
                                }
                                halos[i].Collect();
                                haloTick++;
                                haloMultiplier = (haloTick / 10f) + 1;

                            }
                            Vector2 pos = halos[i].Position;
                            if (halos[i].Independent)
                            {
                                if (pos.X > _width || pos.X < 0 || pos.Y > _height || pos.Y < 0)
                                {
                                    halos[i].Active = false;
                                }
                            }
                        }
                    }
                    if (souls.Count > 0)
                    {
                        // A soul overlapping any ring is fed to it once, adding to soulsFed and
                        // the player's maw energy, then fades at 2 per second of counted time. A
                        // free soul within the player's radius plus 2.5 scaled soul radii is
                        // absorbed for one energy point; setting i to the count ends the loop, so
                        // at most one soul is absorbed per pass and the souls after it skip the
                        // ring test until the next pass.
                        for (int i = 0; i < souls.Count; i++)
                        {
                            foreach (RingOfFire r in rings)
                            {
                                if (!souls[i].BeingEaten)
                                {
                                    if (MyMathHelper.CalculateDistance(r.Position, souls[i].Position) < r.Radius + souls[i].Radius)
                                    {
                                        souls[i].BeingEaten = true;
                                        soulsFed++;
                                        player.MawEnergy++;
                                    }
                                }
                            }
                            if (souls[i].BeingEaten)
                            {
                                souls[i].Opacity -= (2f * gameTime.ElapsedGameTime.Milliseconds / 1000f);
                            }
                            if (!souls[i].BeingEaten && !souls[i].IsBeinAbsorbed && MyMathHelper.CalculateDistance(player.Position, souls[i].Position) < player.Radius + souls[i].Radius * 2.5f * resScale)
                            {
                                soulAbsorptionEffect.Play(.4f*VolumeControl.EffectVolume, 1, 0f);
                                souls[i].IsBeinAbsorbed = true;
                                soulsCaptured++;
                                i = souls.Count;
                                player.IncrementEnergy();

                            }
                        }
                    }
                }
            }

            // While the player is dead, each frame adds one blue explosion orbiting the death
            // snapshot and one spark at a random point in the play area, widens the orbit by a
            // random amount, grows the shockwave by 2.8 scale per second and shakes the screen.
            // Player explosions are updated and pruned only inside this branch.
            if (!player.IsAlive)
            {

                float revolveAngle = MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360));

                Vector2 playerExplosionRevolvedVector = MyMathHelper.RadiansToVector2(revolveAngle);

                if (!deathSnapshotTaken)
                {
                    deathSnapshotTaken = true;
                    playerDeathSnapshotPosition = player.Position;
                    playerShockwavePosition = playerDeathSnapshotPosition;
                }

                // Example: a 1280 pixel wide window and a 16 ms frame add between 0 and about 20.5
                // pixels to the orbit radius.
                playerExplosionsRadius += MyMathHelper.RandomFloat(0, explosionRadiusSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000);
                playerShockwaveScale += 2.8f * gameTime.ElapsedGameTime.Milliseconds / 1000;
                

                for (int i = 0; i < 1; i++)
                {
                    // The revolved point is added to the snapshot again, so the explosion lands at
                    // the snapshot plus the RevolveAroundPosition result.
                    Vector2 pVec = MyMathHelper.RevolveAroundPosition(playerDeathSnapshotPosition, playerExplosionsRadius, revolveAngle, 0);
                    playerExplosions.Add(new Animation(pVec + playerDeathSnapshotPosition, playerExplosionSheet, Color.White,
                     new Vector2(5, 1), 70, new Vector2(resScale,resScale), MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360)), 1f, false, "middle"));
                    playerExplosions.Add(new Animation(new Vector2(MyMathHelper.RandomInt(0, _width), MyMathHelper.RandomInt(0, _height)), playerSparkSheet, Color.White,
                        new Vector2(5, 1), 70, new Vector2(1*resScale, 1*resScale), 0, 1f, false, "middle"));
                    GameStateManager.Shaken = true;
                }
                if (playerExplosions.Count > 0)
                {
                    foreach (Animation a in playerExplosions)
                    {
                        a.Update(gameTime);
                    }

                    for (int i = playerExplosions.Count - 1; i >= 0; i--)
                    {
                        if (playerExplosions[i].Finished)
                        {
                            playerExplosions.RemoveAt(i);
                        }
                    }
                }
            }
            // Active ships are unconverted ships on screen plus every non-convertable ship still
            // active; a ship that meets both tests is added twice.
            for (int i = 0; i < ships.Count; i++)
            {
                if (!ships[i].Converted && ships[i].IsOnScreen)
                {
                    activeShips.Add(ships[i]);
                }
                if (!ships[i].IsConvertable && ships[i].IsActive)
                {
                    activeShips.Add(ships[i]);
                }
            }
        }
        /// <summary>
        /// Plays one explosion burst: a sound at a random low pitch, one explosion sprite and six
        /// embers, all centred on a random point within the ship's scaled sprite bounds, plus
        /// screen shake. It does not change the ship's Life or flags, so callers repeat it to get
        /// several bursts.
        /// </summary>
        public void ExplodeShip(Ship newShip)
        {

            explosionEffect.Play(.3f*VolumeControl.EffectVolume, (MyMathHelper.RandomFloat(-.6f, -0.4f)), 0);
            // Example: a 64 by 32 sprite at scale 1 places the burst up to 32 pixels either side
            // horizontally and 16 vertically from the ship's position.
            Vector2 position = newShip.Position + new Vector2(MyMathHelper.RandomFloat(-newShip.Sprite.Width / 2f * resScale, newShip.Sprite.Width / 2f * resScale), MyMathHelper.RandomFloat(newShip.Sprite.Height / 2f * resScale, -newShip.Sprite.Height / 2f * resScale));

            if (modList[1])
            {
                // With modList[1] each burst also fires six bullets at 0, 60, 120, 180, 240 and
                // 300 degrees; 0.017453292 converts degrees to radians, and the speed is a tenth
                // of the play width.
                for (int i = 0; i < 6; i++)
                {
                    int degreeAngle = i * 60;
                    float radianAngle = degreeAngle * 0.017453292f;
                    Vector2 bulletDirection = new Vector2((float)Math.Cos(radianAngle), (float)Math.Sin(radianAngle));
                    bulletDirection.Normalize();
                    bullets.Add(new Bullet(player, position, bulletDirection, .1f * _width, 2, 1, BulletFactory.GetExplosionBulletSprite, null, graphicsDevice));

                }
            }

            Texture2D explosionTexture = explosionSheet;
            Texture2D emberTex = emberSheet;
            // Faction picks the explosion and ember sheets; Eldritch and Royal share one pair, and
            // Samurai and any unlisted faction use the defaults set just above.
            switch (newShip.ShipFaction)
            {
                case Ship.Faction.Eldritch:
                    explosionTexture = explosion2Sheet;
                    emberTex = ember3Sheet;
                    break;
                case Ship.Faction.Meat:
                    explosionTexture = explosion3Sheet;
                    emberTex = ember2Sheet;
                    break;
                case Ship.Faction.Royal:
                    explosionTexture = explosion2Sheet;
                    emberTex = ember3Sheet;
                    break;
                case Ship.Faction.Samurai:
                    explosionTexture = explosionSheet;
                    emberTex = emberSheet;
                    break;
            }
            // Six embers, each heading in its own random direction with its sprite rotated to that
            // angle, and a random 75 to 150 value scaled by resScale handed to DyingSoul.
            for (int i = 0; i < 6; i++)
            {
                float angle = MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360));

                Vector2 direction = MyMathHelper.RadiansToVector2(angle);

                
                
                
                emberAnimations.Add(new DyingSoul(new Animation(position, emberTex, Color.White,
        new Vector2(8, 1), 70, new Vector2(resScale, resScale), angle, 1f, false, "middle"),
                        newShip.Position, MyMathHelper.RandomFloat(75 , 150)*resScale, 
                        0, direction));  
            }
            explosionAnimations.Add(new Animation(position, explosionTexture, Color.White,
             new Vector2(5, 1), 70, new Vector2(resScale, resScale), MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360)), 1f, false, "middle"));
            GameStateManager.Shaken = true;
        }
        /// <summary>
        /// Shows a spark at the hit point, sets BlinkCounter to 5, then calls SapShip once per
        /// damage point, capped at the ship's remaining Life. Example: Life 10 and damage 15 give
        /// 10 saps and 10 souls; a Life of zero or less gives none. Because SapShip does nothing
        /// when modList[0] is set, damage then leaves Life unchanged.
        /// </summary>
        void DamageShip(Ship ship, int newNumToSap, Vector2 sparkPosition)
        {
                emberAnimations.Add(new DyingSoul(new Animation(sparkPosition, sparkSheet, Color.White,
                        new Vector2(5, 1), 70, new Vector2(resScale, resScale), 0, 1f, false, "middle"),
                        sparkPosition, MyMathHelper.RandomFloat(5, 15) * resScale,
                        0, new Vector2(0, 0)));


            ship.BlinkCounter = 5;
            int numToSap = newNumToSap;
            if(ship.Life < numToSap){
                numToSap = ship.Life;
            }
            for(int i = 0; i < numToSap; i++){
                SapShip(ship);
            }
            spearPokeEffect.Play(.1f*VolumeControl.EffectVolume, -.5f, 0f);
        }
        /// <summary>
        /// Spills one dying soul per point of energy, each counted in soulsLost, then drains the
        /// player's energy, shakes the screen and restarts the invulnerability timer. The loop
        /// compares an int counter with float energy, so 6.5 energy spills 7 souls and 0 spills
        /// none.
        /// </summary>
        void DamagePlayer()
        {
            for (int i = 0; i < player.Energy; i++)
            {
                float angle = MathHelper.ToRadians(MyMathHelper.RandomInt(0, 360));

                Vector2 direction = MyMathHelper.RadiansToVector2(angle);
                dyingSouls.Add(new DyingSoul(new Animation(player.Position, dyingSoulSheet, Color.White,
                    new Vector2(5, 1), 200, new Vector2(resScale, resScale), MyMathHelper.RandomInt(0, 360), 1f, false, "middle"),
                    player.Position, MyMathHelper.RandomFloat(25, 50) * resScale, angle, direction));
                soulsLost++;
            }
            GameStateManager.Shaken = true;
            damagePlayerEffect.Play(.3f*VolumeControl.EffectVolume, -.2f, 0f);
            player.DrainEnergy();
            msSincePlayerHit = 0;
        }

        /// <summary>
        /// Takes one soul from the ship: resets its sap timer, lowers Life by one, spawns a Soul
        /// near the ship and adds a heaven beam there unless 12 are already live. Nothing happens
        /// when modList[0] is set.
        /// </summary>
        void SapShip(Ship ship)
        {
            if (!modList[0])
            {
                ship.MsSinceSoulGiven = 0;
                ship.Life = ship.Life - 1;
                // The soul's offset lies within a quarter of the ship box each way; a 64 by 48 box
                // gives roughly -16 to 16 horizontally and -12 to 12 vertically.
                Vector2 pos = new Vector2(MyMathHelper.RandomInt(-ship.ShipBox.Width / 4, ship.ShipBox.Width / 4), MyMathHelper.RandomInt(-ship.ShipBox.Height / 4, ship.ShipBox.Height / 4));
                souls.Add(new Soul(soulSpritesheet, soulAbsorbingSheet, ship.Position + pos, player));
                if (beams.Count < 12)
                {
                    beams.Add(new Animation(ship.Position + pos, heavenBeamSprite, Color.White,
                        new Vector2(6, 1), 70, new Vector2(resScale, resScale), 0f, 1f, false, "middle"));
                }

            }
        }








        /// <summary>
        /// Draws in a fixed sequence: grid, rings, ships, beams, bullets, player, laser poofs, life
        /// bars, souls, dying souls, explosions, embers, halos, then the death shockwave and player
        /// explosions. The direct Draw calls here pass layer depth 0, so how they stack depends on
        /// the SpriteBatch mode set by the caller.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            if (gridOn)
            {
                for (int i = 0; i < horizNodes; i++)
                {
                    for (int h = 0; h < vertNodes; h++)
                    {

                        // Dots are centred on each node and drawn at half size.
                        spriteBatch.Draw(gridDot, nodes[i, h], null, Color.Red, 0f, new Vector2(gridDot.Width / 2, gridDot.Height / 2),
                                .5f, SpriteEffects.None, 0);


                    }
                }
            }

            if (rings.Count > 0)
            {
                foreach (RingOfFire r in rings)
                {
                    r.Draw(spriteBatch);
                }
            }
            // Ships are drawn from last to first, so in call order the earliest-spawned ships are
            // drawn over later ones.
            if (ships.Count > 0)
            {
                for (int i = ships.Count - 1; i >= 0; i--)
                {
                    ships[i].Draw(spriteBatch);
                }
            }
            if (beams.Count > 0)
            {
                for (int i = beams.Count - 1; i >= 0; i--)
                {
                    beams[i].Draw(spriteBatch);
                }
            }
            if (bullets.Count > 0)
            {
                for (int i = bullets.Count - 1; i >= 0; i--)
                {
                    bullets[i].Draw(spriteBatch);
                }
            }

            player.Draw(spriteBatch);
            if (laserPoofs.Count > 0)
            {
                foreach (Animation a in laserPoofs)
                {
                    a.Draw(spriteBatch);
                }
            }

            foreach (Ship s in ships)
            {
                // Life bars appear only for damaged ships that are still alive; the bar width is
                // the Life to MaxLife ratio times the scaled sprite width, and its height is a
                // third of resScale.
                if (s.MaxLife > 0 && s.Life > 0 && s.Life < s.MaxLife)
                {
                    Vector2 scale = new Vector2((s.Life / s.MaxLife) * s.Sprite.Width*resScale, .33f*resScale);
                    spriteBatch.Draw(s.LifeBarSprite, 
                        s.LifeBarPos , null, Color.Ivory*.66f, 0f, 
                        s.LifeBarOrigin, scale, SpriteEffects.None, 0);
                }
            }
            if (souls.Count > 0)
            {
                foreach (Soul s in souls)
                {
                    s.Draw(spriteBatch);
                }
            }
            if (dyingSouls.Count > 0)
            {
                foreach (DyingSoul ds in dyingSouls)
                {
                    ds.Draw(spriteBatch);
                }
            }
            
            if (explosionAnimations.Count > 0)
            {
                foreach (Animation exp in explosionAnimations)
                {
                    exp.Draw(spriteBatch);
                }
            }
            if (emberAnimations.Count > 0)
            {
                foreach (DyingSoul eb in emberAnimations)
                {
                    eb.Draw(spriteBatch);
                }
            }
            if (halos.Count > 0)
            {
                for (int i = halos.Count - 1; i >= 0; i--)
                {
                    halos[i].Draw(spriteBatch);
                }
            }

            // The shockwave is drawn at the player's current position, while the death explosions
            // use the snapshot taken at death.
            if (!player.IsAlive)
            {
                spriteBatch.Draw(playerShockwaveSprite, player.Position, null, Color.AliceBlue * .4f, 0f, playerShockwaveOrigin, playerShockwaveScale, SpriteEffects.None, 0);
                
            }
            if (playerExplosions.Count > 0)
            {
                foreach (Animation a in playerExplosions)
                {
                    a.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Returns a grid node's world position; x must be from 0 to 45 and y from 0 to 61, or the
        /// array access throws IndexOutOfRangeException.
        /// </summary>
        public Vector2 GetNode(int x, int y)
        {
            return nodes[x,y];
        }
    }
}
