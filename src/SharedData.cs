/*
 * Base fading state for an on-screen item: alpha moves between 0 and 1 over half a second. A
 * finished fade-out sets remove, and ForceKill marks the item killed before fading it out.
 * Subclasses can override Update and BeginFadeOut.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Siphon_Spirit {
    public class SharedData {
        public int revealStageRemove = 0;
        public float alpha;
        /// <summary>
        /// Seconds for a full fade in either direction.
        /// </summary>
        private float alphaChangeTime = 0.5f;
        private bool fadingIn;
        private bool fadingOut;
        public bool remove;
        private bool killed;
        public string imageKey;
        public List<string> oscNames = new List<string>();

        public bool Killed {
            get { return killed; }
        }

        public bool fading {
            get {
                return fadingIn || fadingOut;
            }
        }

        /// <summary>
        /// Does nothing unless a fade is in progress.
        /// </summary>
        public virtual void Update(GameTime gameTime) {
            if (fading) {
                Fade(gameTime);
            }
        }

        public void BeginFadeIn() {
            fadingOut = false;
            fadingIn = true;
            // Restarts from fully transparent, even if the item was partly visible.
            alpha = 0;
        }
  
        public void ForceKill () {
            killed = true;
            BeginFadeOut();
        }

        public virtual void BeginFadeOut() {
            fadingOut = true;
            fadingIn = false;
        }

        protected void Fade(GameTime gametime) {
            if (fadingIn) {
                // Example: a 16 ms frame adds 16 / 1000 / 0.5 = 0.032, so a full fade takes about
                // 31 frames. Alpha is clamped at 1 and the fade flag cleared.
                alpha += gametime.ElapsedGameTime.Milliseconds / 1000f / alphaChangeTime;
                
                if (alpha >= 1) {

                    fadingIn = false;
                    alpha = 1;
                }
            }
            else if (fadingOut) {
                alpha -= gametime.ElapsedGameTime.Milliseconds / 1000f / alphaChangeTime;
                if (alpha <= 0) {
                    fadingOut = false;
                    alpha = 0;
                    // A completed fade-out is signalled through remove.
                    remove = true;
                }
            }
        }
    }
}
