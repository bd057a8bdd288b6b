/*
 * Moves a single text string around the screen and fades it in or out. Each slide goes to a target
 * position, either at a constant speed or by speeding up, cruising and slowing down. Callers set
 * the text and scale, start a move or fade with StartMove, StartTravel or StartAlphaChange, and
 * call Update every frame before Draw. Update advances the fade and the position by the elapsed
 * milliseconds and turns moving off once both axes reach the target. StartTravel, Update and
 * PosChangeFinished share the smooth-travel state through the velocity, gain and distanceSmooth
 * fields. Draw breaks the text at literal backslash-n sequences and centers each line.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit
{
    public class SlideShowString : SharedData
    {
        Vector2 pos;
        Vector2 targetPos;
        /// <summary>
        /// Current velocity in screen units per second; Update multiplies it by the elapsed seconds
        /// each frame to move pos.
        /// </summary>
        Vector2 posChangePerSecond;
        /// <summary>
        /// Cruise velocity that a smooth travel speeds up to, and the value PosChangeFinished
        /// clamps each axis to.
        /// </summary>
        Vector2 targetPosChangePerSecond;
        /// <summary>
        /// Start position of a smooth travel, used to measure how far the speed-up carried the
        /// string.
        /// </summary>
        Vector2 oldPos;
        /// <summary>
        /// Velocity change per elapsed millisecond during the speed-up and slow-down; it is the
        /// cruise velocity divided by smoothMilliseconds, so each ramp lasts about that long.
        /// </summary>
        Vector2 smoothGain;

        string displayText;
        bool moving;
        bool smoothMoving;
        bool currentFading;

        /// <summary>
        /// Running alpha during a fade; alpha is copied from it every frame and snapped to
        /// targetAlpha when the fade ends.
        /// </summary>
        float alphaDouble;
        float alphaChangePerSecond;
        float targetAlpha;

        /// <summary>
        /// True while a move or either fade flag is on; the inherited fading flag counts as well as
        /// currentFading.
        /// </summary>
        public bool active
        {
            get { return moving || fading || currentFading; }
        }

        float scale = 1;

        /// <summary>
        /// Smooth-travel phase marker: -1 while speeding up, a positive value while cruising (the
        /// distance the speed-up covered), and -2 while slowing down.
        /// </summary>
        float distanceSmooth = -1;

        public SlideShowString()
        {

        }

        /// <summary>
        /// Empties the text, parks the string off screen at (2000, 2000), resets scale and makes it
        /// fully transparent; a move already in progress is not stopped.
        /// </summary>
        public void Clear()
        {
            displayText = "";
            pos = new Vector2(2000, 2000);
            scale = 1;
            alpha = 0;
            currentFading = false;
            alphaDouble = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Alpha advances by rate times elapsed seconds, so the fade length does not depend on
            // frame rate.
            if (currentFading)
            {
                //alphaDouble Lerping doesn't work well with small float
                alphaDouble += alphaChangePerSecond * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
                alpha = alphaDouble;

                // The sign of the rate decides which side counts as reaching the target; a zero
                // rate falls into the else branch and ends at once, because alpha already equals
                // targetAlpha.
                if (alphaChangePerSecond < 0)
                {
                    if (alpha <= targetAlpha)
                    {
                        alpha = targetAlpha;
                        currentFading = false; // fading changes how our timer works
                    }
                }
                else
                {
                    if (alpha >= targetAlpha)
                    {
                        alpha = targetAlpha;
                        currentFading = false; // fading changes how our timer works
                    }
                }
            }

            if (moving)
            {
                #region Smooth Deaccelerate
                if (smoothMoving)
                {
                    // Speed-up phase: after smoothMilliseconds of elapsed time the added gain
                    // equals the cruise velocity.
                    if (distanceSmooth == -1) // not yet reached max speed
                    {
                        // increase pos change per second
                        posChangePerSecond += smoothGain * gameTime.ElapsedGameTime.Milliseconds;

                        // Once this reached the target changer, transfer to second while loop
                        if (PosChangeFinished())
                        {
                            posChangePerSecond = targetPosChangePerSecond;
                            // This is the distance covered while speeding up; the string starts
                            // slowing once the remaining distance shrinks to it, so the slow-down
                            // mirrors the speed-up.
                            distanceSmooth = Vector2.Distance(oldPos, pos);
                        }
                    }
                    else if (distanceSmooth == -2) // reached max speed - slowing
                    {
                        // Slows by the same gain used to speed up; the axis checks below stop the
                        // string once it reaches targetPos.
                        posChangePerSecond -= smoothGain * gameTime.ElapsedGameTime.Milliseconds;
                    }
                    else // determine whether smooth greater than actual distance - in which case, change to slow down that is inverse
                    {
                        // Cruise phase: velocity stays at cruise speed until the remaining
                        // distance is no more than the speed-up distance.
                        float actualDistance = Vector2.Distance(pos, targetPos);
                        if (actualDistance <= distanceSmooth)
                            distanceSmooth = -2;
                    }
                }
                #endregion

                bool xStopped = false;
                bool yStopped = false;

                // Each axis stops when it reaches or passes its target in its direction of travel
                // and is snapped onto it; an axis with zero velocity counts as stopped at once.
                pos += posChangePerSecond * ((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
                if (posChangePerSecond.X > 0)
                {
                    if (pos.X >= targetPos.X)
                    {
                        pos.X = targetPos.X;
                        xStopped = true;
                    }
                }
                else if (posChangePerSecond.X < 0)
                {
                    if (pos.X <= targetPos.X)
                    {
                        pos.X = targetPos.X;
                        xStopped = true;
                    }
                }
                else
                {
                    xStopped = true;
                }

                if (posChangePerSecond.Y > 0)
                {
                    if (pos.Y >= targetPos.Y)
                    {
                        pos.Y = targetPos.Y;
                        yStopped = true;
                    }
                }
                else if (posChangePerSecond.Y < 0)
                {
                    if (pos.Y <= targetPos.Y)
                    {
                        pos.Y = targetPos.Y;
                        yStopped = true;
                    }
                }
                else
                {
                    yStopped = true;
                }

                // The move ends only when both axes have stopped.
                moving = !(xStopped && yStopped);

                if (!moving)
                {
                    // Resetting the phase marker lets the next StartTravel begin with a speed-up.
                    smoothMoving = false;
                    distanceSmooth = -1;
                }
            }

            base.Update(gameTime);
        }

        public void Draw(SpriteBatch sb)
        {
            if(displayText == null || displayText.Length == 0)
                return;

            Vector2 measure;

            // parse through string for \n
            string textToDraw = displayText;
            float lineCount = 0;
            // Splits on the two-character sequence backslash followed by n, not on a newline
            // character, so the text must carry that sequence literally.
            while (textToDraw.Contains("\\n"))
            {
                // extract first line
                string textLine = textToDraw.Substring(0, textToDraw.IndexOf("\\n"));
                // remove first line from the rest of the string
                textToDraw = textToDraw.Substring(textToDraw.IndexOf("\\n") + 2);

                // draw first line
                measure = Game1.font.MeasureString(textLine);
                // Each line is centered on its own measured size at pos.X and placed 30 units
                // below the one before. The first line, not the whole block, is centered on pos.
                sb.DrawString(Game1.font, textLine, new Vector2(pos.X, pos.Y + (30 * lineCount)), Color.White * alpha, 0, new Vector2(measure.X / 2, measure.Y / 2), scale, SpriteEffects.None, 0);
                lineCount++;
            }

            // left with last line or only one linehas no need for adjustment
            measure = Game1.font.MeasureString(textToDraw);
            sb.DrawString(Game1.font, textToDraw, new Vector2(pos.X, pos.Y + (30 * lineCount)), Color.White * alpha, 0, new Vector2(measure.X / 2, measure.Y / 2), scale, SpriteEffects.None, 0);
        }

        public void SetString(string text)
        {
            displayText = text;
        }

        public void SetScale(float s)
        {
            scale = s;
        }

        /// <summary>
        /// Constant-speed move: velocity is the remaining distance divided by the duration. For
        /// example, going from x 100 to 400 in 1500 ms gives 200 units per second. Zero
        /// milliseconds snaps straight to the target.
        /// </summary>
        public void StartMove(int x, int y, int milliseconds)
        {
            if (milliseconds == 0)
            {
                pos = new Vector2(x, y);
                moving = false;
                return;
            }

            posChangePerSecond = new Vector2();
            posChangePerSecond.X = (x - pos.X) / ((float)milliseconds / 1000);
            posChangePerSecond.Y = (y - pos.Y) / ((float)milliseconds / 1000);
            targetPos = new Vector2(x, y);
            moving = true;
            smoothMoving = false;
        }

        /// <summary>
        /// Smooth move: cruise speed comes from the full duration, with a speed-up and a slow-down
        /// of smoothMilliseconds each. The trip therefore takes roughly milliseconds plus
        /// smoothMilliseconds. For example, 1000 units in 2000 ms with a 500 ms ramp cruises at 500
        /// per second: each ramp covers 125 units, and the 750-unit cruise takes 1500 ms, about
        /// 2500 ms in all.
        /// </summary>
        public void StartTravel(int x, int y, int milliseconds, int smoothMilliseconds) // we don't need an average speed version, who would want that?
        {
            if (milliseconds == 0)
            {
                pos = new Vector2(x, y);
                moving = false;
                return;
            }

            if (smoothMilliseconds == 0)
            {
                StartMove(x, y, milliseconds);
                return;
            }

            // target speed
            targetPosChangePerSecond = new Vector2();
            targetPosChangePerSecond.X = (x - pos.X) / ((float)milliseconds / 1000);
            targetPosChangePerSecond.Y = (y - pos.Y) / ((float)milliseconds / 1000);

            // what are the required gains to reach target?
            smoothGain.X = targetPosChangePerSecond.X / smoothMilliseconds;
            smoothGain.Y = targetPosChangePerSecond.Y / smoothMilliseconds;

            // so we can get incrementally there
            posChangePerSecond = Vector2.Zero;

            targetPos = new Vector2(x, y);
            oldPos = pos;

            moving = true;
            smoothMoving = true;
            // Starts in the speed-up phase with zero velocity.
            distanceSmooth = -1;
        }

        /// <summary>
        /// Reports whether both velocity axes have reached cruise speed, and clamps each axis that
        /// has. The sign of smoothGain gives the ramp direction, so an axis with zero gain counts
        /// as finished from the start.
        /// </summary>
        private bool PosChangeFinished() // below algorithm is same as for actual pos change when not smoothMoving
        {
            bool xFinished = false;
            bool yFinished = false;

            if (smoothGain.X > 0)
            {
                if (posChangePerSecond.X >= targetPosChangePerSecond.X)
                {
                    posChangePerSecond.X = targetPosChangePerSecond.X;
                    xFinished = true;
                }
            }
            else if (smoothGain.X < 0)
            {
                if (posChangePerSecond.X <= targetPosChangePerSecond.X)
                {
                    posChangePerSecond.X = targetPosChangePerSecond.X;
                    xFinished = true;
                }
            }
            else
            {
                xFinished = true;
            }

            if (smoothGain.Y > 0)
            {
                if (posChangePerSecond.Y >= targetPosChangePerSecond.Y)
                {
                    posChangePerSecond.Y = targetPosChangePerSecond.Y;
                    yFinished = true;
                }
            }
            else if (smoothGain.Y < 0)
            {
                if (posChangePerSecond.Y <= targetPosChangePerSecond.Y)
                {
                    posChangePerSecond.Y = targetPosChangePerSecond.Y;
                    yFinished = true;
                }
            }
            else
            {
                yFinished = true;
            }

            // must both be true to return true
            if (!xFinished)
                return false;

            return yFinished;
        }

        /// <summary>
        /// The fade rate is the alpha change divided by the seconds given; for example, alpha 0 to
        /// 1 over 500 ms is 2 per second. Zero milliseconds sets alpha at once and cancels any
        /// running fade.
        /// </summary>
        public void StartAlphaChange(float targetAlpha, int milliseconds)
        {
            if (milliseconds == 0)
            {
                alpha = targetAlpha;
                currentFading = false;
                return;
            }

            alphaChangePerSecond = (targetAlpha - alpha) / ((float)milliseconds / 1000);
            this.targetAlpha = targetAlpha;
            // Seeding from the current alpha lets a new fade continue smoothly from wherever the
            // last one stopped.
            alphaDouble = alpha;
            currentFading = true;
        }
    }
}
