/*
 * Moves a particle emitter in a straight line at a constant speed and sprays short-lived particles
 * from its current position. The constructor aims it at a target. Update moves it, spawns new
 * particles, and ages the old ones; Draw renders the live particles. Redirect re-aims the emitter
 * and can switch new particles to white. After Inactivate the emitter stops moving and spawning,
 * but existing particles keep aging, so callers poll OutOfParticles to learn when the trail has
 * faded out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Siphon_Spirit.Screens;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class Blast
    {
        private List<Particle> particles;
        private List<int> textures;
        public Vector2 EmitterLocation { get; set; }
        public Vector2 Velocity;
        private float speed;
        public int Power;
        public bool active = true;
        public bool purified;

        public Blast(List<int> textures, Vector2 location, Vector2 target, float speed, int power)
        {
            EmitterLocation = location;
            this.textures = textures;
            this.particles = new List<Particle>();
            // The direction to the target is scaled to length speed, so the emitter covers speed
            // units per Update at SpeedMod 1 however far away the target is.
            Velocity = target - EmitterLocation;
            Velocity.Normalize();
            Velocity *= speed;
            // Integer division: power 10 gives Power 3, and a power of 2 or less gives 0, which
            // spawns no particles at all.
            Power = power / 3;
            this.speed = speed;
        }

        public void Update()
        {
            if (active && !GlobalData.paused)
            {
                EmitterLocation += Velocity * GlobalData.SpeedMod;
                // The spawn count scales with SpeedMod and is truncated. For example, Power 3 at
                // SpeedMod 1.5 gives 4 particles this frame.
                int spawns = (int)(Power * GlobalData.SpeedMod);
                for (int i = 0; i < spawns; i++)
                {
                    particles.Add(GenerateNewParticle());
                }
            }
            // Particles keep aging even while the emitter is inactive or paused. Stepping i back
            // after RemoveAt stops the following particle from being skipped.
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Update();
                if (particles[i].TTL <= 0)
                {
                    particles.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < particles.Count; i++)
            {                
                particles[i].Draw(spriteBatch);
            }
        }

        private Particle GenerateNewParticle()
        {
            int texture = textures[GlobalData.rand.Next(textures.Count)];

            Vector2 velocity = new Vector2(
                    (float)(GlobalData.rand.NextDouble() * 2 - 1),
                    (float)(GlobalData.rand.NextDouble() * 2 - 1));
            float angularVelocity = 0.1f * (float)(GlobalData.rand.NextDouble() * 2 - 1);
            Color color = Color.White;
            if (!purified)
            {
                // Unpurified particles get red in [0.3, 0.5), blue in [0, 0.1) and no green;
                // purified ones stay white.
                float red = (float)GlobalData.rand.NextDouble() / (5f) + 0.3f;
                float blue = (float)GlobalData.rand.NextDouble() / (10f);
                color = new Color(red, 0, blue);
            }
            float size = (float)GlobalData.rand.NextDouble();
            // Lifetime ranges from 10 to 29 updates, because Next(40) yields 0 to 39 before the
            // halving.
            int ttl = (20 + GlobalData.rand.Next(40)) / 2;
            return new Particle(texture, EmitterLocation, velocity, 0f, angularVelocity, color, size, ttl);
        }
        public void Inactivate()
        {
            active = false;
        }
        public bool OutOfParticles()
        {
            return particles.Count == 0;
        }

        public void Redirect(Vector2 target, bool gotPurified)
        {
            Velocity = target - EmitterLocation;
            Velocity.Normalize();
            Velocity *= speed;
            purified = gotPurified;
        }
    }
}
