using System;
using Microsoft.Xna.Framework;

namespace Siphon_Spirit
{
    // A named back-and-forth movement that objects add to their base position.
    public class Oscillation
    {
        // moves even when nothing follows it (level command OscContinuous)
        public static bool continuous;

        public Vector2 offset;
        public bool beingUsed;

        private float speedX, speedY;   // radians per second
        private int sizeX, sizeY;       // pixels either side
        private float startX, startY;   // radians
        private float time;             // seconds

        public Oscillation(float speedX, float speedY, int sizeX, int sizeY, float startX, float startY)
        {
            this.speedX = speedX;
            this.speedY = speedY;
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            this.startX = startX;
            this.startY = startY;
            SetOffset();
        }

        public void Update(GameTime gameTime)
        {
            if (continuous || beingUsed)
            {
                time += gameTime.ElapsedGameTime.Milliseconds / 1000f;
                SetOffset();
            }
            // beingUsed is cleared every frame, so a follower must set it again before each Update
            // or the offset stops moving.
            beingUsed = false;
        }

        private void SetOffset()
        {
            // With sizeX 10, speedX π, startX 0 and time 0.5, offset.X is 10 * sin(π/2) = 10.
            offset = new Vector2(sizeX * (float)Math.Sin(speedX * time + startX), sizeY * (float)Math.Sin(speedY * time + startY));
        }
    }
}
