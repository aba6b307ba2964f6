/*
 * Models the player's ship. Each frame, Update reads translated touch input to drag the ship,
 * clamps it inside the play window, and rebuilds its collision shapes. It also manages two energy
 * pools: energy, and maw energy, which controls four wisps around the ship. Draw then picks a ship
 * sprite from that frame's movement and renders the ship, the shield and two side bars. SpawnMaw
 * spends both pools to add a RingOfFire to the FieldManager. It also launches a FreeWisp for each
 * active EvilWisp. Update must run before Draw, since Draw reads the velocity, bar scales and
 * shield angle that Update computes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd
{
    class Player
    {
        /// <summary>
        /// Ratio from Resolution.GetResolutionRatio(). It scales sprite sizes, draw scales and the
        /// velocity thresholds in Draw, so they follow the screen size.
        /// </summary>
        float resScale;
        float opacity;
        float scale, speed, joystickSpeedMod;
        bool trapLaid, lasered;
        bool boltsActive;
        float msSinceBolted, msBoltThreshold;
        int deathAnimationCounter;
        Vector2 vecDirection;
        Vector2 instantaneousVelocity;
        Vector2 position, prevPosition, playerOrigin;
        Line[] hitLines;
        EvilWisp[] evilWisps;
        List<FreeWisp> freeWisps;
        Texture2D dustSprite;
        /// <summary>
        /// maxEnergyBarLength and maxMawEnergyBarLength are pixel distances. Update multiplies them
        /// by the fill fraction to get each bar's vertical scale.
        /// </summary>
        float energy, maxEnergy, maxEnergyBarLength, mawEnergy, maxMawEnergy, maxMawEnergyBarLength, orangeSilOpacity;
        /// <summary>
        /// mawDepleteThreshold is the number of milliseconds between one-point drops of mawEnergy.
        /// msSinceMawDeplete accumulates toward it only while mawEnergy is positive.
        /// </summary>
        float mawDepleteThreshold, msSinceMawDeplete;
        Vector2 energyBarPos, energyTextPosition, energyBarOrigin, energyBarScale, energyContainerPos, energyContainerOrigin;
        Vector2 mawEnergyBarPos, mawTextPosition, mawEnergyBarOrigin, mawEnergyBarScale;
        Vector2 orangeSilOrigin, energyTextOrigin;
        /// <summary>
        /// refDragVect is the per-frame drag delta added to position. oldCoords and newCoords hold
        /// the scaled touch point from the previous and current frames.
        /// </summary>
        Vector2 oldRefVect, newRefVect, refDragVect, newCoords, oldCoords;
        MouseState newState, oldState;
        Texture2D energyBarSegSprite, energyBarSegSheet, ringOfFireSprite, emberSpriteSheet, energyBarContainerSprite, eyesOpeningSheet, eyesClosingSheet, eyesOpenedSprite;
        Texture2D endcapSprite, segmentSprite, playerOrangeSilSprite, shieldBubbleSprite, shieldBubbleReflectionSprite, playerHealingSheet;
        Texture2D evilWispSprite, bloodExplosionSprite;
        Animation energyBarPulse, playerHealingAnimation;
        List<DyingSoul> embers;
        bool embersLaunched;
        Rectangle energyRect;
        SoundEffect mawOpeningSound;
        List<LightningBolt> bolts;
        float conversionRadius, xP, yP;
        float msSinceClicked, msDoubleClickLimit;
        List<InputSnapshot> inputs;
        float radianHeading;
        float msSincePulsed, msPulseThreshold, pulseOpacity, pulseScale;
        Rectangle shipBox;
        Rectangle rotatedBox;
        /// <summary>
        /// Bound lines from CollisionManager.GenerateBoundLines, built once in the constructor from
        /// the initial shipBox.
        /// </summary>
        Line[] lines;
        //DEBUG
        Texture2D white;
        Texture2D shipSprite, middleSprite, bankLeftSprite, bankRightSprite, dipForwardSprite, shipAlternateSprite;
        Vector2 pulseOrigin, playWindowOrigin;
        List<Vector2> prevPositions;
        int maxPrevPosListSize, positionsToRemove;
        Texture2D explosionSpriteSheet;
        Animation explosionAnimation;
        /// <summary>
        /// Play window size from Resolution. These values are the right and bottom limits in
        /// Update's clamps, and they place both bars.
        /// </summary>
        public int _width, _height;
        ContentManager contentManager;
        GraphicsDevice graphicsDevice;
        FieldManager fieldManager;
        bool isAlive, godMode;
        SpriteFont UI_font;
        Vector2 shieldOrigin, shieldPosition;
        /// <summary>
        /// Update subtracts speed times elapsed seconds, so a negative speed turns the shield
        /// forward. At -20 and a 16 ms frame, shieldRadians grows by 0.32.
        /// </summary>
        float shieldRotationSpeed, shieldRadians;

        public bool Lasered
        {
            get { return lasered; }
            set { lasered = value; }
        }

        public bool TrapLaid
        {
            get{return trapLaid;}
            set{trapLaid = value;}
        }

        public Vector2 InstantaneousVelocity
        {
            get { return instantaneousVelocity; }
        }

        public Line[] HitLines { get { return hitLines; } }

        public EvilWisp[] EvilWisps { get { return evilWisps; } }

        public List<FreeWisp> FreeWisps { get { return freeWisps; } }

        /// <summary>
        /// Energy as a share of 0 to 100. For example, 12.5 of 50 gives 25.
        /// </summary>
        public float EnergyPercent { get { return (energy / maxEnergy) * 100;} }
        /// <summary>
        /// Feeds the orange silhouette opacity in Draw.
        /// </summary>
        public float MawEnergyPercent { get { return (mawEnergy / maxMawEnergy) * 100; } }

        /// <summary>
        /// Unchecked setter. The wisp activation thresholds and the maw bar fill in Update are both
        /// fractions of this value, so changing it shifts them.
        /// </summary>
        public float MaxMawEnergy
        {
            get{return maxMawEnergy;}
            set { maxMawEnergy = value; }
        }

        public Vector2 EnergyBarPos { get { return energyBarPos; } }
        public Vector2 MawEnergyBarPos { get { return mawEnergyBarPos; } }
        public Rectangle EnergyRect { get { return energyRect; }}

        /// <summary>
        /// Unlike IncrementEnergy, this setter applies no upper or lower bound.
        /// </summary>
        public float Energy
        {
            get { return energy; }
            set { energy = value; }
        }

        public float MawEnergy
        {
            get { return mawEnergy; }
            // Values above maxMawEnergy are ignored, not clamped. With a max of 100, setting 120
            // keeps the old value. Negative values pass, and Update raises them to zero.
            set { if (value <= maxMawEnergy)
                    mawEnergy = value; }
        }

        public float MaxEnergy
        {
            get { return maxEnergy;}
        }

        public float ConversionRadius { get { return conversionRadius; } }

        public Vector2 PlayerOrigin
        {
            get { return playerOrigin; }
        }

        public float RadianHeading { get { return radianHeading; } }

        public Vector2 Position
        {
            get { return position; }
            set{position = value;}
        }

        public Vector2 PrevPosition
        { get { return prevPosition; } }

        /// <summary>
        /// One third of the current sprite width in scaled pixels. Draw swaps shipSprite each
        /// frame, so the radius follows whichever sprite was last chosen.
        /// </summary>
        public float Radius
        { get { return (this.shipSprite.Width/3)*resScale; } }

        public Rectangle ShipBox { get{return shipBox;} }
        public Rectangle RotatedBox { get { return rotatedBox; } }
        public Line[] Lines { get { return lines; } }
        public bool IsAlive { get{return isAlive;} set{isAlive = value;}}
        public bool GodMode { get { return godMode; } set { godMode = value; } }
        public Texture2D ShipSprite { get{return shipSprite;}}

        /// <summary>
        /// Position, opacity and the FieldManager come from the caller. The ContentManager and
        /// GraphicsDevice are pulled from GameServices, so both must be registered before a Player
        /// is built.
        /// </summary>
        public Player(Vector2 newPosition, float newOpacity, float newScale, FieldManager newFieldManager)
        {
            this.Position = newPosition;
            this.opacity = newOpacity;
            _width = Resolution.PlayWindowWidth;
            _height = Resolution.PlayWindowHeight;
            this.playWindowOrigin = Resolution.PlayWindowOrigin;
            this.fieldManager = newFieldManager;
            inputs = new List<InputSnapshot>();
            resScale = Resolution.GetResolutionRatio();
            trapLaid=false;
            msSinceClicked = 0;
            msDoubleClickLimit = 400;
            IsAlive = true;
            GodMode = false;
            lasered = false;
            oldRefVect = position;
            newRefVect = position;
            refDragVect = newRefVect - oldRefVect;
            contentManager = GameServices.GetService<ContentManager>();
            graphicsDevice = GameServices.GetService<GraphicsDevice>();
            UI_font = contentManager.Load<SpriteFont>("SpriteFonts/TestFont");
            middleSprite = contentManager.Load<Texture2D>("Ships/player_ship_12_sprite");
            bankLeftSprite = contentManager.Load<Texture2D>("Ships/player_banking_left_sprite");
            bankRightSprite = contentManager.Load<Texture2D>("Ships/player_banking_right_sprite");
            dipForwardSprite = contentManager.Load<Texture2D>("Ships/player_dipping_forward_sprite");
            // shipSprite must be set here, before playerOrigin, hitLines and shipBox read its size
            // below.
            shipSprite = middleSprite;
            playerOrangeSilSprite = contentManager.Load<Texture2D>("Ships/player_orange_sil_sprite");
            playerHealingSheet = contentManager.Load<Texture2D>("Ships/player_blinking_sheet");
            energyBarSegSprite = contentManager.Load<Texture2D>("Ships/energy_bar_sprite_3");
            energyBarSegSheet = contentManager.Load<Texture2D>("Ships/energy_bar_sheet");
            energyBarContainerSprite = contentManager.Load<Texture2D>("Ships/energy_bar_container_sprite");
            dustSprite = contentManager.Load<Texture2D>("Ships/fairy_dust_sprite");
            ringOfFireSprite = contentManager.Load<Texture2D>("Ships/maw_sprite_1");
            emberSpriteSheet = contentManager.Load<Texture2D>("Ships/ember_spritesheet_2");
            eyesClosingSheet = contentManager.Load<Texture2D>("Ships/eyes_closing_sheet");
            eyesOpeningSheet = contentManager.Load<Texture2D>("Ships/eyes_opening_sheet");
            eyesOpenedSprite = contentManager.Load<Texture2D>("Ships/eyes_opened_sprite");
            shieldBubbleSprite = contentManager.Load<Texture2D>("Ships/shield_bubble_sprite");
            shieldBubbleReflectionSprite = contentManager.Load<Texture2D>("Ships/shield_bubble_reflection_sprite");
            evilWispSprite = contentManager.Load<Texture2D>("Ships/spear_sprite4");
            bloodExplosionSprite = contentManager.Load<Texture2D>("Ships/blood_explosion_sprite");
            embers = new List<DyingSoul>();
            playerHealingAnimation = new Animation(position, playerHealingSheet, Color.White, new Vector2(2,1), 100, new Vector2(resScale, resScale), 0f, 1f, true, "middle");
            playerOrigin = new Vector2(shipSprite.Width/2, shipSprite.Height*.5f);
            hitLines = new Line[2];
            // Upper hit line: a horizontal segment one third of the scaled width wide, Height/2.7
            // above center. For a 90 px wide scaled sprite, it runs from 15 px left to 15 px right
            // of center.
            hitLines[0] = new Line(position.X - (shipSprite.Width * resScale)/6, position.Y - (shipSprite.Height*resScale)/2.7f,
                                                    position.X + (shipSprite.Width * resScale) / 6, position.Y - (shipSprite.Height * resScale) / 2.7f);
            // Lower hit line: a segment 0.8 of the scaled width wide, Height/2.5 below center.
            // With the same 90 px sprite, it runs 36 px each side.
            hitLines[1] = new Line(position.X - (shipSprite.Width * resScale)/2.5f, position.Y + (shipSprite.Height*resScale)/2.5f,
                                                    position.X + (shipSprite.Width * resScale) / 2.5f, position.Y + (shipSprite.Height * resScale) / 2.5f);
            prevPositions = new List<Vector2>();
            maxPrevPosListSize = 31;
            positionsToRemove = 0;
            maxEnergy = 50;
            // Starts at a quarter of the maximum, 12.5 of 50. That is below the half-full level
            // that unlocks the shield, the pulse and the maw.
            energy = maxEnergy/4;
            // The energy bar's base sits at the left edge, 83% down the play window.
            energyBarPos = new Vector2(0, _height * 0.83f);
            energyTextPosition = new Vector2(energyBarSegSprite.Width, _height * 0.85f);
            energyTextOrigin = new Vector2(UI_font.MeasureString("M").X * 0.5f, 0);
            // The bar's full length is the distance from the base to a point 58% down, offset half
            // a segment width. With a height of 800, that is a 200 px rise plus a small horizontal
            // part.
            Vector2 maxEnergyBarPoint = new Vector2(energyBarSegSprite.Width * 0.5f, _height * 0.58f);
            maxEnergyBarLength = (maxEnergyBarPoint - energyBarPos).Length();
            energyContainerPos = energyBarPos;
            energyContainerOrigin = new Vector2(0, energyBarContainerSprite.Height);
            // Pulsing sheet of five frames at 70 ms, anchored bottom-left at the bar base. Update
            // resizes it to the current fill.
            energyBarPulse = new Animation(energyBarPos, energyBarSegSheet, Color.White, new Vector2(5,1), 70, new Vector2(2*resScale, 2*resScale), 0f, 1f, true, "bottom left");
            mawEnergy = 0;
            maxMawEnergy = 100;
            // The maw bar mirrors the energy bar on the right edge of the play window.
            mawEnergyBarPos = new Vector2(_width, _height * 0.83f);
            mawTextPosition = new Vector2(_width - energyBarSegSprite.Width, _height * 0.85f);
            Vector2 maxMawEnergyBarPoint = new Vector2(_width - energyBarSegSprite.Width * 0.5f, _height * 0.58f);
            maxMawEnergyBarLength = (maxMawEnergyBarPoint - mawEnergyBarPos).Length();
            mawDepleteThreshold = 1000f;
            msSinceMawDeplete = 0;
            orangeSilOpacity = 0.15f;
            orangeSilOrigin = new Vector2(playerOrangeSilSprite.Width / 2f, playerOrangeSilSprite.Height / 2f);
            mawOpeningSound = contentManager.Load<SoundEffect>("Sound Effects/maw_choir_effect3");
            // Exposed through ConversionRadius, a quarter of the play width.
            conversionRadius = _width / 4f;
            
            // Box of the scaled sprite size, centered on the start position. Update later moves
            // only its X and Y.
            shipBox = new Rectangle((int)(position.X - shipSprite.Width*resScale/2), (int)(position.Y - shipSprite.Height*resScale/2), 
                                    (int)(shipSprite.Width * resScale), (int)(shipSprite.Height * resScale));
            lines = CollisionManager.GenerateBoundLines(ShipSprite,shipBox, 4);

            // 1x1 white texture that DrawBorders stretches into lines.
            white = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
            white.SetData<Color>(new Color[] { Color.White });
            freeWisps = new List<FreeWisp>();
            evilWisps = new EvilWisp[4];
            // Four wisps, placed at 0, 90, 180 and 270 degrees.
            for (int i = 0; i < evilWisps.Count(); i++)
            {
                evilWisps[i] = new EvilWisp(evilWispSprite, dustSprite, position, MyMathHelper.DegreesToRadians(i*90));
            }
            explosionSpriteSheet = contentManager.Load<Texture2D>("Ships/player_12_exploding_sheet");
            deathAnimationCounter = 0;
            // Non-looping seven-frame explosion, played by Update and Draw once isAlive is false.
            explosionAnimation = new Animation(Position, explosionSpriteSheet, Color.White, new Vector2(7, 1), 70, new Vector2(resScale, resScale), 0f, 1f, false, "middle");
            embersLaunched = false;
            shieldRadians = 0;
            shieldRotationSpeed = -20f ;
            shieldOrigin = new Vector2(shieldBubbleSprite.Width * 0.5f, shieldBubbleSprite.Height * 0.5f);
        }

        /// <summary>
        /// Adds one point and caps at maxEnergy, so calling at 50 leaves 50.
        /// </summary>
        public void IncrementEnergy()
        {
            energy++;
            if (energy > maxEnergy)
                energy = maxEnergy;
        }

        /// <summary>
        /// Empties both pools at once. It leaves trapLaid and the wisps untouched, but the wisps go
        /// inactive on the next Update because mawEnergy is zero.
        /// </summary>
        public void DrainEnergy()
        {
            energy = 0;
            mawEnergy = 0;
        }

        /// <summary>
        /// The RingOfFire gets the current energy before energy is zeroed below, so the ring
        /// carries the amount spent. Reordering those lines would hand it zero.
        /// </summary>
        void SpawnMaw()
        {
            fieldManager.Rings.Add(new RingOfFire(ringOfFireSprite, emberSpriteSheet, eyesOpeningSheet, eyesClosingSheet, eyesOpenedSprite, position, energy, this));
            mawEnergy = 0;
            energy = 0;
            trapLaid = true;
            fieldManager.MawSpawns++;
            // Each wisp active at this moment launches a FreeWisp from the ship to the wisp's
            // position. The EvilWisps go inactive on the next Update, since mawEnergy is now zero.
            foreach (EvilWisp wisp in evilWisps)
            {
                if (wisp.Active)
                {
                    freeWisps.Add(new FreeWisp(evilWispSprite, dustSprite, bloodExplosionSprite, position, wisp.Position, 0f));
                }
            }
            mawOpeningSound.Play(VolumeControl.EffectVolume, 0f, 0f);
        }

        /// <summary>
        /// Stores this frame's input list, advances wisps, death and movement, then recomputes
        /// collision shapes, velocity, bar scales, maw decay and shield angle, in that order.
        /// </summary>
        public void Update(GameTime gameTime, List<InputSnapshot> newInputs)
        {
            inputs = newInputs;
            msSinceClicked += gameTime.ElapsedGameTime.Milliseconds;
            
            for (int i = 0; i < evilWisps.Count(); i++)
            {
                evilWisps[i].Update(gameTime, position);
                // Wisp i turns on once mawEnergy reaches 21% of the max times (i + 1). With a max
                // of 100, the thresholds are 21, 42, 63 and 84. A fall below the threshold turns
                // the wisp off again.
                if (mawEnergy >= (maxMawEnergy * 0.21f * i) + (maxMawEnergy * 0.21f))
                {
                    evilWisps[i].Active = true;
                }
                else
                { 
                    evilWisps[i].Active = false;
                }
            }
            // Iterates backwards so RemoveAt does not skip items. Active is checked again after
            // Update, so a wisp that finishes this frame is removed at once.
            for (int i = freeWisps.Count() - 1; i >= 0; i--)
            {
                if (freeWisps[i].Active)
                {
                    freeWisps[i].AquireTarget(fieldManager.Ships);
                    freeWisps[i].Update(gameTime, position);
                }
                if (!freeWisps[i].Active)
                    freeWisps.RemoveAt(i);
            }
            // The death counter ticks once per Update. Draw stops showing the ship sprite after
            // five ticks.
            if (!isAlive && explosionAnimation != null)
            {
                deathAnimationCounter++;
                explosionAnimation.Update(gameTime, position, 0);
            }
            if (IsAlive)
            {
                // A maw can spawn only while no ring exists and energy is at least half (25 of
                // 50), and only when the Maw input is present.
                if (fieldManager.Rings.Count == 0)
                {
                    if (energy >= maxEnergy * 0.5f)
                    {
                        if (InputTranslator.Contains(InputSnapshot.TranslatedInput.Maw, inputs))
                            SpawnMaw();
                    }
                }
                // On touch down, oldCoords is set to the same point, so the first frame moves the
                // ship by zero. The location always comes from the first snapshot in newInputs.
                if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchDown, inputs))
                {
                    newCoords = GameStateManager.GetTouchScale(newInputs[0].Loc);
                    oldCoords = newCoords;
                    refDragVect = newCoords - oldCoords;
                }
                else if (InputTranslator.Contains(InputSnapshot.TranslatedInput.TouchHold, inputs))
                {
                    // While holding, the delta is the scaled touch movement since the previous
                    // frame. The ship follows the finger relatively rather than jumping to it.
                    newCoords = GameStateManager.GetTouchScale(newInputs[0].Loc);
                    refDragVect = newCoords - oldCoords;
                }
                else
                {
                    // Without touch input, the ship stays put.
                    refDragVect = new Vector2(0, 0);
                }
                position = position + refDragVect;
                oldCoords = newCoords;
                shieldPosition = position;
            }
            // The two clamps per axis combine to keep the center half a sprite inside the play
            // window. On Y, an extra 33 scaled pixels is kept clear at the top. This also runs
            // when the ship is dead.
            xP = Position.X;
            yP = Position.Y;
            xP = MathHelper.Clamp(xP, playWindowOrigin.X, _width - shipSprite.Width*resScale / 2);
            xP = MathHelper.Clamp(xP, playWindowOrigin.X + shipSprite.Width*resScale / 2, _width);
            yP = MathHelper.Clamp(yP, playWindowOrigin.Y, _height - shipSprite.Height*resScale / 2);
            yP = MathHelper.Clamp(yP, playWindowOrigin.Y + (33 * resScale) + shipSprite.Height*resScale / 2, _height);
            Position = new Vector2(xP, yP);
            // Hit lines are rebuilt from the clamped position with the same offsets as in the
            // constructor.
            hitLines[0] = new Line(position.X - (shipSprite.Width * resScale)/6, position.Y - (shipSprite.Height*resScale)/2.7f,
                                                    position.X + (shipSprite.Width * resScale) / 6, position.Y - (shipSprite.Height * resScale) / 2.7f);
            hitLines[1] = new Line(position.X - (shipSprite.Width * resScale)/2.5f, position.Y + (shipSprite.Height*resScale)/2.5f,
                                                    position.X + (shipSprite.Width * resScale) / 2.5f, position.Y + (shipSprite.Height * resScale) / 2.5f);
            // Only the box's corner moves. Its size stays at the constructor's sprite dimensions.
            shipBox.X = (int)(position.X - shipSprite.Width * resScale / 2);
            shipBox.Y = (int)(position.Y - shipSprite.Height * resScale / 2);
            rotatedBox = CollisionManager.GetBoundsWithRotation(shipBox, radianHeading);
            // Displacement during this frame. prevPosition is updated after it, so the next frame
            // measures from here. Draw uses this value to choose the banking sprite.
            instantaneousVelocity = position - prevPosition;
            prevPosition = position;
            // The blinking animation advances only while the FieldManager's post-hit timer is
            // under its invulnerability delay.
            if (fieldManager.MsSincePlayerHit < fieldManager.MsPlayerInvulnerabilityDelay)
            {
                playerHealingAnimation.Update(gameTime, position, 0);
            }
            // The vertical scale is the fill fraction times the bar length. Half energy gives half
            // of maxEnergyBarLength.
            energyBarScale = new Vector2(1f * resScale, (energy / maxEnergy) * maxEnergyBarLength);
            energyBarOrigin = new Vector2(0, energyBarSegSprite.Height);
            mawEnergyBarScale = new Vector2(1f * resScale, (mawEnergy / maxMawEnergy) * maxMawEnergyBarLength);
            mawEnergyBarOrigin = new Vector2(energyBarSegSprite.Width, energyBarSegSprite.Height);
            energyBarPulse.UpdateScale(new Vector2(energyBarScale.X, energyBarScale.Y));
            // The pulse animation advances only above half energy.
            if(energy > maxEnergy / 2)
                energyBarPulse.Update(gameTime);
            if (mawEnergy > 0)
            {
                // Drains one point per second of accumulated time. At 16 ms frames, that is about
                // every 63 frames. The timer holds its leftover when mawEnergy reaches zero.
                msSinceMawDeplete += gameTime.ElapsedGameTime.Milliseconds;
                if (msSinceMawDeplete >= mawDepleteThreshold)
                {
                    msSinceMawDeplete = 0;
                    mawEnergy -= 1;
                }
            }
            if (mawEnergy < 0)
                mawEnergy = 0;
            
            shieldRadians -= (shieldRotationSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000);
        }

        /// <summary>
        /// The sprite choice uses the velocity from the last Update. Wisps are drawn before the
        /// ship so they appear beneath it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Horizontal movement takes priority over forward movement. With resScale 1, a
            // velocity of (-2, -3) banks left instead of dipping forward.
            if (instantaneousVelocity.X < -0.8f * resScale)
            { 
                shipSprite = bankLeftSprite;
            }
            else if (instantaneousVelocity.X > 0.8f * resScale)
            {
                shipSprite = bankRightSprite;
            }
            else if (instantaneousVelocity.Y < -1f * resScale)
            {
                shipSprite = dipForwardSprite;
            }
            else
            {
                shipSprite = middleSprite;
            }
            // The origin is recomputed because the chosen sprite may differ in size from the last
            // one.
            playerOrigin = new Vector2(shipSprite.Width / 2, shipSprite.Height / 2);

            if (!isAlive && explosionAnimation != null)
            {
                // The wreck shows for the first five Updates after death, and the explosion is
                // drawn over it.
                if (deathAnimationCounter < 5)
                    spriteBatch.Draw(shipSprite, position, null, Color.White * opacity, 0, new Vector2(shipSprite.Width / 2, shipSprite.Height * (.5f)), (resScale), 0, 0);
                explosionAnimation.Draw(spriteBatch);
            }
            if (isAlive)
            {
                if (godMode)
                {
                    // God mode draws only a half-opacity aqua ship, with no wisps, healing blink
                    // or silhouette.
                    spriteBatch.Draw(shipSprite, position, null, Color.Aqua * (opacity / 2), 0, playerOrigin, (resScale), 0, 0);
                }
                else
                {
                    for (int i = evilWisps.Count()-1; i >=0; i--)
                    {
                        if (evilWisps[i].Active)
                            evilWisps[i].Draw(spriteBatch);
                    }
                    for(int i = freeWisps.Count()-1; i >=0; i--)
                    {
                        if (freeWisps[i].Active)
                            freeWisps[i].Draw(spriteBatch);
                    }
                    spriteBatch.Draw(shipSprite, position, null, Color.White, 0, playerOrigin, (resScale), 0, 0);
                    if (fieldManager.MsSincePlayerHit < fieldManager.MsPlayerInvulnerabilityDelay)
                        playerHealingAnimation.Draw(spriteBatch);
                    // Silhouette opacity rises with maw energy. At 0% it is 0.15, and at 100% it
                    // is 0.15 + 100/300, about 0.48.
                    spriteBatch.Draw(playerOrangeSilSprite, position, null, Color.White * (orangeSilOpacity + MawEnergyPercent / 300), 0, orangeSilOrigin, (resScale), 0, 0);
                }
                // The shield bubble uses the same half-energy threshold as maw spawning. Only the
                // bubble rotates. The reflection stays fixed, centered with the bubble's origin.
                if (energy >= maxEnergy / 2)
                {
                    spriteBatch.Draw(shieldBubbleSprite, position, null, Color.White * 0.5f, shieldRadians, new Vector2(shieldBubbleSprite.Width * 0.5f, shieldBubbleSprite.Height * 0.5f), resScale, 0, 0);
                    spriteBatch.Draw(shieldBubbleReflectionSprite, position, null, Color.White, 0, new Vector2(shieldBubbleSprite.Width * 0.5f, shieldBubbleSprite.Height * 0.5f), resScale, 0, 0);
                }   
                
            }
            // Bars and labels are drawn whether or not the player is alive.
            spriteBatch.Draw(energyBarContainerSprite, energyContainerPos, null, Color.White, 0, energyContainerOrigin, new Vector2(resScale, resScale), 0, 0);
            spriteBatch.DrawString(UI_font, "E", energyTextPosition, Color.FloralWhite, 0, energyTextOrigin, 1 * resScale, 0, 0);
            if (energy > 0)
            {
                // At half energy or above, the animated pulse replaces the static segment. The
                // pulse already carries the fill scale set in Update.
                if (energy >= maxEnergy / 2)
                {
                    energyBarPulse.Draw(spriteBatch);
                }
                else
                    spriteBatch.Draw(energyBarSegSprite, energyBarPos, null, Color.WhiteSmoke * 0.9f, 0, energyBarOrigin, energyBarScale, 0, 0);
            }
            // The right-hand container is shifted left by its scaled width, so its edge meets the
            // play window's right side.
            spriteBatch.Draw(energyBarContainerSprite, new Vector2(mawEnergyBarPos.X - energyBarContainerSprite.Width * resScale, mawEnergyBarPos.Y), null, Color.White, 0, energyContainerOrigin, new Vector2(resScale, resScale), 0, 0);
            spriteBatch.DrawString(UI_font, "M", mawTextPosition, Color.FloralWhite, 0, energyTextOrigin, 1 * resScale, 0, 0);
            if (mawEnergy > 0)
                spriteBatch.Draw(energyBarSegSprite, mawEnergyBarPos, null, Color.Orange * 0.9f, 0, mawEnergyBarOrigin, mawEnergyBarScale, 0, 0);
        }
        /// <summary>
        /// Outlines rect with 1 px lines from the white texture. The bottom and right lines sit at
        /// Y + Height and X + Width, one pixel outside the rectangle's last row and column.
        /// </summary>
        private void DrawBorders(Rectangle rect, SpriteBatch spriteBatch)
        {
            Rectangle lineRec = new Rectangle(rect.X, rect.Y, rect.Width, 1);
            spriteBatch.Draw(white, lineRec, Color.White);
            lineRec.Y = rect.Y + rect.Height;
            spriteBatch.Draw(white, lineRec, Color.White);
            lineRec.Height = rect.Height;
            lineRec.Width = 1;
            lineRec.Y = rect.Y;
            spriteBatch.Draw(white, lineRec, Color.White);
            lineRec.X = rect.X + rect.Width;
            spriteBatch.Draw(white, lineRec, Color.White);
        }
    }
}
