/*
 * Runs a timed circular trap at a fixed point. Its ring sprite grows, throws embers around its
 * edge and then shrinks, while an eyes animation opens, holds and closes over it. Energy drains at
 * a fifth of the player's MaxEnergy per second, so the starting energy sets the whole lifetime,
 * and the constructor derives the shrink and eye-closing times from it. Update must run every
 * frame to advance the timers, spawn and prune embers and drain energy; when energy runs out it
 * deactivates and clears the player's TrapLaid flag. Draw renders the ring, then the eyes, then
 * the embers.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkStarsAnd
{
    class RingOfFire
    {
		private float resScale;
        private Vector2 position, origin, eyesOpenedSpriteOrigin;
        private List<Animation> embers;
        private Animation eyesOpening; 
        private Animation eyesClosing;
        private bool fading;
        private Texture2D sprite, emberSheet, eyesOpeningSheet, eyesClosingSheet, eyesOpenedSprite;
        private Player player;
		private float radius, energy, maxScale, scale, msAlive, msShrinkCutOff, msEyesOpenDelay, msEyesStaticDelay, msEyesCloseDelay, msSinceFire, msFireThresh, energyFraction, startingEnergy;
        private bool isActive;

        public Vector2 Position
        {
            get { return position; }
        }

        public float Radius
        {
            // Half the sprite width times the current scale, so the radius follows the grow and
            // shrink.
            get { return radius * scale; }
        }

        public bool IsActive { get { return isActive; } set { isActive = value; } }

        public RingOfFire(Texture2D newSprite, Texture2D newEmberSheet, Texture2D newEyesOpeningSheet, Texture2D newEyesClosingSheet, 
            Texture2D newEyesOpenedSprite, Vector2 newPosition, float newEnergy, Player newPlayer)
        {
            energy = newEnergy;
            startingEnergy = newEnergy;
            sprite = newSprite;
            emberSheet = newEmberSheet;
            eyesOpeningSheet = newEyesOpeningSheet;
            eyesClosingSheet = newEyesClosingSheet;
            eyesOpenedSprite = newEyesOpenedSprite;
			resScale = Resolution.GetResolutionRatio ();
			maxScale = resScale;
            scale = 0.3f * resScale;
            position = newPosition;
            origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
            radius = sprite.Width / 2;
            player = newPlayer;
            isActive = true;
            msSinceFire = 0;
            msFireThresh = 60;
            msAlive = 0;
            // 1000 × energy / (MaxEnergy / 5) is the lifetime in ms. With MaxEnergy 100 and energy
            // 40 it is 2000 ms, so shrinking starts at 1400 ms and the eyes close from 1000 ms.
            msShrinkCutOff = ((1000) * energy / (player.MaxEnergy / 5f)) - 600;
            msEyesOpenDelay = 500;
            msEyesStaticDelay = 1080;
            msEyesCloseDelay = ((1000) * energy / (player.MaxEnergy / 5f)) - 1000;
            eyesOpenedSpriteOrigin = new Vector2(eyesOpenedSprite.Width / 2, eyesOpenedSprite.Height / 2);
            embers = new List<Animation>();
        }

        public void Update(GameTime gameTime)
        {
            msAlive += gameTime.ElapsedGameTime.Milliseconds;
            energyFraction = energy / startingEnergy;

            msSinceFire += gameTime.ElapsedGameTime.Milliseconds;
            if(msAlive < msShrinkCutOff)
            {
                if(msSinceFire >= msFireThresh)
                {                    
                    msSinceFire = 0;
                    // The embers per burst fall as energy drains. At full energy this gives 1 - 12
                    // = -11, then 1 - (int)(-14.3) = 15 embers; at half energy it gives 7, and
                    // below about one twelfth it gives none.
                    int particleRateMod = 1 - (int)(12 * energyFraction);
                    int numEmbers = 1 - (int)(particleRateMod * 1.3f);
                    for (int x = numEmbers; x > 0; x--)
                    {
                        float rotationAngle = MathHelper.ToRadians(MyMathHelper.RandomFloat(0, 360));
                        // Each ember gets a random angle and a distance within 5% of the current
                        // Radius.
                        Vector2 emberPosition = MyMathHelper.RevolveAroundPosition(position, MyMathHelper.RandomFloat(Radius * 0.95f, Radius * 1.05f), rotationAngle, 0);
                        embers.Add(new Animation(emberPosition + position, emberSheet, Color.White, new Vector2(8, 1), 50, new Vector2(resScale, resScale), 0, 1, false, "bottom middle"));
                    }
                }

				// The scale grows by 0.17 × resScale per update until it reaches maxScale;
				// starting from 0.3 × resScale, it passes that on the fifth step.
				if (scale < maxScale) {
					scale += 0.17f * resScale;
				}
            }
			else
				scale -= 0.2f * resScale;

            // This keeps the shrinking ring from being drawn with a negative scale.
            if(scale < 0)
                scale = 0;

            // Each eyes animation is created only once, on the first update where its delay has
            // been reached.
            if(eyesOpening == null && msAlive >= msEyesOpenDelay)
            {
				eyesOpening = new Animation (position, eyesOpeningSheet, Color.White, new Vector2 (4, 1), 70, new Vector2 (1 * resScale, 1 * resScale), 0, 0.75f, false, "middle");
            }

            if(eyesClosing == null && msAlive >= msEyesCloseDelay)
            {
				eyesClosing = new Animation (position, eyesClosingSheet, Color.White, new Vector2 (4, 1), 70, new Vector2 (1 * resScale, 1 * resScale), 0, 0.75f, false, "middle");
            } 

            if(embers.Count > 0)
            {
                for (int x = 0; x < embers.Count; x++)
                {
                    embers[x].Update(gameTime);
                }
            }

            if(eyesOpening != null && msAlive > msEyesOpenDelay)
            {                
                eyesOpening.Update(gameTime);
            }

            if(eyesClosing != null && msAlive > msEyesCloseDelay)
            {
                eyesClosing.Update(gameTime);
            }

            // The loop walks backwards so RemoveAt does not skip the entry that slides into the
            // freed index.
            for (int x = embers.Count - 1; x >= 0; x--)
            {
                if (embers[x].Finished == true)
                {
                    embers.RemoveAt(x);
                }
            }            

            //update energy
            energy -= (player.MaxEnergy / 5f) * (gameTime.ElapsedGameTime.Milliseconds / 1000f);
            if(energy <= 0)
            {
                isActive = false;
                player.TrapLaid = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
			spriteBatch.Draw (sprite, position, null, Color.OrangeRed, 0, origin, scale, SpriteEffects.None, 0.0f);

            if(eyesOpening != null && msAlive > msEyesOpenDelay)
            {
                eyesOpening.Draw(spriteBatch);
            }
            // The opened-eyes still shows once the opening animation finishes and stays until 10
            // ms past the close delay, so it overlaps the start of the closing animation.
            if(eyesOpening != null && eyesOpening.Finished == true && msAlive < (msEyesCloseDelay + 10))
            {
				spriteBatch.Draw (eyesOpenedSprite, position, null, Color.White * .75f, 0.0f, eyesOpenedSpriteOrigin, 1 * resScale, SpriteEffects.None, 0.0f);
            }
            if(eyesClosing != null && msAlive > msEyesCloseDelay)
            {
                eyesClosing.Draw(spriteBatch);
            }

            if(embers.Count > 0)
            {
                foreach(Animation ember in embers)
                {
                    ember.Draw(spriteBatch);
                }
            }
        }
    }
}
