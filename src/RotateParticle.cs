/*
 * A particle that circles a centre point at a fixed radius, with T as its angle along the circle.
 * The centre is supplied on each Draw call or through SetXY, and the last computed position is
 * kept for GetPosition. The particle fades in over half a second after it is created, and once Die
 * is called it fades out until Dead becomes true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class RotateParticle
    {
        public int Texture { get; set; }
        public float Velocity { get; set; }
        public float Angle { get; set; }
        public float AngularVelocity { get; set; }
        public Color Color { get; set; }
        public float Size { get; set; }
        public int Radius { get; set; }
        /// <summary>
        /// Angle on the orbit in radians, advanced by Velocity each Update; Angle is the sprite's
        /// own spin.
        /// </summary>
        public float T { get; set; }

        public bool Dying { get { return dying; } }
        /// <summary>
        /// Dying alone is not enough to be Dead; the fade-out must also have brought alpha to zero
        /// or below.
        /// </summary>
        public bool Dead { get { return dying && alpha <= 0f; } }

        bool setup;
        bool dying;

        public Vector2 currPosition = Vector2.Zero;
        float alpha;

        public RotateParticle(TextureManager.ParticleTexture texture, float velocity, float angularVelocity, Color color, float size, int t, int r)
        {
            Texture = (int)texture;
            // The given speed is divided by ten, so a value of 1 advances T by 0.1 radians per
            // update.
            Velocity = velocity / 10f;
            AngularVelocity = angularVelocity;
            Color = color;
            Size = size;
            T = t;
            Radius = r;
        }

        public void Die()
        {
            dying = true;
        }

        public void Update(GameTime gametime, bool playerOwned)
        {
            // Player-owned particles ignore GlobalData.SpeedMod; other particles have both orbit
            // and spin scaled by it.
            if (playerOwned)
            {
                T += Velocity;
                Angle += AngularVelocity;
            }
            else
            {
                if (GlobalData.SpeedMod != 1f)
                {
                    T += Velocity * GlobalData.SpeedMod;
                    Angle += AngularVelocity * GlobalData.SpeedMod;
                }
                else
                {
                    T += Velocity;
                    Angle += AngularVelocity;
                }
            }

            if (!dying)
            {
                // Fades in over 500 ms; after Die the same rate runs in reverse.
                if (alpha < 1f)
                {
                    alpha += (gametime.ElapsedGameTime.Milliseconds / 500f);
                    if (alpha > 1f)
                        alpha = 1f;
                }
            }
            if (dying)
            {
                alpha -= (gametime.ElapsedGameTime.Milliseconds / 500f);
            }
        }

        float centerX, centerY;
        public void Draw(SpriteBatch spriteBatch, float x, float y)
        {
            centerX = x;
            centerY = y;
            // The centre passed in here becomes the orbit centre used by CreatePosition and later
            // GetPosition calls.
            spriteBatch.Draw(TextureManager.particles[Texture].texture, CreatePosition(), TextureManager.particles[Texture].rectangle, Color * alpha, Angle, TextureManager.particles[Texture].origin, Size, SpriteEffects.None, 0f);
        }

        private Vector2 CreatePosition()
        {
            setup = true;

            // Example: Radius 50 and centre (100, 100) give (150, 100) at T = 0 and (100, 150) at
            // T = π/2.
            currPosition = new Vector2((float)((Radius * Math.Cos(T)) + centerX), (float)((Radius * Math.Sin(T)) + centerY));

            return currPosition;
        }

        /// <summary>
        /// Returns the position from the last Draw; before any position has been computed, it
        /// computes one from the current centre.
        /// </summary>
        public Vector2 GetPosition()
        {
            if (!setup)
                return CreatePosition();
            return currPosition;
        }

        /// <summary>
        /// Sets the orbit centre without drawing, so GetPosition can be used before the first Draw.
        /// </summary>
        public void SetXY(Vector2 pos)
        {
            centerX = pos.X;
            centerY = pos.Y;
        }

        /// <summary>
        /// True while the centre is still at the origin, such as before any Draw or SetXY call.
        /// </summary>
        public bool CenterZero()
        {
            return centerX == 0 && centerY == 0;
        }
    }
}
