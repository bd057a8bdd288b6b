using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class EnergyEmitter : SharedData
    {
        /// <summary>
        /// This is a fixed step per update, not scaled by elapsed time. Crossing the 0.3 band takes
        /// 75 updates.
        /// </summary>
        const float auraAlphaIncrease = 0.004f;

        public int time;
        public int timeToRelease;
        public int releasesTotal;

        public int energySize; // size of the Bead to shoot out
        public int energySpeed;

        public Vector2 center; // location of shooting, not of Generator
        public int releases;

        // fading aura information
        string imageAura;
        float auraAlpha;
        float auraAlphaMax;
        float auraAlphaMin;
        bool increasing;

        public EnergyEmitter(int timeToRelease, int releasesTotal, int energySize, int energySpeed, Vector2 center)
        {
            time = 0;
            this.timeToRelease = timeToRelease;
            this.releasesTotal = releasesTotal;
            releases = releasesTotal;
            this.energySize = energySize;
            this.energySpeed = energySpeed;
            this.center = center;
            imageKey = "EmitterRune";
            imageAura = "EmitterAura";

            alpha = 1;
            // This starts at the top of a full emitter's band; increasing starts false, so the
            // first pulse fades down.
            auraAlpha = 1;

            SetAuraAlphaLimits();
        }
        public override void Update(GameTime gameTime)
        {
            // Release timing freezes while paused, but the aura keeps pulsing.
            if (!GlobalData.paused)
                time += gameTime.ElapsedGameTime.Milliseconds;

            UpdateAuraAlpha();

            base.Update(gameTime);
        }

        public void Draw(SpriteBatch sb)
        {
            float scale = 0.30f;

            // draw aura first if need be
            if (auraAlpha > 0)
                sb.Draw(TextureManager.Texture(imageAura).texture, center, TextureManager.Texture(imageAura).rectangle, Color.White * auraAlpha, 0, TextureManager.Texture(imageAura).origin, scale * 2, SpriteEffects.None, 0);

            // draw rune
            sb.Draw(TextureManager.Texture(imageKey).texture, center, TextureManager.Texture(imageKey).rectangle, Color.White * alpha, 0, TextureManager.Texture(imageKey).origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Tells Generator whether to create a ball yet
        /// </summary>
        public bool ReadyToEmit()
        {
            // Time keeps building up off the gameplay screen, so a release may fire as soon as
            // gameplay resumes.
            if (releases == 0 || Killed || Screens.ScreenManager.CurrentScreenType != Screens.ScreenManager.ScreenType.Gameplay)
                return false;

            if (time >= timeToRelease) // assumes timeToRelease greater than elapsedTime / update speed
            {
                // Subtracting instead of zeroing keeps the leftover milliseconds. For example,
                // with timeToRelease 500 and time 530, time becomes 30, so the next release comes
                // 470 ms later. Only one release happens per call, however far time has run past.
                time -= timeToRelease; // takes care of overflow of time greater than timeToRelease
                releases--;

                // break the emitter
                if (releases == 0)
                    imageKey = "EmitterRuneBroken";

                SetAuraAlphaLimits();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Based on how many releases are left, the aura alpha oscillates between two values, as it does at all times
        /// (Alpha is based on whether orb is broken or not)
        /// </summary>
        private void SetAuraAlphaLimits()
        {
            // Once broken, only the floor drops to 0. With releases at 0, UpdateAuraAlpha always
            // takes the decreasing branch, so the aura fades to 0 and stays there, and Draw stops
            // drawing it.
            if (releases == 0)
            {
                auraAlphaMin = 0;
                increasing = false;
                return;
            }

            // The cast to float avoids integer division. The aura band is the fraction left plus
            // half the fraction spent, and is 0.3 wide. For example, 2 of 4 left gives max 0.75
            // and min 0.45; a full emitter gives 1 and 0.7.
            float percentLeft = (float)releases / releasesTotal;
            float percentSpent = 1 - percentLeft;

            auraAlphaMax = percentLeft + (percentSpent / 2);
            auraAlphaMin = (percentLeft + (percentSpent / 2)) - 0.3f;
        }

        /// <summary>
        /// Each time the aura alpha is updated, it is increasing or decreasing each time based on where its at in its alpha range
        /// </summary>
        private void UpdateAuraAlpha()
        {
            // increase alpha each time when increasing
            if (increasing && releases > 0)
            {
                auraAlpha += auraAlphaIncrease;
                if (auraAlpha >= auraAlphaMax)
                {
                    auraAlpha = auraAlphaMax;
                    increasing = false;
                }
            }

            // decrease alpha each time when not increasing
            else
            {
                auraAlpha -= auraAlphaIncrease;
                if (auraAlpha <= auraAlphaMin)
                {
                    auraAlpha = auraAlphaMin;
                    increasing = true;
                }
            }
        }
    }
}
