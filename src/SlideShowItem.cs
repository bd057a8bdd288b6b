/*
 * Animates one image for a slideshow. Callers start a fade, a rescale or a move with a duration,
 * and each Update advances these by the elapsed milliseconds until each reaches its target and
 * stops. Each rate is worked out once at start, as change per second from the current value, so a
 * change always begins from wherever the item is when it is started. StartTravel adds an eased
 * move: it accelerates to a cruise speed, cruises, then brakes over about the distance it spent
 * accelerating. Draw renders the image at the current position, scale and alpha, and Clear resets
 * everything to a hidden state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    /// <summary>
    /// An item in a slideshow
    /// </summary>
    public class SlideShowItem : SharedData
    {
        /// <summary>
        /// If the image is being used
        /// </summary>
        public bool active { get { return moving || fading || currentFading; } }


        private Vector2 pos;
        private Vector2 targetPos;
        /// <summary>
        /// Velocity in pixels per second. StartMove sets it once, while smooth travel ramps it up
        /// and down every frame.
        /// </summary>
        private Vector2 posChangePerSecond;
        /// <summary>
        /// Cruise velocity for smooth travel; the acceleration phase climbs toward it and
        /// PosChangeFinished clamps to it.
        /// </summary>
        private Vector2 targetPosChangePerSecond;
        /// <summary>
        /// Position where smooth travel began, used to measure how far the acceleration phase
        /// carried the item.
        /// </summary>
        private Vector2 oldPos;

        /// <summary>
        /// Change to the velocity per elapsed millisecond during smooth travel: the cruise velocity
        /// divided by the smoothing time.
        /// </summary>
        private Vector2 smoothGain;
        private float scale = 1;
        private bool flip;
        private bool drawAtCenter;
        private bool moving;
        private bool smoothMoving;
        /// <summary>
        /// Smooth-travel phase marker: -1 while accelerating and -2 while braking. Any other value
        /// is the distance covered while accelerating, kept during the cruise to decide when to
        /// start braking.
        /// </summary>
        private float distanceSmooth = -1;

        private bool currentFading;
        /// <summary>
        /// Float accumulator for fading; alpha is copied from it each frame and then clamped to the
        /// target.
        /// </summary>
        private float alphaDouble;
        private float alphaChangePerSecond;
        private float targetAlpha;

        private float targetScale;
        private bool currentScaling;
        private float scaleChangePerSecond;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SlideShowItem()
        {
            //does nothing
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime">the game time</param>
        public override void Update(GameTime gameTime)
        {
            //change appropriate values during fading
            if (currentFading)
            {
                // The per-second rate is scaled by elapsed seconds; e.g. 4 per second over a 16 ms
                // frame adds 0.064.
                alphaDouble += alphaChangePerSecond * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
                alpha = alphaDouble;
                // The sign of the rate picks which way the target is crossed. A zero rate means
                // alpha already equalled the target at start, so the else branch ends the fade on
                // the first frame.
                if (alphaChangePerSecond < 0)
                {
                    if (alpha <= targetAlpha)
                    {
                        alpha = targetAlpha;
                        currentFading = false;
                    }
                }
                else
                {
                    if (alpha >= targetAlpha)
                    {
                        alpha = targetAlpha;
                        currentFading = false;
                    }
                }
            }

            //change appropriate values during scaling
            if (currentScaling)
            {
                // Same scheme as fading, applied to scale, including the zero-rate case ending at
                // once.
                scale += scaleChangePerSecond * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
                if (scaleChangePerSecond < 0)
                {
                    if (scale <= targetScale)
                    {
                        scale = targetScale;
                        currentScaling = false;
                    }
                }
                else
                {
                    if (scale >= targetScale)
                    {
                        scale = targetScale;
                        currentScaling = false;
                    }
                }
            }

            //change appropriate values during movement
            if (moving)
            {
                //special slow down methods
                if (smoothMoving) // only matters when a certain value is set
                {
                    // Acceleration phase: velocity grows by smoothGain for each elapsed
                    // millisecond until PosChangeFinished reports both axes at cruise speed. The
                    // distance travelled from oldPos up to then is stored as the braking distance.
                    if (distanceSmooth == -1)
                    {
                        posChangePerSecond += smoothGain * gameTime.ElapsedGameTime.Milliseconds;
                        if (PosChangeFinished())
                        {
                            posChangePerSecond = targetPosChangePerSecond;
                            distanceSmooth = Vector2.Distance(oldPos, pos);
                        }
                    }
                    else if (distanceSmooth == -2)
                    {
                        // Braking phase: velocity shrinks by the same gain each frame until the
                        // per-axis snap below lands on the target.
                        posChangePerSecond -= smoothGain * gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else
                    {
                        // Cruise phase: once the remaining distance is no more than what
                        // acceleration took, switch to braking so the slowdown mirrors the
                        // speed-up.
                        float distance = Vector2.Distance(pos, targetPos);
                        if (distance <= distanceSmooth)
                        {
                            distanceSmooth = -2;
                        }
                    }
                }

                //move position
                bool bx = false;
                bool by = false;
                // Each axis snaps to its target once it reaches or passes it in the direction of
                // travel; an axis with zero velocity counts as arrived.
                pos += posChangePerSecond * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
                if (posChangePerSecond.X > 0)
                {
                    if (pos.X >= targetPos.X)
                    {
                        pos.X = targetPos.X;
                        bx = true;
                    }
                }
                else if (posChangePerSecond.X < 0)
                {
                    if (pos.X <= targetPos.X)
                    {
                        pos.X = targetPos.X;
                        bx = true;
                    }
                }
                else
                {
                    bx = true;
                }

                if (posChangePerSecond.Y > 0)
                {
                    if (pos.Y >= targetPos.Y)
                    {
                        pos.Y = targetPos.Y;
                        by = true;
                    }
                }
                else if (posChangePerSecond.Y < 0)
                {
                    if (pos.Y <= targetPos.Y)
                    {
                        pos.Y = targetPos.Y;
                        by = true;
                    }
                }
                else
                {
                    by = true;
                }
                // Movement ends only when both axes have arrived. Smoothing state is then reset so
                // the next StartTravel begins in the acceleration phase.
                moving = !bx || !by;
                if (!moving)
                {
                    smoothMoving = false;
                    distanceSmooth = -1;
                }
           }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the SlideShowItem
        /// </summary>
        /// <param name="sb">the spritebatch to draw it with</param>
        public void Draw(SpriteBatch sb)
        {
            //no errors
            if (imageKey == null || imageKey.Length == 0 || alpha == 0)
            {
                // Nothing is drawn without an image name or when alpha is exactly zero, which is
                // the state Clear leaves the item in.
                return;
            }

            //calculate center
            Vector2 center = Vector2.Zero;
            // With centering, the texture's origin becomes the draw origin, so pos marks that
            // point of the image; otherwise pos is the top-left of the source rectangle.
            if (drawAtCenter)
            {
                center = TextureManager.Texture(imageKey).origin;
            }

            //draw
            if (flip)
            {
                sb.Draw(TextureManager.Texture(imageKey).texture, pos, TextureManager.Texture(imageKey).rectangle, Color.White * alpha, 0, center, scale, SpriteEffects.FlipHorizontally, 0);
            }
            else
            {
                sb.Draw(TextureManager.Texture(imageKey).texture, pos, TextureManager.Texture(imageKey).rectangle, Color.White * alpha, 0, center, scale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Flips the current orientation
        /// </summary>
        public void Flip()
        {
            flip = !flip;
        }

        /// <summary>
        /// Sets whether or not to draw with origin at (0,0) or the image center
        /// </summary>
        /// <param name="centered">if it should be drawn at the center</param>
        public void SetCentered(bool centered)
        {
            drawAtCenter = centered;
        }

        /// <summary>
        /// Sets the scaling, perhaps over time!
        /// </summary>
        /// <param name="targetScale"></param>
        /// <param name="milliseconds"></param>
        public void SetScale(float targetScale, int milliseconds)
        {
            // A zero duration applies the scale immediately and cancels any running scale change.
            if (milliseconds == 0) //no time
            {
                scale = targetScale; //set
                scaleChangePerSecond = 0;
                currentScaling = false;
            }
            else //time
            {
                currentScaling = true; //set
                // The rate is taken from the current scale; e.g. going from 1 to 2 over 500 ms
                // gives 2 per second.
                scaleChangePerSecond = (targetScale - scale) / (((float)milliseconds) / 1000);
                this.targetScale = targetScale;
            }
        }

        /// <summary>
        /// Sets the name of the image to draw
        /// </summary>
        /// <param name="imagename">the name</param>
        public void SetImage(String imagename)
        {
            imageKey = imagename;
        }

        /// <summary>
        /// Clears this SlideShowItem
        /// </summary>
        public void Clear()
        {
            imageKey = null;
            // Parks the item at the bottom-right screen corner with no image and zero alpha, so
            // active is false and Draw skips it until it is set up again.
            pos = new Vector2(GlobalData.ScreenWidth, GlobalData.ScreenHeight);
            targetPos = pos;
            revealStageRemove = 1000;
            scale = 1;
            flip = false;
            moving = false;
            smoothMoving = false;
            drawAtCenter = false;
            distanceSmooth = -1;
            alpha = 0;
            distanceSmooth = -1;
            currentFading = false;
            currentScaling = false;
        }

        /// <summary>
        /// Starts an alpha change
        /// </summary>
        /// <param name="targetAlpha">the targetAlpha</param>
        /// <param name="milliseconds">the milliseconds it takes</param>
        public void StartAlphaChange(float targetAlpha, int milliseconds)
        {
            // Reseed the accumulator from the current alpha so a new fade continues from wherever
            // a previous one stopped.
            alphaDouble = alpha;
            if (milliseconds == 0) //no time, no fading
            {
                alpha = targetAlpha;
                alphaChangePerSecond = 0;
                currentFading = false;
            }
            else //fading
            {
                currentFading = true; //start it
                // E.g. alpha 0 to 1 over 250 ms gives 4 per second.
                alphaChangePerSecond = (targetAlpha - alpha)/(((float)milliseconds) / 1000);
                this.targetAlpha = targetAlpha;
            }
        }

        /// <summary>
        /// Starts movement to set location
        /// </summary>
        /// <param name="x">the x of the target location</param>
        /// <param name="y">the y of the target location</param>
        /// <param name="milliseconds">the length of time it takes</param>
        public void StartMove(int x, int y, int milliseconds)
        {
            if (milliseconds == 0) //no time
            {
                pos = new Vector2(x, y);
                moving = false;
            }
            else //time!
            {
                posChangePerSecond = new Vector2();
                // Constant velocity from the current position; e.g. x from 100 to 400 over 1500 ms
                // is 200 pixels per second.
                posChangePerSecond.X = (x - pos.X) / (((float)milliseconds) / 1000);
                posChangePerSecond.Y = (y - pos.Y) / (((float)milliseconds) / 1000);
                targetPos = new Vector2(x, y);
                moving = true;
                // Clearing smoothMoving makes Update use this constant velocity, even if a smooth
                // travel was in progress.
                smoothMoving = false;
            }
        }

        /// <summary>
        /// Starts movement to set location with smooth travelling
        /// </summary>
        /// <param name="x">the x of the target location</param>
        /// <param name="y">the y of the target location</param>
        /// <param name="milliseconds">the length of time it takes</param>
        /// <param name="smoothMilliseconds">the length of time it takes to smooth it out</param>
        public void StartTravel(int x, int y, int milliseconds, int smoothMilliseconds)
        {
            if (milliseconds == 0) //no time
            {
                pos = new Vector2(x, y);
                moving = false;
            }
            else  //time!
            {
                if (smoothMilliseconds == 0) //no smooth time
                {
                    // Without smoothing time this is a plain linear move.
                    StartMove(x, y, milliseconds);
                }
                else //smooth!
                {
                    // The duration sets only the cruise speed. E.g. 0 to 1000 in 2000 ms with 500
                    // ms smoothing gives a cruise of 500 px/s and a gain of 1 px/s per ms. About
                    // 125 px pass while accelerating, so braking starts about 125 px short and the
                    // trip takes roughly 2500 ms.
                    targetPosChangePerSecond = new Vector2();
                    targetPosChangePerSecond.X = (x - pos.X) / (((float)milliseconds) / 1000);
                    targetPosChangePerSecond.Y = (y - pos.Y) / (((float)milliseconds) / 1000);
                    smoothGain.X = targetPosChangePerSecond.X / smoothMilliseconds;
                    smoothGain.Y = targetPosChangePerSecond.Y / smoothMilliseconds;
                    // Velocity starts at zero and oldPos is recorded so Update can measure the
                    // acceleration distance.
                    posChangePerSecond = Vector2.Zero;
                    targetPos = new Vector2(x, y);
                    oldPos = pos;
                    moving = true;
                    smoothMoving = true;
                    distanceSmooth = -1;
                }
            }
        }

        /// <summary>
        /// Changes no position. For each axis it checks whether the velocity has reached cruise
        /// speed in the direction of the gain and clamps it there when it has; an axis with zero
        /// gain counts as done. Returns true only when both axes are done.
        /// </summary>
        private bool PosChangeFinished()
        {
            bool bx = false;
            bool by = false;
            if (smoothGain.X > 0)
            {
                if (posChangePerSecond.X >= targetPosChangePerSecond.X)
                {
                    posChangePerSecond.X = targetPosChangePerSecond.X;
                    bx = true;
                }
            }
            else if (smoothGain.X < 0)
            {
                if (posChangePerSecond.X <= targetPosChangePerSecond.X)
                {
                    posChangePerSecond.X = targetPosChangePerSecond.X;
                    bx = true;
                }
            }
            else
            {
                bx = true;
            }

            if (smoothGain.Y > 0)
            {
                if (posChangePerSecond.Y >= targetPosChangePerSecond.Y)
                {
                    posChangePerSecond.Y = targetPosChangePerSecond.Y;
                    by = true;
                }
            }
            else if (smoothGain.Y < 0)
            {
                if (posChangePerSecond.Y <= targetPosChangePerSecond.Y)
                {
                    posChangePerSecond.Y = targetPosChangePerSecond.Y;
                    by = true;
                }
            }
            else
            {
                by = true;
            }
            return bx && by;
        }

    }
}
