/*
 * Moves an enemy void around the screen, times its shots and shrinks it away when it dies. Update
 * moves a hidden base position by type: Random wanders toward random points and Chaser closes on
 * the player, or backs off while leeches are scared. It then clamps that position to the screen
 * and adds any named oscillation offsets to get the drawn center. Time for shooting builds up in
 * Update and is reset by ReadyToShoot. Die starts a timer that CurrentSize and Draw use to shrink
 * the sprite until IsDead reports true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit
{
    // A void: drains the player's energy and never gives it back.
    public class Leech : SharedData
    {
        /// <summary>
        /// The shrink lasts 500 ms of unscaled game time, because the countdown subtracts raw
        /// elapsed milliseconds, not the speed-scaled value.
        /// </summary>
        private const int dyingTime = 500;

        public Vector2 center;
        /// <summary>
        /// The base position is what the movement logic changes. The visible center is rebuilt from
        /// it each frame, so oscillation offsets never pile up.
        /// </summary>
        private Vector2 baseCenter;
        private Vector2 velocity;
        private LeechType type;
        private float speed;
        private float radius;

        public bool isGettingClose;
        public float blastSpeed = 4;

        private int timeToShoot;    // ms, 0 = never shoots
        private int time;
        private int timeToMove;
        private int moveTime;
        /// <summary>
        /// -1 means alive, a positive value is the shrink still counting down, and 0 means fully
        /// dead.
        /// </summary>
        private int dyingTimer = -1;

        public float CurrentSize
        {
            get
            {
                if (dyingTimer > -1)
                {
                    // The radius scales linearly with the time left: radius 20 with 250 ms
                    // remaining gives 20 * 250 / 500 = 10.
                    return radius * dyingTimer / dyingTime;
                }
                return radius;
            }
        }

        public int TimeToShoot
        {
            set { timeToShoot = value; }
        }

        public Leech(string imageKey, Vector2 center, int size, LeechType type, float speed)
        {
            this.imageKey = imageKey;
            this.center = center;
            baseCenter = center;
            this.type = type;
            this.speed = speed;
            // Treats size * 50 as a circle's area and takes its radius: size 25 gives 1250 / π ≈
            // 397.9, so the radius is about 19.9.
            radius = (float)Math.Sqrt((size * 50) / Math.PI);
            alpha = 1f;
        }

        public override void Update(GameTime gameTime)
        {
            // Movement and timers only advance when unpaused on the gameplay screen. The center
            // below is recomputed on every call.
            if (!GlobalData.paused && ScreenManager.CurrentScreenType == ScreenManager.ScreenType.Gameplay)
            {
                // Scaled by the game speed and truncated to whole milliseconds: 16 ms at SpeedMod
                // 1.5 gives 24.
                int elapsed = (int)(gameTime.ElapsedGameTime.Milliseconds * GlobalData.SpeedMod);
                time += elapsed;
                // Only a running countdown is reduced, and it stops at 0. An alive leech at -1 is
                // left alone.
                if (dyingTimer > 0)
                {
                    dyingTimer = Math.Max(dyingTimer - gameTime.ElapsedGameTime.Milliseconds, 0);
                }

                switch (type)
                {
                    case LeechType.Random:
                        // wander like free energy
                        moveTime += elapsed;
                        if (moveTime >= timeToMove)
                        {
                            // Aims at a random point anywhere in [0, width] × [0, height],
                            // inclusive. The step is the direction from the base position, scaled
                            // to the leech's speed.
                            velocity = new Vector2(GlobalData.rand.Next(GlobalData.ScreenWidth + 1), GlobalData.rand.Next(GlobalData.ScreenHeight + 1)) - baseCenter;
                            velocity.Normalize();
                            velocity *= speed;
                            moveTime = 0;
                            // The next change of heading comes 1500 to 2499 scaled milliseconds
                            // later.
                            timeToMove = GlobalData.rand.Next(1000) + 1500;
                        }
                        baseCenter += velocity * GlobalData.SpeedMod;
                        break;
                    case LeechType.Chaser:
                        // close on the player, flee while scared
                        Vector2 direction = GameplayScreen.player.center - baseCenter;
                        // Within one step of the player it stays put, rather than stepping past
                        // and back.
                        if (direction.Length() > speed)
                        {
                            direction.Normalize();
                            if (GlobalData.LeechScared)
                            {
                                // While scared, the same step is reversed, so it moves straight
                                // away from the player.
                                direction *= -1;
                            }
                            baseCenter += direction * speed * GlobalData.SpeedMod;
                        }
                        break;
                }
                // Only the base position is kept on screen; oscillation offsets can still carry
                // the drawn center past the edge.
                baseCenter = Vector2.Clamp(baseCenter, Vector2.Zero, new Vector2(GlobalData.ScreenWidth, GlobalData.ScreenHeight));
            }

            center = baseCenter;
            // Each named oscillation that exists adds its offset and is marked in use, which lets
            // Oscillation.Update advance it on its next call.
            foreach (string s in oscNames)
            {
                if (GlobalData.oscillations.ContainsKey(s))
                {
                    center += GlobalData.oscillations[s].offset;
                    GlobalData.oscillations[s].beingUsed = true;
                }
            }
            base.Update(gameTime);
        }

        public bool ReadyToShoot()
        {
            // There is no shot for shadows, for a timer of 0 or less, or while the leech is dying
            // or killed.
            if (type == LeechType.Shadow || timeToShoot <= 0 || dyingTimer > -1 || Killed)
            {
                return false;
            }
            // With timeToShoot 2000 it fires once when the accumulated time reaches 2000 or more.
            // The time then restarts from 0 and any surplus is dropped.
            if (time >= timeToShoot)
            {
                time = 0;
                return true;
            }
            return false;
        }

        public void Die()
        {
            // Calling this again while the leech is shrinking does not restart the shrink.
            if (dyingTimer == -1)
            {
                dyingTimer = dyingTime;
            }
        }

        public bool IsDying()
        {
            return dyingTimer > -1;
        }

        public bool IsDead()
        {
            return dyingTimer == 0;
        }

        public void Draw(SpriteBatch sb)
        {
            Color color = Color.White;
            if (type == LeechType.Shadow)
            {
                // A shadow is always half-transparent black, even while leeches are scared.
                color = Color.Black * 0.5f;
            }
            else if (GlobalData.LeechScared)
            {
                color = Color.LightBlue;
            }
            // Texture scale follows the current radius: a radius of 20 draws at 0.07.
            float size = CurrentSize * 0.0035f;
            sb.Draw(TextureManager.Texture(imageKey).texture, center, TextureManager.Texture(imageKey).rectangle, color * alpha, 0f, TextureManager.Texture(imageKey).origin, size, SpriteEffects.None, 0);
        }
    }
}
