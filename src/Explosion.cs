/*
 * Spawns a burst of particles at one point. For a set number of updates, each Update adds power
 * new particles with random direction, speed, spin, size and lifetime. Update also ages every
 * particle and removes the ones that expired, so ParticleCount reaches zero some time after
 * emission stops. Draw renders whatever particles are still alive.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class Explosion
    {
        List<Particle> particles;
        List<int> textureKeys;
        int power;
        /// <summary>
        /// Updates left in which new particles are emitted; large bursts emit for 14 updates and
        /// small ones for 4, since the decrement comes before the test.
        /// </summary>
        public int TTL;
        bool large;

        public Vector2 EmitterLocation { get; set; }
        public int ParticleCount { get { return particles.Count; } }

        public Explosion(List<int> textureKeys, Vector2 location, int p, bool large)
        {
            EmitterLocation = location;
            this.textureKeys = textureKeys;
            particles = new List<Particle>();

            if (large)
                TTL = 15;
            else
                TTL = 5;

            this.large = large;

            power = p;
        }

        private Particle GenerateNewParticle()
        {
            // A random key from the supplied list; the list must not be empty.
            int texture = textureKeys[GlobalData.rand.Next(textureKeys.Count)];

            Vector2 position = EmitterLocation;
            // A random direction is normalised to unit length and then given a speed: 4.5 to 13.5
            // for large bursts and 0 to 3.5 for small ones.
            Vector2 velocity = new Vector2(1f * (float)(GlobalData.rand.NextDouble() * 2 - 1), 1f * (float)(GlobalData.rand.NextDouble() * 2 - 1));
            velocity.Normalize();
            if (large)
                velocity *= (float)((GlobalData.rand.NextDouble() + 0.5) * 9);
            else
                velocity *= (float)(GlobalData.rand.NextDouble() * 3.5);

            float angle = 0;

            float angularVelocity = 0.1f * (float)(GlobalData.rand.NextDouble() * 2 - 1);

            Color color = new Color();
            // Blast textures get a dark red tint with red from 0.3 to 0.5, no green and blue up to
            // 0.1; other textures keep their own colours.
            if (TextureManager.IsBlast(texture))
            {
                float r = (((float)GlobalData.rand.NextDouble() / 5) + .3f);
                float g = 0;
                float b = ((float)GlobalData.rand.NextDouble() / 10);
                color = new Color(r, g, b);
            }
            else
            {
                color = Color.White;
            }

            // Scale falls between 0.5 and 1.5.
            float size = (float)GlobalData.rand.NextDouble() + .5f;

            int ttlMin = 20;
            if (large)
                ttlMin = 40;

            // Lifetime is 20 to 59 updates, or 40 to 79 for large bursts.
            int ttl = ttlMin + GlobalData.rand.Next(40);

            return new Particle(texture, position, velocity, angle, angularVelocity, color, size, ttl);
        }

        public void Update()
        {
            TTL--;
            if (TTL > 0)
            {
                for (int i = 0; i < power; i++)
                {
                    particles.Add(GenerateNewParticle());
                }
            }

            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Update();
                if (particles[i].TTL <= 0)
                {
                    // i is stepped back after a removal so the particle shifted into slot i is
                    // still updated this pass.
                    particles.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].Draw(spriteBatch);
        }
    }
}
