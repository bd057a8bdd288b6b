/*
 * Shows a one-time achievement popup. GetAchievement records a new achievement through
 * SaveController and starts the popup. Update slides it up from Y 800, holds it, then slides it
 * back down until it hides, and Draw renders a background and two text lines at the moving
 * position. The timer and position are shared state, reset on each new unlock.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class Achievement
    {
        /// <summary>
        /// Draw indexes this list by the enum's integer value, so its order must match achieves.
        /// </summary>
        private List<string> AchievementNames = new List<string> { "I can dance all day", "Beat a level" };

        public enum achieves
        {
            DanceAllDay,
            BeatALevel
        }
        private bool active = false;
        private achieves currAchieve;
        private Vector2 drawPosition;
        private int timer;

        public void GetAchievement( achieves newAchieve )
        {
            // An achievement that is already saved returns here, so the popup shows only on the
            // first unlock.
            if (SaveController.HasAchievement(newAchieve))
            {
                return;
            }
            SaveController.AddAchievement(newAchieve);
            currAchieve = newAchieve;
            drawPosition = new Vector2(512, 800);
            timer = 0;
            active = true;
        }

        public void Update(int milliseconds)
        {
            if (!active)
            {
                return;
            }

            timer += milliseconds;

            // Movement is 2 pixels per Update call, not per millisecond. At 16 ms per call the
            // popup rises for 93 calls, 186 pixels, and then holds until the timer passes 4500 ms.
            if (timer < 1500)
            {
                drawPosition.Y -= 2;
                return;
            }

            if (timer > 4500)
            {
                drawPosition.Y += 2;
                if (drawPosition.Y >= 800)
                {
                    active = false;
                }
            }
        }

        public void Draw(SpriteBatch sb)
        {
            if (!active)
            {
                return;
            }

            // Integer division makes textDistance / 2 equal 7, so the background sits 7 pixels
            // below the title line.
            int textDistance = 15;
            sb.Draw(TextureManager.Texture("achievementBackground").texture, new Vector2(drawPosition.X, drawPosition.Y + textDistance / 2),
                    TextureManager.Texture("achievementBackground").rectangle, Color.White, 0.0f, TextureManager.Texture("achievementBackground").origin, 1.0f, 
                    SpriteEffects.None, 0.0f);

            GlobalData.DrawCenteredTextSmall("Achievement Unlocked!",  drawPosition);
            GlobalData.DrawCenteredTextSmall( AchievementNames[ (int)currAchieve ], new Vector2( drawPosition.X, drawPosition.Y + textDistance ) );
        }
    }
}
