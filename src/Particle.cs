/*
 * Holds one particle's motion, spin, tint, scale and remaining lifetime. Update steps it once per
 * call scaled by GlobalData.SpeedMod, and Draw renders it from the TextureManager.particles entry
 * chosen by TextureKey.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Siphon_Spirit {
    public class Particle {
        public int TextureKey { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public float Angle { get; set; }
        public float AngularVelocity { get; set; }
        public Color Color { get; set; }
        public float Size { get; set; }
        /// <summary>
        /// Lifetime counted in Update calls, not in milliseconds.
        /// </summary>
        public int TTL { get; set; }

        public Particle(int textureKey, Vector2 position, Vector2 velocity, float angle, float angularVelocity, Color color, float size, int ttl) {
            TextureKey = textureKey;
            Position = position;
            Velocity = velocity;
            Angle = angle;
            AngularVelocity = angularVelocity;
            Color = color;
            Size = size;
            TTL = ttl;
        }

        /// <summary>
        /// While paused, only the rotation keeps advancing. Below a SpeedMod of 0.15 the particle
        /// still moves, but its TTL stops counting down.
        /// </summary>
        public void Update() {
            if (!GlobalData.paused) {
                if (GlobalData.SpeedMod >= 0.15f) {
                    TTL--;
                }
                Position += Velocity * GlobalData.SpeedMod;
            }
            Angle += AngularVelocity * GlobalData.SpeedMod;
        }

        public void Draw(SpriteBatch spriteBatch) {
            // Rotates around the stored origin of the particle texture and scales by Size.
            spriteBatch.Draw(TextureManager.particles[TextureKey].texture, Position, TextureManager.particles[TextureKey].rectangle, Color, Angle, TextureManager.particles[TextureKey].origin, Size, SpriteEffects.None, 0);
        }
    }
}
