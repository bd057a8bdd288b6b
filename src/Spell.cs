/*
 * Draws a circular spell area whose size follows a particle count, with an optional staged fade-in
 * and a halo that shows when the player is near. The radius is recalculated from finalSize
 * whenever the size changes, and Draw scales the spell texture from that radius. Each Update
 * applies the fade-in, rebuilds the drawn center from its base position plus any active named
 * oscillation offsets, and fades the halo in or out by the isGettingClose flag. The halo uses the
 * good or bad texture depending on whether futureParticleCount reaches the player's particle
 * count.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit
{
    class Spell : SharedData
    {
        #region Vars

        /// <summary>
        /// Derived from finalSize by CalculateRadius whenever the size changes.
        /// </summary>
        int radius;
        public Vector2 center;
        /// <summary>
        /// Resting position; center is rebuilt from it every Update so oscillation offsets do not
        /// pile up across frames.
        /// </summary>
        Vector2 baseCenter;

        int finalSize;
        /// <summary>
        /// Compared with the player's particle count to pick the halo texture; it starts equal to
        /// the constructor size.
        /// </summary>
        public int futureParticleCount;

        string closeHaloGood;
        string closeHaloBad;
        bool tooBigForPlayer;

        /// <summary>
        /// Set from outside the class; decides whether the halo fades in or out.
        /// </summary>
        public bool isGettingClose;

        bool hidden;

        float closeHaloAlpha;
        SpellType spellType;
        bool controlledFading;
        float fadeRate;
        bool silent;

        #endregion

        #region Properties

        public bool IsSilent
        {
            get
            {
                return silent;
            }
        }
        public int FinalSize
        {
            get
            {
                return finalSize;
            }
            set
            {
                finalSize = value;
                CalculateRadius();
            }
        }
        public bool Hidden
        {
            get
            {
                return hidden;
            }
            // Hiding zeroes alpha, but unhiding leaves alpha unchanged; BeginHiddenFadeIn raises
            // it again and clears hidden when it reaches 1.
            set
            {
                hidden = value;
                if (hidden)
                    alpha = 0;
            }
        }
        public int CurrentSize
        {
            get
            {
                return radius;
            }
        }
        public SpellType MyType
        {
            get
            {
                return spellType;
            }
        }

        #endregion

        #region Constructor

        public Spell(SpellType spellType, Vector2 cent, int size, bool isSilent)
        {
            silent = isSilent;
            this.spellType = spellType;
            finalSize = size;
            futureParticleCount = size;
            revealStageRemove = 1000; // it is always removed

            // imageKey matches the name of each listed spell type; any other type keeps the
            // inherited imageKey.
            switch (spellType)
            {
                case SpellType.Reveal:
                    imageKey = "Reveal";
                    break;
                case SpellType.Shield:
                    imageKey = "Shield";
                    break;
                case SpellType.ShieldAbsorb:
                    imageKey = "ShieldAbsorb";
                    break;
                case SpellType.SummonSpirit:
                    imageKey = "SummonSpirit";
                    break;
                case SpellType.ShieldMirror:
                    imageKey = "ShieldMirror";
                    break;
                case SpellType.LeechDestroy:
                    imageKey = "LeechDestroy";
                    break;
                case SpellType.TimeStop:
                    imageKey = "TimeStop";
                    break;
                case SpellType.Conversion:
                    imageKey = "Conversion";
                    break;
            }
            center = cent;
            baseCenter = center;
            CalculateRadius();

            closeHaloBad = "HaloPurple";
            closeHaloGood = "HaloGood";
            alpha = 1;
        }
        /// <summary>
        /// Treats finalSize times 50 as the area of a circle, so radius = sqrt(size * 50 / π),
        /// truncated. For example, size 10 gives sqrt(159.2) ≈ 12.6, so 12, and size 1 gives 3.
        /// </summary>
        private void CalculateRadius()
        {
            radius = (int)Math.Sqrt((finalSize * 50) / Math.PI);

            // spell area can never be zero unless finalSize is zero
            if (radius == 0 && finalSize != 0)
                radius = 1;
        }

        #endregion

        #region Modification

        public void BeginHiddenFadeIn()
        {
            controlledFading = true;
            fadeRate = 0.012f;
        }

        // for battleArea spells, as it is linked to particles layed
        public void SizeDown()
        {
            // Unlike DecreaseSize, this has no lower bound on finalSize.
            finalSize--;
            CalculateRadius();
        }
        public void IncreaseSize()
        {
            finalSize++;
            CalculateRadius();
        }
        public void DecreaseSize()
        {
            // Keeps finalSize at least 1.
            if (finalSize > 1)
            {
                finalSize--;
                CalculateRadius();
            }
        }

        #endregion

        public override void Update(GameTime gameTime)
        {
            // controlled fading that isn't instantaneous
            if (controlledFading)
            {
                // rate to disappear gets faster...
                if (alpha > 0.118f && fadeRate == 0.012f)
                    fadeRate = 0.008f;

                else if (alpha > 0.250f && fadeRate == 0.008f)
                    fadeRate = 0.004f;

                // ...until disappering is very fast, then slows down again to appear
                else if (alpha > 0.500f && fadeRate == 0.004f)
                    fadeRate = 0.025f;

                // The rate steps once per frame, not by elapsed time, and each step fires only
                // from the stage before it. It is 0.012 until alpha passes 0.118, 0.008 until
                // 0.25, 0.004 until 0.5, then 0.025. From 0 that takes roughly 10, 17, 62 and 20
                // frames.
                alpha += fadeRate;

                // Reaching full alpha ends the fade and clears hidden, so the halo logic below
                // runs again.
                if (alpha >= 1)
                {
                    controlledFading = false;
                    alpha = 1;
                    hidden = false;
                }
            }

            // Reset to the base position first, then add every listed oscillation offset present
            // this frame.
            center = baseCenter;

            foreach (string name in oscNames)
            {
                if (GlobalData.oscillations.ContainsKey(name))
                {
                    center += GlobalData.oscillations[name].offset;
                    GlobalData.oscillations[name].beingUsed = true;
                }
            }

            // While hidden, the halo alpha and colour choice are not updated at all.
            if (!hidden)
            {
                // Halo alpha moves by elapsed milliseconds divided by 333, so a full fade in or
                // out takes about a third of a second.
                float rate = 333;

                    // add alpha if close
                    if (isGettingClose)
                    {
                        // if doesn't have enough particles, bad halo!
                        if (futureParticleCount >= Screens.GameplayScreen.player.Particles)
                            tooBigForPlayer = true;
                        else
                            tooBigForPlayer = false;

                        // add alpah
                        if (closeHaloAlpha < 1)
                        {
                            closeHaloAlpha += gameTime.ElapsedGameTime.Milliseconds / rate;
                            if (closeHaloAlpha > 1)
                                closeHaloAlpha = 1;
                        }
                    }
                    else if (closeHaloAlpha > 0) // take away alpha if not close
                    {
                        // tooBigForPlayer is recomputed only while close or while the halo is
                        // still fading out; once the halo is gone it keeps its last value.
                        if (futureParticleCount >= Screens.GameplayScreen.player.Particles)
                            tooBigForPlayer = true;
                        else
                            tooBigForPlayer = false;

                        closeHaloAlpha -= gameTime.ElapsedGameTime.Milliseconds / rate;
                        if (closeHaloAlpha < 0)
                            closeHaloAlpha = 0;
                    }
            }

            base.Update(gameTime);
        }

        public void Draw(SpriteBatch sb)
        {
            // Scale grows with the radius; for example, radius 12 gives 0.042.
            float scale = radius * 0.0035f;

            // ShieldAbsorb's texture is drawn at double scale; the halo halves it back below, so
            // its halo has the same size as other spells of equal radius.
            if (spellType == SpellType.ShieldAbsorb)
                scale *= 2;

            sb.Draw(TextureManager.Texture(imageKey).texture, center, TextureManager.Texture(imageKey).rectangle, Color.White * alpha, 0, TextureManager.Texture(imageKey).origin, scale, SpriteEffects.None, 0);

            // draw close halo
            if (closeHaloAlpha > 0)
            {
                if (spellType == SpellType.ShieldAbsorb)
                    scale /= 2;

                // The purple halo shows when futureParticleCount is at least the player's particle
                // count; otherwise the good halo shows.
                if (tooBigForPlayer)
                    sb.Draw(TextureManager.Texture(closeHaloBad).texture, center, TextureManager.Texture(closeHaloBad).rectangle, Color.White * closeHaloAlpha, 0, TextureManager.Texture(closeHaloBad).origin, scale, SpriteEffects.None, 0);
                else
                    sb.Draw(TextureManager.Texture(closeHaloGood).texture, center, TextureManager.Texture(closeHaloGood).rectangle, Color.White * closeHaloAlpha, 0, TextureManager.Texture(closeHaloGood).origin, scale, SpriteEffects.None, 0);
            }
        }
    }
}
