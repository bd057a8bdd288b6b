using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit
{
    /// <summary>
    /// A bomb which drains away over time
    /// </summary>
    public class Bomb : SharedData
    {
        /// <summary>
        /// Particle counts and lifetimes only grow once the meter falls below this. With a meter of
        /// 700, each update adds (3500-700)/140/2 = 10 particles.
        /// </summary>
        private const int warningTime = 3500;

        /// <summary>
        /// The center of the bomb
        /// </summary>
        public Vector2 center;
        private int radius;

        /// <summary>
        /// The size of the bomb at full size
        /// </summary>
        public int FinalSize { get { return finalSize; } set { finalSize = value; CalculateRadius(); } }

        /// <summary>
        /// The current size of the bomb
        /// </summary>
        public int CurrentSize { get { return radius; } }

        private Vector2 baseCenter;
        private int finalSize;
        public int explosionTime;
        private int timer;

        private List<Particle> particles;
        private List<int> textures;
        private int TTL;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pos">The center of the bomb</param>
        /// <param name="size">The size of the bomb when full</param>
        /// <param name="time">The time between bomb decays</param>
        public Bomb(Vector2 pos, int size, int time, List<int> textures)
        {
            center = pos;
            baseCenter = center;
            finalSize = size;
            explosionTime = time;
            timer = 0;
            CalculateRadius();
            alpha = 1f;

            this.textures = textures;
            particles = new List<Particle>();

        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Offsets are re-added to the stored center every update, so they never pile up from
            // frame to frame.
            center = baseCenter;
            foreach (string key in oscNames)
            {
                if (GlobalData.oscillations.ContainsKey(key))
                {
                    center += GlobalData.oscillations[key].offset;
                    GlobalData.oscillations[key].beingUsed = true;
                }
            }
            if (!GlobalData.paused && ScreenManager.CurrentScreenType == ScreenManager.ScreenType.Gameplay)
            {
                // Scaled time is truncated to whole milliseconds. At most one SizeDown happens per
                // update, and any leftover time carries into the next cycle.
                timer += (int)(gameTime.ElapsedGameTime.Milliseconds * GlobalData.SpeedMod);
                if (timer >= explosionTime)
                {
                    SizeDown();
                    timer -= explosionTime;
                }

                //number of particles should be higher the more full the bomb is
                int meter = CurrentSize*(explosionTime+1) - timer;
                int particlesToAdd = (warningTime - meter) / 140 / 2;
                // TTL is set before the particles below are created, so they use this update's
                // value. The floor of 5 keeps rand.Next(TTL) from getting a non-positive bound.
                TTL = (int)MathHelper.Clamp((warningTime - meter)/140, 5, 9000);
                //add particles
                for (int i = 0; i < particlesToAdd; i++)
                {
                    particles.Add(GenerateNewParticle());
                }

                // Stepping i back after RemoveAt keeps the element that shifted into slot i from
                // being skipped.
                for (int i = 0; i < particles.Count; i++) //update particles
                {
                    particles[i].Update();
                    if (particles[i].TTL <= 0) //remove particles that are done
                    {
                        particles.RemoveAt(i);
                        i--;
                    }
                }
            }
            base.Update(gameTime);

        }

        /// <summary>
        /// Draws the bomb
        /// </summary>
        /// <param name="sb">The sprite batch to draw it on</param>
        public void Draw(SpriteBatch sb)
        {
            // A radius of 40 draws at scale 0.14.
            float scale = radius * 0.0035f; //calculate scale to draw at using a set value
            foreach(Particle p in particles)
            {
                p.Draw(sb);
            }
            sb.Draw(TextureManager.Texture("Bomb").texture, center, TextureManager.Texture("Bomb").rectangle, Color.White*alpha, 0f, TextureManager.Texture("Bomb").origin, scale, SpriteEffects.None, 0f); //draw bomb!
        }

        /// <summary>
        /// Calculate the radius of the bomb.
        /// </summary>
        private void CalculateRadius()
        {
            // finalSize is treated as an area, so finalSize 10 gives sqrt(500/π) ≈ 12.6, which
            // truncates to 12.
            radius = (int)Math.Sqrt(finalSize * 50 / Math.PI);
            if (radius == 0 && finalSize != 0)
            {
                radius = 1;
            }
        }

        /// <summary>
        /// Decrease the size of the bomb
        /// </summary>
        public void SizeDown()
        {
            // Unlike DecreaseSize, this has no floor, so the timed decay can take finalSize to 0
            // and below.
            finalSize--;
            CalculateRadius();
        }

        /// <summary>
        /// Increase the bomb by 1
        /// </summary>
        public void IncreaseSize()
        {
            finalSize++;
            CalculateRadius();
        }

        /// <summary>
        /// Decrease the bomb by 1
        /// </summary>
        public void DecreaseSize()
        {
            // Keeps finalSize at 1 or more, as long as it started there.
            if (finalSize > 1)
            {
                finalSize--;
                CalculateRadius();
            }
        }

        /// <summary>
        /// Generates a new particle
        /// </summary>
        /// <returns>the new particle</returns>
        private Particle GenerateNewParticle()
        {
            // textures must not be empty, or the index throws.
            int t = textures[GlobalData.rand.Next(textures.Count)];
            Vector2 pos = center;
            Vector2 vel = new Vector2( 1 * (float)(GlobalData.rand.NextDouble() * 2 - 1), 1 * (float)(GlobalData.rand.NextDouble() * 2 - 1));
            vel.Normalize();
            // The direction is normalized first, so the speed is uniform in [0, 3).
            vel *= (float)(GlobalData.rand.NextDouble() * 3);
            float rot = 0;
            float rotVel = 0.1f*(float)(GlobalData.rand.NextDouble() * 2 - 1);
            Color color = new Color();
            if (!TextureManager.IsBlast(t))
            {
                color = Color.White;
            }
            else
            {
                // Blast textures get a dark red tint: red 0.3–0.5, blue 0–0.1.
                float r = (float)GlobalData.rand.NextDouble() / 5 + 0.3f;
                float b = (float)GlobalData.rand.NextDouble() / 10;
                color = new Color(r, 0, b);
            }
            // Particle scale falls in [0.25, 0.75).
            float scale = ((float)GlobalData.rand.NextDouble() + 0.5f) / 2;
            // Lifetime ranges from TTL to 2*TTL-1.
            int ttl = TTL + GlobalData.rand.Next(TTL);

            return new Particle(t, pos, vel, rot, rotVel, color, scale, ttl);
        }
    }
}
