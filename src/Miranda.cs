/*
 * Drives one sprite character that idles while turning toward the player, runs to a target point,
 * and plays defensive, hurt and spell animations. Update accumulates elapsed time and, on each
 * animation tick, advances the frame counter, moves her while running and picks an idle pose.
 * Every animation switch goes through ChangeAnim, which steps idle poses one neighbour at a time
 * via PrepIdleChange, remembers in oldAnim what to return to, and sets animName. GetImage then
 * joins animName and the frame number into imageKey, the key that Draw and the size fields look up
 * in TextureManager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit {
    class Miranda {

        enum Animation {
            Idle_L_1, Idle_L_2, Idle_L_3, Idle_L_4, Idle_L_5, Idle_L_6,
            Idle_R_1, Idle_R_2, Idle_R_3, Idle_R_4, Idle_R_5, Idle_R_6,
            Run_right, Run_left, Defensive, SpellCast,
            Knockdown, Collision
        };
        enum IdlePoseDir {Left, Right};

        /// <summary>
        /// timer holds milliseconds since the last animation tick and currAnimCount is the 1-based
        /// frame number; the AnimCount fields give the last frame of each sequence. changeTime is
        /// overwritten with 200 or 100 at the start of every Update, and totalTimeHurt counts
        /// milliseconds spent in the defensive animation.
        /// </summary>
        private int timer, currAnimCount, idleAnimCount = 4, runningAnimCount = 12, defensiveAnimCount = 4,
                    spellCastAnimCount = 19, knockdownAnimCount = 9, collisionAnimCount = 9, changeTime = 70, totalTimeHurt;
        /// <summary>
        /// oldAnim is the idle or run animation to resume after a spell, hurt or defensive
        /// interruption.
        /// </summary>
        private Animation currAnim, oldAnim;
        private IdlePoseDir idlePose;
        private string imageKey;
        private float runSpeed, scale;
        public bool defending;
        /// <summary>
        /// movement is a unit vector toward targetLocation, set by RunTo; playerCenter is
        /// overwritten by UpdateIdleAnim whenever an idle pose is chosen.
        /// </summary>
        private Vector2 targetLocation, pos, movement, playerCenter;
        private bool flip;
        private string animName;
        private bool randomRunning;
        private double randomRunFrequency = .5;
        private float height, width;
        /// <summary>
        /// Stays false while the constructor sets the first idle pose, so that pose is applied
        /// directly rather than stepped through PrepIdleChange.
        /// </summary>
        private bool initFinished = false;

        /// <summary>
        /// StartIdling must run before the size reads, since it is what sets imageKey through
        /// ChangeAnim and GetImage; height and width are still zero while that first pose is
        /// chosen.
        /// </summary>
        public Miranda(Vector2 startingPos) {
            pos = startingPos;
            scale = 1f;
            runSpeed = 1500;
            StartIdling();
            height = TextureManager.Texture(imageKey).texture.Height;
            width = TextureManager.Texture(imageKey).texture.Width;
            initFinished = true;
        }

        public void Update(GameTime gameTime, Vector2 pcenter) {
            playerCenter = pcenter;

            if(IsIdling(currAnim) || currAnim == Animation.Defensive) { //make her stand uh longer
                changeTime = 200;
            } else {
                changeTime = 100;
            }

            // timer is reduced by changeTime rather than reset, so leftover time carries into the
            // next tick, and at most one frame advances per Update even when the elapsed time
            // covers two ticks.
            timer += gameTime.ElapsedGameTime.Milliseconds;
            // The defence ends here only after more than 1000 ms and once defending has been
            // cleared; an earlier EndDefense clears the flag but its ChangeAnim is ignored, so
            // this is where the animation actually switches back.
            if(currAnim == Animation.Defensive) {
                totalTimeHurt += gameTime.ElapsedGameTime.Milliseconds;
                if(totalTimeHurt > 1000 && !defending) {
                    EndDefense();
                }
            }
            if(timer >= changeTime) {
                timer -= changeTime;
                currAnimCount++;

                // While running, position moves only on ticks, by this Update's elapsed time along
                // movement times runSpeed and scale: 16 ms at scale 1 moves 0.016 * 1500 = 24
                // units.
                if(IsRunning()) { // niave movement
                    if(currAnimCount > runningAnimCount) {
                        currAnimCount = 1;
                    }
                    bool movingRight = pos.X < targetLocation.X;
                    bool movingDown = pos.Y < targetLocation.Y;
                    bool x = false;
                    bool y = false;

                    pos += (gameTime.ElapsedGameTime.Milliseconds / 1000f) * movement * runSpeed * scale;
                    // Each axis counts as arrived when it equals or has passed the target, judged
                    // by the side it was on before the step; a run that keeps Y, as random runs
                    // do, is arrived on Y from the start. When both axes hold she snaps to the
                    // target and idles.
                    if (pos.X == targetLocation.X || (movingRight && pos.X > targetLocation.X) || (!movingRight && pos.X < targetLocation.X)) {
                        x = true;
                    }
                    if (pos.Y == targetLocation.Y || (movingDown && pos.Y > targetLocation.Y) || (!movingDown && pos.Y < targetLocation.Y)) {
                        y = true;
                    }
                    if(x && y) {
                        pos = targetLocation;
                        StartIdling();
                    }
                } if(IsIdling(currAnim)) {
                    // After each full idle cycle, a random run starts with probability
                    // randomRunFrequency.
                    if(currAnimCount > idleAnimCount) {
                        currAnimCount = 1;
                        if(randomRunning) {
                            if (GlobalData.rand.NextDouble() <= randomRunFrequency) {
                                width = TextureManager.Texture(imageKey).texture.Width * scale;
                                Vector2 runTo; // in bounds random moving
                                // Draws X from width / 2 up to but not including 1025 - width / 2,
                                // keeps Y, and redraws until the spot is at least 120 * scale away
                                // horizontally.
                                do {
                                    runTo = new Vector2(GlobalData.rand.Next((int)width/2, 1025 - (int)width/2), pos.Y);
                                } while(Math.Abs(pos.X - runTo.X) < (120 * scale));
                                RunTo(runTo);
                            }
                        }
                    }
                    UpdateIdleAnim();
                }if (currAnim == Animation.SpellCast && currAnimCount > spellCastAnimCount) {
                    ChangeAnim(oldAnim);
                } if(currAnim == Animation.Knockdown && currAnimCount > knockdownAnimCount) {
                    ChangeAnim(oldAnim);
                } if(currAnim == Animation.Collision && currAnimCount > collisionAnimCount) {
                    ChangeAnim(oldAnim);
                } if(currAnim == Animation.Defensive && currAnimCount > defensiveAnimCount) {
                    currAnimCount = 1;
                }
                GetImage();
            }
        }

        /// <summary>
        /// The texture entry's origin is the point placed at pos; flip mirrors the sprite, which is
        /// how right-facing and run-right frames reuse the left-facing art.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch) {
            if(flip) {
                spriteBatch.Draw(TextureManager.Texture(imageKey).texture, pos, TextureManager.Texture(imageKey).rectangle, 
                    Color.White, 0f, TextureManager.Texture(imageKey).origin, scale, SpriteEffects.FlipHorizontally, 0);
            } else {
                spriteBatch.Draw(TextureManager.Texture(imageKey).texture, pos, TextureManager.Texture(imageKey).rectangle,
                    Color.White, 0f, TextureManager.Texture(imageKey).origin, scale, SpriteEffects.None, 0);
            }
            
        }
        
        /// <summary>
        /// Picks the pose set by side: right of x = 512 uses the Left set, otherwise the Right set,
        /// each starting at pose 3 with the counter at 1 before UpdateIdleAnim turns her toward the
        /// player.
        /// </summary>
        private void StartIdling() {
            currAnimCount = 1;
            if (pos.X > 512) {
                idlePose = IdlePoseDir.Left;
                currAnim = Animation.Idle_L_3;
            } else {
                idlePose = IdlePoseDir.Right;
                currAnim = Animation.Idle_R_3;
            }
            UpdateIdleAnim();
        }

        /// <summary>
        /// Chooses a target idle pose from the player's position relative to pos. On the facing
        /// side, pose 1 is a player below the band pos.Y plus or minus height / 2, pose 2 is within
        /// it, pose 5 is above it within half a width, and beyond that pose 3 when the player is
        /// higher by less than their horizontal distance, else pose 4. A player on the far side
        /// gets 5 or 6. Since ChangeAnim steps through PrepIdleChange, one call moves at most one
        /// pose toward the target.
        /// </summary>
        private void UpdateIdleAnim() {
            if(!IsIdling(currAnim)) return;
            // Both branches overwrite the pcenter passed to Update; with no player the fixed point
            // (512, 384) is faced.
            if(GameplayScreen.player == null) {
                playerCenter = new Vector2(512, 384);
            } else {
                playerCenter = GameplayScreen.player.center;
            }
            switch(idlePose) {
                case(IdlePoseDir.Left) :
                    flip = false;
                    // Example with pos (700, 400), height 200 and width 100: the band is 300 to
                    // 500; a player at (500, 250) is above it and outside the width, and 250 + 200
                    // = 450 > 400 gives pose 3, while (600, 100) gives 100 + 100 = 200, so pose 4.
                    if(playerCenter.X < pos.X) {
                        if(playerCenter.Y >= pos.Y + height/2) {
                            ChangeAnim(Animation.Idle_L_1);
                        } else if(playerCenter.Y < pos.Y + height/2 && playerCenter.Y >= pos.Y - height/2) {
                            ChangeAnim(Animation.Idle_L_2);
                        }else if (playerCenter.Y < pos.Y - height / 2 && playerCenter.X >= pos.X - width/2) {
                            ChangeAnim(Animation.Idle_L_5);
                        } else if (playerCenter.Y + (pos.X - playerCenter.X) > pos.Y) {
                            ChangeAnim(Animation.Idle_L_3);
                        } else {
                            ChangeAnim(Animation.Idle_L_4);
                        }
                    } else {
                        if(playerCenter.Y <= pos.Y - height/2 && playerCenter.X <= pos.X + width/2) {
                            ChangeAnim(Animation.Idle_L_5);
                        } else {
                            ChangeAnim(Animation.Idle_L_6);
                        }
                    }
                    break;
                case (IdlePoseDir.Right):
                    flip = true;
                    if(playerCenter.X >= pos.X) {
                        if (playerCenter.Y >= pos.Y + height / 2) {
                            ChangeAnim(Animation.Idle_R_1);
                        } else if (playerCenter.Y < pos.Y + height / 2 && playerCenter.Y >= pos.Y - height / 2) {
                            ChangeAnim(Animation.Idle_R_2);
                        } else if (playerCenter.Y < pos.Y - height / 2 && playerCenter.X <= pos.X + width/2) {
                            ChangeAnim(Animation.Idle_R_5);
                        }  else if (playerCenter.Y + (playerCenter.X - pos.X) > pos.Y) {
                            ChangeAnim(Animation.Idle_R_3);
                        } else {
                            ChangeAnim(Animation.Idle_R_4);
                        }
                    } else {
                        if (playerCenter.Y <= pos.Y - height / 2 && playerCenter.X > pos.X - width/2) {
                            ChangeAnim(Animation.Idle_R_5);
                        } else {
                            ChangeAnim(Animation.Idle_R_6);
                        }
                    }
                    break;
            }
        }

        public void SetPos(Vector2 target) {
            pos = target;
            StartIdling();
        }

        /// <summary>
        /// Recomputes the size fields from the current frame's texture times scale; the constructor
        /// stored unscaled values.
        /// </summary>
        public void SetScale(float scale) {
            this.scale = scale;
            height = TextureManager.Texture(imageKey).texture.Height * scale;
            width = TextureManager.Texture(imageKey).texture.Width * scale;
        }

        /// <summary>
        /// rate is compared against NextDouble after each idle cycle, so 0.5 starts a run on about
        /// half of them.
        /// </summary>
        public void StartRandomRunning(double rate) {
            randomRunning = true;
            randomRunFrequency = rate;
        }

        public void EndRandomRunning() {
            randomRunning = false;
        }

        /// <summary>
        /// The run animation follows the side the target lies on, with a target at the same X
        /// treated as left.
        /// </summary>
        public void RunTo(Vector2 target) {
            targetLocation = target;
            if(pos.X < targetLocation.X) {
                ChangeAnim(Animation.Run_right);
            } else {
                ChangeAnim(Animation.Run_left);
            }
            movement = (targetLocation - pos);
            movement.Normalize();
        }

        /// <summary>
        /// For the first 1000 ms of the defensive animation ChangeAnim drops every request, so hits
        /// and other changes cannot cut it short.
        /// </summary>
        public void StartDefense() {
            defending = true;
            ChangeAnim(Animation.Defensive);
        }

        public void EndDefense() {
            defending = false;
            ChangeAnim(oldAnim);
        }

        /// <summary>
        /// Hit and knockdown both restart the hurt frames, and Update returns to oldAnim after the
        /// last one.
        /// </summary>
        public void GetHit() {
            ChangeAnim(Animation.Collision);
        }

        public void Knockdown() {
            ChangeAnim(Animation.Knockdown);
        }

        private bool IsRunning() {
            return currAnim == Animation.Run_left || currAnim == Animation.Run_right;
        }

        /// <summary>
        /// Anything that is not running, defending, hurt or casting counts as idle, which leaves
        /// the twelve Idle poses.
        /// </summary>
        private bool IsIdling(Animation anim) {
            return anim != Animation.Run_left && anim != Animation.Run_right && anim != Animation.Collision && anim != Animation.Defensive
                    && anim != Animation.Knockdown && anim != Animation.SpellCast;
        }

        /// <summary>
        /// The poses of each side form a chain 1-2-3-4-5-6, and this returns the neighbour of
        /// currAnim one step toward newIdle, or newIdle itself when it is adjacent. From Idle_L_1
        /// toward Idle_L_4 it gives Idle_L_2, then Idle_L_3 on the next call, then Idle_L_4.
        /// </summary>
        private Animation PrepIdleChange(Animation newIdle) { //returns intermediate idle needed
            switch (currAnim) {
                case (Animation.Idle_L_1):
                    return Animation.Idle_L_2;
                case (Animation.Idle_L_2):
                    if(newIdle == Animation.Idle_L_1) return Animation.Idle_L_1;
                    return Animation.Idle_L_3;
                case (Animation.Idle_L_3):
                    if(newIdle == Animation.Idle_L_1 || newIdle == Animation.Idle_L_2) return Animation.Idle_L_2;
                    return Animation.Idle_L_4;
                case (Animation.Idle_L_4):
                    if(newIdle == Animation.Idle_L_5 || newIdle == Animation.Idle_L_6) return Animation.Idle_L_5;
                    return Animation.Idle_L_3;
                case (Animation.Idle_L_5):
                    if(newIdle == Animation.Idle_L_6) return Animation.Idle_L_6;
                    return Animation.Idle_L_4;
                case (Animation.Idle_L_6):
                    return Animation.Idle_L_5;
                case (Animation.Idle_R_1):
                    return Animation.Idle_R_2;
                case (Animation.Idle_R_2):
                    if(newIdle == Animation.Idle_R_1) return Animation.Idle_R_1;
                    return Animation.Idle_R_3;
                case (Animation.Idle_R_3):
                    if(newIdle == Animation.Idle_R_2 || newIdle == Animation.Idle_R_1) return Animation.Idle_R_2;
                    return Animation.Idle_R_4;
                case (Animation.Idle_R_4):
                    if(newIdle == Animation.Idle_R_5 || newIdle == Animation.Idle_R_6) return Animation.Idle_R_5;
                    return Animation.Idle_R_3;
                case (Animation.Idle_R_5):
                    if(newIdle == Animation.Idle_R_6) return Animation.Idle_R_6;
                    return Animation.Idle_R_4;
                case (Animation.Idle_R_6):
                    return Animation.Idle_R_5;
                default:
                    return Animation.Idle_L_4;
            }
        }

        private void ChangeAnim(Animation newAnim) {
            if(currAnim == Animation.Defensive && totalTimeHurt < 1000) return;
            flip = false;
            // After construction, a switch from one idle pose to another is replaced by a single
            // step along the pose chain.
            if(initFinished && newAnim != currAnim && IsIdling(currAnim) && IsIdling(newAnim)) {
                newAnim = PrepIdleChange(newAnim);
            }
            // oldAnim changes only when leaving a run or idle animation, so chained interruptions
            // still return to the last run or idle animation.
            if(newAnim != currAnim && (IsRunning() || IsIdling(currAnim))) {
                oldAnim = currAnim;
            }
            currAnim = newAnim;
            switch (currAnim) {
                // The running art faces left, so running right mirrors it.
                case (Animation.Run_right) :
                    flip = true;
                    currAnimCount = 1;
                    animName = "Animations\\runLeft\\runLeft_";
                    GetImage();
                    break;
                case (Animation.Run_left):
                    currAnimCount = 1;
                    animName = "Animations\\runLeft\\runLeft_";
                    GetImage();
                    break;
                // Switching between idle poses keeps the frame counter so the cycle continues; it
                // restarts at 1 when oldAnim is not idle and wraps once it is past the idle frame
                // count.
                case (Animation.Idle_L_1):
                    if(!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft1\\IdleLeft1_";
                    GetImage();
                    break;
                case (Animation.Idle_L_2):
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft2\\IdleLeft2_";
                    GetImage();
                    break;
                case (Animation.Idle_L_3):
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft3\\IdleLeft3_";
                    GetImage();
                    break;
                case (Animation.Idle_L_4):
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft4\\IdleLeft4_";
                    GetImage();
                    break;
                case (Animation.Idle_L_5):
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft5\\IdleLeft5_";
                    GetImage();
                    break;
                case (Animation.Idle_L_6):
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft6\\IdleLeft6_";
                    GetImage();
                    break;
                // Right-facing poses reuse the left-facing frames, mirrored.
                case (Animation.Idle_R_1):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft1\\IdleLeft1_";
                    GetImage();
                    break;
                case (Animation.Idle_R_2):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft2\\IdleLeft2_";
                    GetImage();
                    break;
                case (Animation.Idle_R_3):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft3\\IdleLeft3_";
                    GetImage();
                    break;
                case (Animation.Idle_R_4):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft4\\IdleLeft4_";
                    GetImage();
                    break;
                case (Animation.Idle_R_5):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft5\\IdleLeft5_";
                    GetImage();
                    break;
                case (Animation.Idle_R_6):
                    flip = true;
                    if (!IsIdling(oldAnim)) currAnimCount = 1;
                    if (currAnimCount > idleAnimCount) currAnimCount = 1;
                    animName = "Animations\\idle\\idleLeft6\\IdleLeft6_";
                    GetImage();
                    break;
                // Starting a defence resets totalTimeHurt, which opens the 1000 ms window in which
                // further changes are ignored.
                case (Animation.Defensive):
                    if(idlePose == IdlePoseDir.Right) flip = true;
                    currAnimCount = 1;
                    totalTimeHurt = 0;
                    animName = "Animations\\misc\\LoseEnergy_";
                    GetImage();
                    break;
                // Knockdown and Collision share the hurt frames, and Update ends each after frame
                // 9.
                case (Animation.Knockdown):
                case (Animation.Collision) :
                    if (idlePose == IdlePoseDir.Right) flip = true;
                    currAnimCount = 1;
                    animName = "Animations\\misc\\hurt_";
                    GetImage();
                    break;
                case (Animation.SpellCast):
                    currAnimCount = 1;
                    animName = "Animations\\misc\\spellcast_";
                    GetImage();
                    break;
            }
        }

        /// <summary>
        /// Pads frame numbers below 10 with a leading zero, so frame 5 of the spell gives
        /// Animations\misc\spellcast_05 and frame 12 gives spellcast_12.
        /// </summary>
        private void GetImage() {
            string combinedString = animName;
            if (currAnimCount < 10) combinedString += "0";
            combinedString += currAnimCount;
            imageKey = combinedString;
        }
    }
}
