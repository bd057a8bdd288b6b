/*
 * Models a glowing cluster of RotateParticle objects around a center point, where the particle
 * count is the orb's size and the drawn radius follows from that count at an area of 50 per
 * particle. The OrbType chooses the image, particle tint and behaviour: the player follows the
 * mouse and runs shield countdowns, FreeEnergy drifts and bounces, Heart and Turret time their
 * blasts, HealingOrb regrows and Selection grows or shrinks each update. RemoveParticle only marks
 * a particle as dying and counts it, so Particles excludes it at once, while Update later purges
 * dead ones from the list. Update must run every frame before Draw; it advances timers, applies
 * oscillation offsets, fades the halos and reads GlobalData and GameplayScreen.player.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    // Data shared among orbs, specifically those linked to input and collision detection.
    public class Orb : SharedData
    {
        #region Default Data

        // Constants
        public const int playerMaxSpeed = 75;
        /// <summary>
        /// Milliseconds the "HaloGet" alpha needs to travel fully between 0 and 1.
        /// </summary>
        private const float absorbAlphaMS = 500;

        // Static data
        public static Color PlayerColor = Color.White;
        /// <summary>
        /// Particle tints that AddParticle chooses by OrbType; players and loading orbs stay white.
        /// </summary>
        public static Color OrbColor = new Color(184, 0, 201);
        public static Color HeartColor = new Color(198, 11, 12);
        public static Color FreeColor = new Color(254, 197, 112);

        // Data Grouped By Topic

        // Gameplay Data

        public OrbType type;

        // Blast
        private int timeToShoot = 4000;
        /// <summary>
        /// Randomized shot threshold compared against time in ReadyToShoot; Draw also scales the
        /// warning image by time divided by this value.
        /// </summary>
        public int currTimeToShoot;

        public int TimeToShoot
        {
            get { return timeToShoot; }
            // Setting a new base rerolls the current threshold straight away; a base above 6000
            // makes ReadyToShoot always return false.
            set { timeToShoot = value; GetNextTimeToShoot(); }
        }

        /// <summary>
        /// Milliseconds scaled by SpeedMod and advanced only while unpaused; shared by shooting,
        /// healing and FreeEnergy heading changes, so resetting it in one place affects the others.
        /// </summary>
        private int time;

        // Visual Data
        private List<RotateParticle> particles;
        private float radius;
        /// <summary>
        /// Updates left of the hit flash: while positive, each particle has a 1 in explodeCount
        /// chance per update of turning white, and GetHit ignores hits while it is between 1 and
        /// 70.
        /// </summary>
        public int explodeCount;
        private float speed;
        private int timeToMove = 2000;
        public float blastSpeed = 4;
        /// <summary>
        /// -1 lets the player move; GetHit sets 0, freezing movement until 50 ms have built up.
        /// </summary>
        private int stoppedTime = -1;
        private Vector2 Velocity = new Vector2();
        /// <summary>
        /// Texture keys for the proximity halos and blast effects; a null key leaves that effect
        /// undrawn or unset for the type.
        /// </summary>
        private string closeHaloGood = "HaloGood";
        private string closeHaloBad = "HaloPurple";
        private string blastWarning = null;
        private string blastFlash = null;

            // Player-only data
            public bool Absorbing = false;

        #endregion

        public bool isGettingClose = false;
        private float closeHaloAlpha = 0;

        private float blastFlashAlpha = 0f;

        public float Speed
        {
            get { return speed; }
            // Setting time to 2000 means a FreeEnergy orb, whose timeToMove starts at 0, picks a
            // new heading on its next Update.
            set { speed = value; time = 2000; }
        }

        public float CurrentSize { get { return radius; } }
        /// <summary>
        /// Live count: particles still in the list but marked dying are excluded, and 0 is returned
        /// before the list exists because the constructor calls CalculateRadius first.
        /// </summary>
        public int Particles
        {
            get
            {
                if (particles == null)
                {
                    return 0;
                }
                else
                {
                    return particles.Count - dyingParticles;
                }
            }
        }

        float absorbAlpha = 0f;

        /// <summary>
        /// center is the drawn position; baseCenter is the anchor that oscillation offsets are
        /// added to whenever the orb has oscillation names.
        /// </summary>
        public Vector2 center;
        private Vector2 baseCenter;

        public bool shielded;
        public bool beingAbsorbed;
        public bool mirrorShielded;
        /// <summary>
        /// Shield lifetime in ms, split evenly across particles into shieldTimeEach; shieldTime
        /// accumulates toward the next interval and totalCurrShieldTime measures the whole shield
        /// for ShieldWindingDown.
        /// </summary>
        public int shieldTimeTotal = 5000;
        int shieldTime;
        int shieldTimeEach;

        public int timeToHeal = 4000;
        int totalCurrShieldTime;

        /// <summary>
        /// Healing cap and budget: a HealingOrb regrows only up to its starting size, and at most
        /// twice that many particles in total.
        /// </summary>
        int startingParticleCount;
        int healingParticlesLeft;

        Color particleColor = Color.White;
        /// <summary>
        /// True when this orb has more particles than a non-absorbing player; it picks which
        /// proximity halo Draw uses and hides "HaloGet".
        /// </summary>
        bool tooBigForPlayer = false;

        /// <summary>
        /// Frame animation state; only Heart sets more than one frame, and frames are numbered from
        /// 1.
        /// </summary>
        private int currFrame = 1;
        private int frames = 1;
        private int msper = 125;
        private int imageTimer = 0;

        /// <summary>
        /// Count of particles marked dying but not yet removed; RemoveParticle raises it and the
        /// purge in Update lowers it.
        /// </summary>
        private int dyingParticles;

        public Orb(Vector2 cent, OrbType ot, int finalSizeIn)
        {
            startingParticleCount = finalSizeIn;
            healingParticlesLeft = finalSizeIn * 2;
            // Overrides the 4000 default, so a HealingOrb below its cap regrows one particle on
            // each unpaused update once time passes 0.
            timeToHeal = 0;

            baseCenter = cent;
            center = baseCenter;
            type = ot;
            // particles is still null here, so Particles is 0 and CalculateRadius sets the radius
            // to 1.
            CalculateRadius();

            alpha = 1f;

            particles = new List<RotateParticle>();

            // Each starting particle gets a random distance within the disc of the current count,
            // so the cluster fills outward as it is built.
            while (finalSizeIn > particles.Count)
            {
                AddParticle(true);
            }

            // Player and Loading drop the proximity halos; Heart is a 20-frame animation at 67 ms
            // per frame; Heart and Turret get blast textures and their first shot time. FreeEnergy
            // and Selection set no image key because Draw returns before drawing one for them.
            switch (type)
            {
                case OrbType.Player:
                case OrbType.Loading:
                    imageKey = "Halo";
                    closeHaloGood = null;
                    closeHaloBad = null;
                    break;
                case OrbType.Heart:
                    imageKey = "Heart";
                    blastWarning = "BlastWarning";
                    blastFlash = "BlastFlash";
                    GetNextTimeToShoot();
                    frames = 20;
                    msper = 67;
                    break;
                case OrbType.Enemy:
                    imageKey = "PurpleConcentration";
                    break;
                case OrbType.HealingOrb:
                    imageKey = "HealingConcentration";
                    break;
                case OrbType.Turret:
                    imageKey = "TurretConcentration";
                    blastWarning = "BlastWarning";
                    blastFlash = "BlastFlash";
                    GetNextTimeToShoot();
                    break;
                case OrbType.FreeEnergy:
                    timeToMove = 0;
                    break;
                case OrbType.Selection:
                    timeToMove = 0;
                    break;
            }
        }

        /// <summary>
        /// New particles after construction go into the outer half of the disc, so growth shows at
        /// the edge.
        /// </summary>
        public void AddNewParticle()
        {
            CalculateRadius();
            AddParticle(false);
        }

        void GetNextTimeToShoot()
        {
            // Rolls within plus or minus 25% of the base: 4000 gives Next(3000, 5001), that is
            // 3000 to 5000 inclusive.
            currTimeToShoot = GlobalData.rand.Next((int)(timeToShoot * .75), (int)(timeToShoot * 1.25 + 1));
        }

        void AddParticle(bool starting)
        {
            TextureManager.ParticleTexture pt = TextureManager.ParticleTexture.WhiteParticle;
            // Self-rotation between -0.1 and 0.1; scale below lands between 0.5 and 1.5.
            float rotationSpeed = 0.1f * (float)(GlobalData.rand.NextDouble() * 2 - 1);
            Color c = Color.White;
            switch (type)
            {
                case OrbType.Heart:
                    c = HeartColor;
                    break;
                case OrbType.Enemy:
                case OrbType.HealingOrb:
                case OrbType.Turret:
                    c = OrbColor;
                    break;
                case OrbType.Selection:
                    c = particleColor;
                    break;
                case OrbType.FreeEnergy:
                    c = FreeColor;
                    break;
            }

            float scale = (float)GlobalData.rand.NextDouble() + 0.5f;
            int dist = 0;
            if (starting == true)
            {
                // Drawing a uniform area and taking sqrt(area / pi) spreads particles evenly over
                // a disc of 50 units of area per particle; with 10 particles the area is below
                // 500, so dist runs 0 to 12. The first particle calls Next(0), which returns 0.
                dist = (int)Math.Sqrt(GlobalData.rand.Next(Particles * 50) / Math.PI); // generate distance from origin
            }
            else
            {
                // Area between Particles*25 and Particles*50 keeps new particles in the outer
                // ring: with 10 particles, 250 to 499 gives dist 8 to 12.
                dist = (int)Math.Sqrt((GlobalData.rand.Next(Particles * 25) + Particles * 25) / Math.PI); // generate distance from origin
            }
            float speed = (float)(GlobalData.rand.NextDouble() * 2 - 1);
            // dist / 5 is integer division, so dist 12 halves the speed, while any dist under 5
            // divides by 0 and yields infinity, which the check below replaces with an unscaled
            // random speed.
            speed /= (float)(dist / 5); // put slower particles further out
            if (float.IsInfinity(speed))
            {
                speed = (float)(GlobalData.rand.NextDouble() * 2 - 1);
            }
            // Random integer from 0 to 359 passed to the RotateParticle constructor.
            int distStart = GlobalData.rand.Next(360); // generate starting distance in circle
           
            particles.Add(new RotateParticle(pt, speed, rotationSpeed, c, scale, distStart, dist));
            CalculateRadius();
        }

        /// <summary>
        /// Takes the farthest live particle, stores where it is currently drawn (center if
        /// GetParticlePos rejects it) and marks it dying; the caller gets the particle while it
        /// remains in the list until Update purges it. Returns null when no live particle is left.
        /// </summary>
        public RotateParticle RemoveParticle()
        {
            if (Particles > 0)
            {
                int furthest = GetFurthestParticle();
                RotateParticle p = particles[furthest];
                p.currPosition = GetParticlePos(furthest);
                particles[furthest].Die();
                dyingParticles++;
                CalculateRadius();
                return p;
            }
            return null;
        }

        /// <summary>
        /// Clears dying particles too, so the dying count restarts at zero.
        /// </summary>
        public void RemoveAllParticles()
        {
            particles.Clear();
            dyingParticles = 0;
        }
        
        /// <summary>
        /// Returns -1 when no particle is live; on equal radii the lowest index wins.
        /// </summary>
        int GetFurthestParticle()
        {
            int farthest = -1;
            int dist = -1;
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].Dying == false && particles[i].Radius > dist)
                {
                    dist = particles[i].Radius;
                    farthest = i;
                }
            }
            return farthest;
        }

        public void SetNewSize(int newSize)
        {
            // Adds or removes one particle at a time to reach the target count; removed ones fade
            // out over later updates rather than vanishing.
            int diff = newSize - Particles;
            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    this.AddNewParticle();
                }
            }
            if (diff < 0)
            {
                diff *= -1;
                for (int i = 0; i < diff; i++)
                {
                    this.RemoveParticle();
                }
            }
        }

        public void SetParticleColor(Color color)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Color = color;
            }
            // Stored so Selection particles added later take the same tint.
            particleColor = color;
        }

        public bool ShieldWindingDown()
        {
            // True during the last 1000 ms of a shield: with 5000 total it turns true once 4000 ms
            // have elapsed.
            return (shieldTimeTotal - totalCurrShieldTime) <= 1000;
        }

        public void SetBasePosition(int newX, int newY)
        {
            baseCenter = new Vector2(newX, newY);
            center = baseCenter;
        }

        public override void Update(GameTime gtime)
        {
            // Leftover milliseconds carry into the next frame, and the frame wraps from the last
            // back to 1.
            if (frames > 1)
            {
                imageTimer += gtime.ElapsedGameTime.Milliseconds;
                if (imageTimer >= msper)
                {
                    imageTimer -= msper;
                    currFrame++;
                    if (currFrame > frames)
                    {
                        currFrame = 1;
                    }
                }
            }

            // Only orbs with oscillations snap back to baseCenter; others keep the position their
            // own movement gave them.
            if (oscNames.Count > 0)
            {
                center = baseCenter;
            }

            foreach (string s in oscNames)
            {
                if (GlobalData.oscillations.ContainsKey(s))
                {
                    center += GlobalData.oscillations[s].offset;
                    GlobalData.oscillations[s].beingUsed = true;
                }
            }
            // Absorbing must be set before every Update for a Selection orb to keep growing, one
            // particle per update up to 51; otherwise it loses one per update.
            if (type == OrbType.Selection)
            {
                if (Absorbing == true)
                {
                    if (Particles < 51)
                    {
                        AddNewParticle();
                    }
                    Absorbing = false;
                }
                else
                {
                    RemoveParticle();
                }
            }

            // The player orb moves and runs shields only during unpaused gameplay.
            if (type == OrbType.Player && !GlobalData.paused && Screens.ScreenManager.CurrentScreenType == Screens.ScreenManager.ScreenType.Gameplay)
            {
                if (stoppedTime > -1)
                {
                    stoppedTime += (gtime.ElapsedGameTime.Milliseconds);
                    if (stoppedTime >= 50)
                    {
                        stoppedTime = -1;
                    }
                }
                else
                {
                    // Clamping keeps the target on screen even when the cursor leaves the window.
                    Vector2 newMouse = new Vector2(MathHelper.Clamp(Controls.currentMousePosition.X, 0, GlobalData.ScreenWidth), MathHelper.Clamp(Controls.currentMousePosition.Y, 0, GlobalData.ScreenHeight));

                    float dist = Vector2.Distance(center, newMouse);
                    // Movement is capped at 75 px per update: a target 200 px away moves the orb
                    // 75 px toward it, and one 40 px away is reached at once.
                    if (dist > playerMaxSpeed)
                    {
                        Vector2 dir = newMouse - center;
                        dir.Normalize();
                        dir *= playerMaxSpeed;
                        center += dir;
                    }
                    else
                    {
                        center = newMouse;
                    }
                }
                
                // Every shieldTimeEach ms one tinted particle turns white again; once none are
                // left tinted, all shield flags and Absorbing clear. A mirror shield counts half
                // the elapsed time, so it lasts twice as long.
                if (shielded == true || mirrorShielded == true)
                {
                    if (mirrorShielded)
                    {
                        shieldTime += gtime.ElapsedGameTime.Milliseconds / 2;
                        totalCurrShieldTime += gtime.ElapsedGameTime.Milliseconds / 2;
                    }
                    else
                    {
                        shieldTime += gtime.ElapsedGameTime.Milliseconds;
                        totalCurrShieldTime += gtime.ElapsedGameTime.Milliseconds;
                    }

                    // Looping lets one long frame consume several intervals, for example 600 ms
                    // with 250 ms intervals restores two particles.
                    while (shieldTime >= shieldTimeEach)
                    {
                        bool somethingChanged = false;
                        for (int i = 0; i < particles.Count; i++)
                        {
                            if (!particles[i].Color.Equals(Color.White))
                            {
                                particles[i].Color = Color.White;
                                somethingChanged = true;
                                break;
                            }
                        }
                        shieldTime -= shieldTimeEach;
                        if (somethingChanged == false)
                        {
                            shielded = false;
                            mirrorShielded = false;
                            Absorbing = false;
                        }
                    }
                }
            }

            if (type == OrbType.FreeEnergy && !GlobalData.paused && Screens.ScreenManager.CurrentScreenType == Screens.ScreenManager.ScreenType.Gameplay)
            {
                if (time >= timeToMove)
                {
                    // Heads toward a random point on screen at the current speed, then waits 1500
                    // to 2499 ms of scaled time before the next heading.
                    Velocity = new Vector2(GlobalData.rand.Next(GlobalData.ScreenWidth + 1), GlobalData.rand.Next(GlobalData.ScreenHeight + 1)) - center;
                    Velocity.Normalize();
                    Velocity = Velocity * speed;
                    time = 0;
                    timeToMove = GlobalData.rand.Next(1000) + 1500;
                }

                center += (Velocity * GlobalData.SpeedMod);
                // A velocity component is flipped when the center is at or past an edge; the
                // position itself is left unclamped.
                if (center.X <= 0 || center.X >= GlobalData.ScreenWidth)
                {
                    Velocity.X *= -1;
                }
                if (center.Y <= 0 || center.Y >= GlobalData.ScreenHeight)
                {
                    Velocity.Y *= -1;
                }
            }
            foreach (RotateParticle p in particles)
            {
                // Next(0, explodeCount) is 0 with chance 1 in explodeCount, so white flashes grow
                // more frequent as the count falls.
                if (explodeCount > 0 && !GlobalData.paused && GlobalData.rand.Next(0, explodeCount) == 0)
                {
                    p.Color = Color.White;
                }
                p.Update(gtime, (type == OrbType.Player));
            }

            // The flash countdown only advances during unpaused gameplay, so hit invulnerability
            // lasts on screen through a pause.
            if (explodeCount > 0 && !GlobalData.paused && Screens.ScreenManager.CurrentScreenType == Screens.ScreenManager.ScreenType.Gameplay)
            {
                explodeCount--;
            }
            if (!GlobalData.paused)
            {
                time += (int)(gtime.ElapsedGameTime.Milliseconds * GlobalData.SpeedMod);
            }

            // Heals one particle per passing check, subtracting timeToHeal so leftover time
            // carries; it stops at the starting size, when the budget is used, or while
            // beingAbsorbed is set.
            if (type == OrbType.HealingOrb && !beingAbsorbed && !GlobalData.paused && Particles < startingParticleCount && time > timeToHeal && healingParticlesLeft > 0)
            {
                time -= timeToHeal;
                healingParticlesLeft--;
                AddNewParticle();
            }

            if (!GlobalData.paused)
            {
                // Cleared after the healing check, so absorption blocks healing only if it is set
                // again before the next Update.
                beingAbsorbed = false;
            }

            float alphaMS = 333f;
            #region alpha

            // "HaloGet" fades out over 500 ms while this orb outnumbers a non-absorbing player and
            // fades back in otherwise.
            if (Screens.GameplayScreen.player != null)
            {
                if (Particles > Screens.GameplayScreen.player.Particles && Screens.GameplayScreen.player.Absorbing == false) // show the sign
                {
                    tooBigForPlayer = true;
                    if (absorbAlpha > 0f)
                    {
                        absorbAlpha -= gtime.ElapsedGameTime.Milliseconds / absorbAlphaMS;
                        if (absorbAlpha < 0f)
                        {
                            absorbAlpha = 0f;
                        }
                    }
                }
                else // hide the sign
                {
                    tooBigForPlayer = false;
                    if (absorbAlpha < 1f)
                    {
                        absorbAlpha += gtime.ElapsedGameTime.Milliseconds / absorbAlphaMS;
                        if (absorbAlpha > 1f)
                        {
                            absorbAlpha = 1f;
                        }
                    }
                }
            }

            // The proximity halo fades in or out over 333 ms depending on isGettingClose.
            if (isGettingClose == true) // fade it in
            {
                if (closeHaloAlpha < 1f)
                {
                    closeHaloAlpha += gtime.ElapsedGameTime.Milliseconds / alphaMS;
                    if (closeHaloAlpha > 1f)
                    {
                        closeHaloAlpha = 1f;
                    }
                }
            }
            else // fade it out
            {
                if (closeHaloAlpha > 0f)
                {
                    // Recomputed while fading out so the halo keeps the right colour if the sizes
                    // change meanwhile.
                    if (Particles > Screens.GameplayScreen.player.Particles && Screens.GameplayScreen.player.Absorbing == false)
                    {
                        tooBigForPlayer = true;
                    }
                    else
                    {
                        tooBigForPlayer = false;
                    }

                    closeHaloAlpha -= gtime.ElapsedGameTime.Milliseconds / alphaMS;
                    if (closeHaloAlpha < 0f)
                    {
                        closeHaloAlpha = 0f;
                    }
                }
            }
            #endregion

            // Walking backward keeps RemoveAt from shifting entries not yet checked; each removal
            // lowers the dying count.
            for (int i = particles.Count-1; i >= 0; i--)
            {
                if (particles[i].Dead)
                {
                    particles.RemoveAt(i);
                    dyingParticles--;
                }
            }

            base.Update(gtime);
        }

        /// <summary>
        /// Only live Heart and Turret orbs with a base at or below 6000 shoot; a shot resets time,
        /// rolls the next threshold and starts the flash.
        /// </summary>
        public bool ReadyToShoot()
        {
            if (type != OrbType.Heart && type != OrbType.Turret)
            {
                return false;
            }
            if (timeToShoot > 6000 || Particles == 0 || Killed)
            {
                return false;
            }
            if (time >= currTimeToShoot)
            {
                time = 0;
                GetNextTimeToShoot();
                blastFlashAlpha = 1f;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Give yourself a shield
        /// </summary>
        public void GetShield(bool Purity)
        {
            totalCurrShieldTime = 0;
            shielded = true;
            // Splitting the total across particles makes the shield end roughly when
            // shieldTimeTotal elapses: 5000 ms over 20 particles restores one every 250 ms. Purity
            // tints particles blue and sets Absorbing; otherwise they turn light cyan.
            shieldTimeEach = shieldTimeTotal / Particles;
            shieldTime = 0;
            this.explodeCount = 0;
            if (Purity)
            {
                foreach (RotateParticle p in particles)
                {
                    p.Color = new Color(0, 0, 255);
                }
                this.Absorbing = true;
            }
            else
            {
                foreach (RotateParticle p in particles)
                {
                    p.Color = new Color(165, 239, 247);
                }
            }

        }

        /// <summary>
        /// Make the shield last twice as long.
        /// </summary>
        public void GreaterSpell()
        {
            // Doubles the interval per particle and restarts the current interval, but
            // totalCurrShieldTime keeps running.
            shieldTimeEach = (shieldTimeTotal * 2) / Particles;
            shieldTime = 0;
        }

        /// <summary>
        /// Bounce back incoming projectiles and take half as much damage.
        /// </summary>
        public void GetMirrorShield() 
        {
            // Same countdown as GetShield with a yellow tint; GetHit does not block hits for it,
            // and Update drains it at half rate.
            totalCurrShieldTime = 0;
            mirrorShielded = true;
            shieldTimeEach = shieldTimeTotal / Particles;
            shieldTime = 0;
            this.explodeCount = 0;
            foreach (RotateParticle p in particles)
            {
                p.Color = new Color(255, 255, 0);
            }
        }

        /// <summary>
        /// Process being hit by a projectile
        /// </summary>
        public bool GetHit(int power, bool player)
        {
            // Hits are ignored during a flash count of 1 to 70 and while shielded. Power is
            // tripled, so power 2 removes 6 particles. A player hit plays a sound, starts a
            // 50-update flash and spawns LostEnergy; the remaining particles turn black with
            // chance 4 in 5, otherwise dark red. Returns true when damage was applied.
            if (this.explodeCount > 0 && this.explodeCount <= 70)
            {
                return false;
            }
            else if (shielded)
            {
                return false;
            }
            power *= 3;
            if (player)
            {
                Audio.sfxSoundBank.GetCue("Lev_Stat_Pain").Play();
                this.explodeCount = 50;
                Screens.GameplayScreen.Instance.lostEnergy.Add(new LostEnergy((int)center.X, (int)center.Y, power));
            }
            // Freezes player movement for 50 ms; other types never read this value.
            stoppedTime = 0;
            while (power > 0)
            {
                RemoveParticle();
                power--;
            }

            foreach (RotateParticle p in particles)
            {
                if (GlobalData.rand.Next(0, 5) <= 3)
                {
                    p.Color = Color.Black;
                }
                else
                {
                    p.Color = Color.DarkRed;
                }
            }

            return true;
        }

        public void Draw(SpriteBatch sb)
        {
            // Particles are drawn first so the orb image and halos lie on top; Selection and
            // FreeEnergy show particles only.
            foreach (RotateParticle p in particles)
            {
                p.Draw(sb, center.X, center.Y);
            }

            if (type == OrbType.Selection || type == OrbType.FreeEnergy)
            {
                return;
            }

            string image = imageKey;

            if (frames > 1)
            {
                // Frame numbers are padded to two digits: frame 7 gives "Heart07", frame 12 gives
                // "Heart12".
                if (currFrame < 10)
                {
                    image = imageKey + "0" + currFrame;
                }
                else
                {
                    image = imageKey + currFrame;
                }
            }

            // Image scale follows the radius: 100 particles give a radius of about 39.9 and a
            // scale of about 0.14.
            float size = radius * 0.0035f;
            sb.Draw(TextureManager.Texture(image).texture, center, TextureManager.Texture(image).rectangle, Color.White * alpha, 0f, TextureManager.Texture(image).origin, size, SpriteEffects.None, 0);

            if (type != OrbType.Player)
            {
                if (!tooBigForPlayer)
                {
                    sb.Draw(TextureManager.Texture("HaloGet").texture, center, TextureManager.Texture("HaloGet").rectangle, Color.White * absorbAlpha, 0f, TextureManager.Texture("HaloGet").origin, size, SpriteEffects.None, 0);
                }
            }
            if (closeHaloAlpha > 0f && closeHaloBad != null)
            {
                if (tooBigForPlayer)
                {
                    sb.Draw(TextureManager.Texture(closeHaloBad).texture, center, TextureManager.Texture(closeHaloBad).rectangle, Color.White * closeHaloAlpha, 0f, TextureManager.Texture(closeHaloBad).origin, size, SpriteEffects.None, 0);
                }
                else
                {
                    sb.Draw(TextureManager.Texture(closeHaloGood).texture, center, TextureManager.Texture(closeHaloGood).rectangle, Color.White * closeHaloAlpha, 0f, TextureManager.Texture(closeHaloGood).origin, size, SpriteEffects.None, 0);
                }
            }

            if (type == OrbType.Heart || type == OrbType.Turret)
            {
                // The warning grows from nothing to full size as time approaches the shot
                // threshold.
                float blastSize = size * ((float)time / currTimeToShoot);
                sb.Draw(TextureManager.Texture(blastWarning).texture, center, TextureManager.Texture(blastWarning).rectangle, Color.White * alpha, 0f, TextureManager.Texture(blastWarning).origin, blastSize, SpriteEffects.None, 0);
                if (blastFlashAlpha > 0f)
                {
                    sb.Draw(TextureManager.Texture(blastFlash).texture, center, TextureManager.Texture(blastFlash).rectangle, Color.White * blastFlashAlpha, 0f, TextureManager.Texture(blastFlash).origin, size, SpriteEffects.None, 0);
                    // The flash fades by 0.059 per Draw call, so it is gone after about 17 draws
                    // whatever the frame time.
                    blastFlashAlpha -= .059f;
                    if (blastFlashAlpha < 0f)
                    {
                        blastFlashAlpha = 0f;
                    }
                }
            }
        }

        public Vector2 GetParticlePos(int particleNum)
        {
            // Falls back to center for an index past the list or a particle drawn more than 1.5
            // radii away.
            if (particles.Count <= particleNum)
            {
                return center;
            }
            if (Vector2.Distance(particles[particleNum].GetPosition(), center) > (radius * 1.5))
            {
                return center;
            }
            return particles[particleNum].GetPosition();
        }

        private void CalculateRadius()
        {
            // Area of 50 per live particle: 20 particles give sqrt(1000 / pi), about 17.8. A zero
            // radius is raised to 1 only while the list is still null; with a list and no live
            // particles it stays 0.
            radius = (float)Math.Sqrt((Particles * 50) / Math.PI);
            if (radius == 0)
            {
                if (particles == null || this.Particles != 0)
                {
                    radius = 1;
                }
            }
        }
    }
}
