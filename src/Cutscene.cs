/*
 * Plays a scripted cutscene from a tab-separated text file: image layers, text layers, music and
 * sound cues, each driven by one command per line. The constructor reads every line and runs
 * commands up to the first wait. Update then ticks the slides, text and volume ramps each frame
 * and calls LoadUntilWait again once the current wait is satisfied. EndCutscene fades out music,
 * sounds and, unless the cutscene was built as an ending, the visuals. The cutscene goes inactive
 * once nothing is still changing. A pause menu and a skip button that fades in on mouse movement
 * can both end it early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Siphon_Spirit
{
    public class Cutscene
    {
        /// <summary>
        /// Read through Active; turns false only after EndCutscene has run and no slide, string or
        /// volume ramp is still busy.
        /// </summary>
        bool _active = true;
        /// <summary>
        /// Recomputed on every unpaused Update; true while any slide or string is active, a sound
        /// ramp is still running, or the music fade has not reached its target.
        /// </summary>
        bool doingSomething;
        /// <summary>
        /// Set by EndCutscene; once true, the script is no longer advanced and Update waits for
        /// everything to go idle.
        /// </summary>
        bool ending;
        /// <summary>
        /// Milliseconds since the last LoadUntilWait call, compared against waitTime when waiting
        /// on a time.
        /// </summary>
        int currentTime;
        int waitTime;
        WaitMode waitMode;

        /// <summary>
        /// Script lines not yet run; index 0 is always the next command, and each is removed once
        /// executed.
        /// </summary>
        List<string> cutsceneInput = new List<string>();

        /// <summary>
        /// Keyed by layer number; a layer is created on first use by CheckForLayer and drawn in
        /// ascending key order.
        /// </summary>
        Dictionary<int, SlideShowItem> images = new Dictionary<int, SlideShowItem>();
        Dictionary<int, SlideShowString> strings = new Dictionary<int, SlideShowString>();
        /// <summary>
        /// Largest layer key created so far, used as the upper bound of Draw's loops; -1 means none
        /// yet.
        /// </summary>
        int highestLayer = -1;
        int highestString = -1;

        /// <summary>
        /// Cues and their last set volumes are keyed by sound name; soundVolumes supplies the
        /// starting volume when a ramp begins.
        /// </summary>
        Dictionary<string, Cue> soundEffects = new Dictionary<string, Cue>();
        Dictionary<string, float> soundVolumes = new Dictionary<string, float>();
        /// <summary>
        /// At most one ramp per sound name, since the dictionary is keyed by name.
        /// </summary>
        Dictionary<string, VolumeChanger> volumeChanges = new Dictionary<string, VolumeChanger>();

        bool paused;
        /// <summary>
        /// Fixed by the constructor; when true, EndCutscene leaves images and strings as they are
        /// instead of fading them.
        /// </summary>
        bool endingCutscene;

        /// <summary>
        /// Centres of the 200 by 100 Yes and No hit boxes of the pause menu.
        /// </summary>
        Vector2 pausedYes = new Vector2(312, 300);
        Vector2 pausedNo = new Vector2(712, 300);

        const int skipButtonX = 879;
        const int skipButtonY = 714;
        const int skipButtonW = 145;
        const int skipButtonH = 54;

        float skipButtonAlpha;
        bool skipMousedOver;
        /// <summary>
        /// -1 means the skip button is fading out or hidden; otherwise milliseconds since the mouse
        /// last moved.
        /// </summary>
        int skipButtonTimer = -1;

        /// <summary>
        /// Index 0 sits on the Yes option and index 1 on No; hovering an option makes its orb
        /// absorb.
        /// </summary>
        public List<Orb> selections = new List<Orb>();

        /// <summary>
        /// Music fade state, set by the musicvol command or by EndCutscene and stepped in Update;
        /// targetVolume is a fraction of Audio.musicVolume.
        /// </summary>
        bool musicVolChanging;
        float targetVolume;
        float volumeChangePerSecond;

        public bool Active { get { return _active; } }

        public bool EndingCutscene { get { return endingCutscene; } }

        /// <summary>
        /// Reads the whole file as plain text lines even though the path ends in .xnb. It then runs
        /// the script up to its first wait, so the first frame already has content.
        /// </summary>
        public Cutscene(string filename, bool ending)
        {
            selections.Add(new Orb(new Vector2(187, 300), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(587, 300), OrbType.Selection, 0));
            endingCutscene = ending;

            TextReader fileReader = new StreamReader("Content/" + filename + ".xnb");
            string input = "";

            while ((input = fileReader.ReadLine()) != null)
                cutsceneInput.Add(input);

            fileReader.Close();

            LoadUntilWait();
        }

        public void Update(GameTime gameTime)
        {
            // Losing window focus opens the pause menu, and Pause is called again on every
            // unfocused frame.
            if (!Game1.Instance.IsActive)
                Pause();

            //skip button
            skipMousedOver = false;
            // Cleared every frame and set to true only on the frame the skip button is clicked.
            Controls.mouseArt.canSelect = false;

            // Any mouse movement restarts the two-second visibility window; while paused the
            // button cannot be brought back.
            if (!paused)
                if (Controls.MouseMoved())
                    skipButtonTimer = 0;

            if (skipButtonTimer != -1)
            {
                skipButtonTimer += gameTime.ElapsedGameTime.Milliseconds;

                if (skipButtonAlpha < 1f)
                {
                    // Fades in over 500 ms; with a 16 ms frame alpha rises by 0.032 per Update.
                    skipButtonAlpha += gameTime.ElapsedGameTime.Milliseconds / 500f;
                    if (skipButtonAlpha > 1f)
                        skipButtonAlpha = 1f;
                }

                // After 2000 ms without movement the timer returns to -1 and the else branch fades
                // the button out.
                if (skipButtonTimer >= 2000)
                    skipButtonTimer = -1;
                if (Controls.MouseWithin(skipButtonX, skipButtonY, skipButtonX + skipButtonW, skipButtonY + skipButtonH))
                {
                    // The rectangle test is narrowed by Controls.mouseOverVisible against the skip
                    // button texture.
                    skipMousedOver = Controls.mouseOverVisible(new Vector2(skipButtonX, skipButtonY), TextureManager.Texture("skipBtn").texture, 20);
                    if (skipMousedOver)
                    {
                        if (Controls.InputConfirm())
                        {
                            Controls.mouseArt.canSelect = true;
                            EndCutscene();
                        }
                    }
                }
            }
            else
            {
                if (skipButtonAlpha > 0f)
                {
                    skipButtonAlpha -= gameTime.ElapsedGameTime.Milliseconds / 500f;
                    if (skipButtonAlpha < 0f)
                        skipButtonAlpha = 0f;
                }
            }

            if (paused)
            {
                // Yes ends the cutscene and No resumes it; the orb on the hovered option is set
                // absorbing.
                if (Controls.MouseWithinCentered(200, 100, pausedYes))
                {
                    if (Controls.InputConfirm())
                    {
                        EndCutscene();
                        paused = false;
                    }

                    selections[0].Absorbing = true;
                }
                else if (Controls.MouseWithinCentered(200, 100, pausedNo))
                {
                    if (Controls.InputConfirm())
                    {
                        Unpause();
                    }

                    selections[1].Absorbing = true;
                }

                selections[0].Update(gameTime);
                selections[1].Update(gameTime);

                // Returning here freezes the script, slides, strings and volume ramps, and
                // currentTime does not advance, so a timed wait resumes where it stopped.
                return;
            }

            selections[0].Update(gameTime);
            selections[1].Update(gameTime);

            currentTime += gameTime.ElapsedGameTime.Milliseconds;

            doingSomething = false;

            //handle volume changes
            List<string> tempKeys = volumeChanges.Keys.ToList();

            for (int i = 0; i < tempKeys.Count; ++i)
            {
                // SetNewVolume returning true means the ramp is finished, so the stored volume
                // takes the target value.
                if (volumeChanges[tempKeys[i]].SetNewVolume(gameTime))
                {
                    soundVolumes[volumeChanges[tempKeys[i]].Name] = volumeChanges[tempKeys[i]].TargetVolume;
                    // A ramp that ends at zero stops its cue immediately and forgets the sound, so
                    // a later soundvol on that name has no cue to find.
                    if (volumeChanges[tempKeys[i]].TargetVolume == 0f)
                    {
                        soundVolumes.Remove(volumeChanges[tempKeys[i]].Name);
                        soundEffects[volumeChanges[tempKeys[i]].Name].Stop(AudioStopOptions.Immediate);
                        soundEffects.Remove(volumeChanges[tempKeys[i]].Name);
                    }
                    else
                        doingSomething = true;

                    // The key is removed from both lists and i is stepped back so the next key,
                    // now shifted into slot i, is not skipped.
                    volumeChanges.Remove(tempKeys[i]);
                    tempKeys.RemoveAt(i);
                    --i;
                }
                else if (volumeChanges[tempKeys[i]].CurrentVolume >= 0f)
                    soundEffects[volumeChanges[tempKeys[i]].Name].SetVariable("sfx_vol", volumeChanges[tempKeys[i]].CurrentVolume);
            }

            if (musicVolChanging)
            {
                // The rate is scaled by the player's music volume. Example: a rate of -0.25 per
                // second, a 1000 ms frame and a musicVolume of 0.8 lower musicCueVol by 0.2.
                Audio.musicCueVol += volumeChangePerSecond * (gameTime.ElapsedGameTime.Milliseconds / 1000f) * Audio.musicVolume;
                // The direction of the rate decides which comparison means the target was reached
                // or passed; overshoot is clamped to exactly targetVolume times musicVolume.
                if (volumeChangePerSecond < 0)
                {
                    if (Audio.musicCueVol <= targetVolume * Audio.musicVolume)
                    {
                        Audio.musicCueVol = targetVolume * Audio.musicVolume;
                        musicVolChanging = false;
                    }
                    else
                        doingSomething = true;
                }
                else
                {
                    if (Audio.musicCueVol >= targetVolume * Audio.musicVolume)
                    {
                        Audio.musicCueVol = targetVolume * Audio.musicVolume;
                        musicVolChanging = false;
                    }
                    else
                        doingSomething = true;
                }

                Audio.SetVolume(Audio.musicCueVol);
            }

            // Ticks every slide, then marks the cutscene busy if any slide is still active.
            foreach (SlideShowItem slide in images.Values)
            {
                slide.Update(gameTime);
                doingSomething = doingSomething || slide.active;
            }
            // Keys are copied first because a Dictionary cannot be changed while it is being
            // enumerated; only entries flagged remove are then dropped.
            List<int> toRemove = new List<int>();
            foreach (int key in images.Keys)
            {
                toRemove.Add(key);
            }
            foreach (int i in toRemove)
            {
                if (images[i].remove)
                {
                    images.Remove(i);
                }
            }
            toRemove.Clear();
            foreach (SlideShowString str in strings.Values)
            {
                str.Update(gameTime);
                doingSomething = doingSomething || str.active;
            }
            foreach (int key in strings.Keys)
            {
                toRemove.Add(key);
            }
            foreach (int i in toRemove)
            {
                if (strings[i].remove)
                {
                    strings.Remove(i);
                }
            }

            // A new batch of commands is only read while not ending, and only when the current
            // wait mode is satisfied.
            if (!ending)
            {
                switch (waitMode)
                {
                    case WaitMode.Click:
                        if (Controls.InputConfirm())
                            LoadUntilWait();
                        break;
                    case WaitMode.Time:
                        if (currentTime >= waitTime)
                            LoadUntilWait();
                        break;
                    // Waits until no slide, string, sound ramp or music fade is still busy.
                    case WaitMode.Inactive:
                        if (!doingSomething)
                            LoadUntilWait();
                        break;
                }
            }

            // After EndCutscene, the cutscene stays active until every fade it started has
            // finished.
            if (ending && !doingSomething)
                _active = false;
        }

        /// <summary>
        /// Image layers are drawn from low to high numbers, so higher layers appear on top, and all
        /// text is drawn over all images.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            for (int i = 0; i <= highestLayer; ++i)
            {
                if (images.ContainsKey(i))
                    images[i].Draw(sb);
            }
            for (int i = 0; i <= highestString; ++i)
            {
                if (strings.ContainsKey(i))
                    strings[i].Draw(sb);
            }

            // The pause menu replaces the skip button while paused; the cursor is drawn in both
            // cases.
            if (paused)
            {
                sb.Draw(TextureManager.Texture("skipcutscenemenu").texture, Vector2.Zero, Color.White);
                Controls.mouseArt.Draw(sb);

                selections[0].Draw(sb);
                selections[1].Draw(sb);
            }
            else
            {
                if (skipButtonAlpha > 0f)
                {
                    if (skipMousedOver)
                        sb.Draw(TextureManager.Texture("skipBtn_h").texture, new Vector2(skipButtonX, skipButtonY), Color.White * skipButtonAlpha);
                    else
                        sb.Draw(TextureManager.Texture("skipBtn").texture, new Vector2(skipButtonX, skipButtonY), Color.White * skipButtonAlpha);

                    // The cursor shares the skip button's fade, so both vanish together after the
                    // mouse rests.
                    Controls.mouseArt.SetAlpha(skipButtonAlpha);
                    Controls.mouseArt.Draw(sb);
                }
            }
        }

        public void PauseToggle()
        {
            if (paused)
                Unpause();
            else
                Pause();
        }

        /// <summary>
        /// Pausing also pauses every running sound cue and the music cue, so audio does not run on
        /// while the script is frozen.
        /// </summary>
        public void Pause()
        {
            paused = true;
            foreach (Cue cue in soundEffects.Values)
                cue.Pause();

            Audio.musicCue.Pause();
        }

        public void Unpause()
        {
            paused = false;

            foreach (Cue cue in soundEffects.Values)
                cue.Resume();

            Audio.musicCue.Resume();
        }

        /// <summary>
        /// Executes script lines in order until a wait command or the end of the script. Each line
        /// is split on tabs, and the first field, ignoring case, picks the command.
        /// </summary>
        void LoadUntilWait()
        {
            // Timed waits count from this call, because Update adds elapsed milliseconds to
            // currentTime from here.
            currentTime = 0;

            while (cutsceneInput.Count > 0)
            {
                string nextLine = cutsceneInput[0];
                List<string> split = nextLine.Split('\t').ToList();

                switch (split[0].ToLower())
                {
                    #region Image commands
                    case "load":
                        int layer = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer);
                        images[layer].SetImage(split[2]);

                        // A fourth field of exactly "center" centres the image; any other value or
                        // no fourth field clears centring on a layer that may have been centred
                        // before.
                        if (split.Count > 3)
                            if (split[3].Equals("center"))
                                images[layer].SetCentered(true);
                            else
                                images[layer].SetCentered(false);
                        else
                            images[layer].SetCentered(false);
                        break;
                    case "fade":
                        int layer2 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer2);
                        // Alpha is written in the script from 0 to 255; 255 gives 1.0 and 128
                        // gives about 0.502.
                        float alpha = Convert.ToInt32(split[2], CultureInfo.InvariantCulture);
                        alpha /= 255f;
                        images[layer2].StartAlphaChange(alpha, Convert.ToInt32(split[3], CultureInfo.InvariantCulture));
                        break;
                    case "clear":
                        int layer3 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer3);
                        images[layer3].Clear();
                        break;
                    case "move":
                        int layer4 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer4);
                        images[layer4].StartMove(Convert.ToInt32(split[2], CultureInfo.InvariantCulture), Convert.ToInt32(split[3], CultureInfo.InvariantCulture), Convert.ToInt32(split[4], CultureInfo.InvariantCulture));
                        break;
                    case "travel":
                        int layer5 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer5);
                        images[layer5].StartTravel(Convert.ToInt32(split[2], CultureInfo.InvariantCulture), Convert.ToInt32(split[3], CultureInfo.InvariantCulture), Convert.ToInt32(split[4], CultureInfo.InvariantCulture), Convert.ToInt32(split[5], CultureInfo.InvariantCulture));
                        break;
                    case "scale":
                        int layer6 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer6);
                        images[layer6].SetScale((float)Convert.ToDouble(split[2], CultureInfo.InvariantCulture), Convert.ToInt32(split[3], CultureInfo.InvariantCulture));
                        break;
                    case "flip":
                        int layer7 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForLayer(layer7);
                        images[layer7].Flip();
                        break;
                    #endregion
                    #region String commands
                    case "loadstring":
                        int strLayer = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForStringLayer(strLayer);
                        strings[strLayer].SetString(split[2]);
                        break;
                    case "fadestring":
                        int strLayer2 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForStringLayer(strLayer2);
                        float alpha2 = Convert.ToInt32(split[2], CultureInfo.InvariantCulture);
                        alpha2 /= 255f;
                        strings[strLayer2].StartAlphaChange(alpha2, Convert.ToInt32(split[3], CultureInfo.InvariantCulture));
                        break;
                    case "clearstring":
                        int strLayer3 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForStringLayer(strLayer3);
                        strings[strLayer3].Clear();
                        break;
                    case "movestring":
                        int strLayer4 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForStringLayer(strLayer4);
                        strings[strLayer4].StartMove(Convert.ToInt32(split[2], CultureInfo.InvariantCulture), Convert.ToInt32(split[3], CultureInfo.InvariantCulture), Convert.ToInt32(split[4], CultureInfo.InvariantCulture));
                        break;
                    case "travelstring":
                        int strLayer5 = Convert.ToInt32(split[1], CultureInfo.InvariantCulture);
                        CheckForStringLayer(strLayer5);
                        strings[strLayer5].StartTravel(Convert.ToInt32(split[2], CultureInfo.InvariantCulture), Convert.ToInt32(split[3], CultureInfo.InvariantCulture), Convert.ToInt32(split[4], CultureInfo.InvariantCulture), Convert.ToInt32(split[5], CultureInfo.InvariantCulture));
                        break;
                    case "scalestring":
                        int strLayer6 = Convert.ToInt32(split[1]);
                        CheckForStringLayer(strLayer6);
                        strings[strLayer6].SetScale((float)Convert.ToDouble(split[2], CultureInfo.InvariantCulture));
                        break;
                    #endregion
                    #region Sound commands
                    // Stops the current music at once and starts the named cue from the music bank
                    // in its place.
                    case "music":
                        Audio.musicCue.Stop(AudioStopOptions.Immediate);
                        Audio.musicCue = Audio.musicSoundBank.GetCue(split[1]);
                        Audio.musicCue.Play();
                        break;
                    case "sound":
                        // Replaying a sound that is already known stops the old cue and resets its
                        // stored volume to 1, so only one cue per name exists.
                        if (soundEffects.ContainsKey(split[1]))
                        {
                            soundEffects[split[1]].Stop(AudioStopOptions.Immediate);
                            soundEffects.Remove(split[1]);
                        }
                        if (soundVolumes.ContainsKey(split[1]))
                            soundVolumes.Remove(split[1]);

                        soundVolumes.Add(split[1], 1f);
                        soundEffects.Add(split[1], Audio.sfxSoundBank.GetCue(split[1]));
                        soundEffects[split[1]].SetVariable("sfx_vol", 1f);
                        soundEffects[split[1]].Play();
                        break;
                    // Field 1 is the target volume as a fraction of the player's music volume, and
                    // field 2 is the fade time in milliseconds; 0 sets the volume at once.
                    case "musicvol":
                        if (Convert.ToDouble(split[2], CultureInfo.InvariantCulture) == 0)
                            Audio.SetVolume((float)Convert.ToDouble(split[1], CultureInfo.InvariantCulture) * Audio.musicVolume);
                        else
                        {
                            // Example: target 0.5, musicCueVol 1 and 2000 ms give a rate of -0.25
                            // per second, which Update then scales by musicVolume.
                            volumeChangePerSecond = ((float)Convert.ToDouble(split[1], CultureInfo.InvariantCulture) - Audio.musicCueVol) / ((float)Convert.ToDouble(split[2], CultureInfo.InvariantCulture) / 1000f);
                            targetVolume = (float)Convert.ToDouble(split[1], CultureInfo.InvariantCulture);
                            musicVolChanging = true;
                        }
                        break;
                    case "soundvol":
                        // The named sound must already have been started by a sound command, since
                        // soundEffects and soundVolumes are indexed directly. A zero duration sets
                        // sfx_vol at once; otherwise field 3 is the ramp time in milliseconds.
                        if (Convert.ToDouble(split[3], CultureInfo.InvariantCulture) == 0)
                            soundEffects[split[1]].SetVariable("sfx_vol", (float)Convert.ToDouble(split[2], CultureInfo.InvariantCulture));
                        else
                            volumeChanges[split[1]] = new VolumeChanger((float)Convert.ToDouble(split[2], CultureInfo.InvariantCulture), soundVolumes[split[1]], Convert.ToInt32(split[3]), split[1]);  // a later change replaces a running one
                        break;
                    #endregion
                    #region Wait commands
                    // "click" waits for a confirm input, and "end" waits until nothing is busy.
                    // Any other value is a number of milliseconds that Update compares with
                    // currentTime.
                    case "wait":
                        switch (split[1].ToLower())
                        {
                            case "click":
                                waitMode = WaitMode.Click;
                                break;
                            case "end":
                                waitMode = WaitMode.Inactive;
                                break;
                            default:
                                waitMode = WaitMode.Time;
                                waitTime = Convert.ToInt32(split[1]);
                                break;
                        }

                        // The wait line is removed before returning, so the next call resumes with
                        // the command after it.
                        cutsceneInput.RemoveAt(0);

                        return;
                    #endregion
                }

                // Unrecognised commands reach this point too and are dropped without effect.
                cutsceneInput.RemoveAt(0);
            }

            // Running out of lines ends the cutscene the same way as the skip button or the pause
            // menu.
            EndCutscene();
        }

        /// <summary>
        /// Starts fades on music, sounds and, for a non-ending cutscene, visuals. Update then turns
        /// Active false once all of them have finished.
        /// </summary>
        public void EndCutscene()
        {
            ending = true;

            //fade out music
            musicVolChanging = true;
            // Example: with musicCueVol at 0.6 the rate is -0.6 per second, which Update scales by
            // musicVolume.
            targetVolume = 0f;
            volumeChangePerSecond = -Audio.musicCueVol;  // over a second, as the sounds below

            //fade out all sounds
            List<string> toRemove = soundEffects.Keys.ToList();
            // Cues that have already stopped are dropped; the rest fade to zero over 1000 ms
            // unless a ramp for them is already running, which is left to finish.
            foreach (string key in toRemove)
            {
                if (soundEffects[key].IsStopped)
                {
                    soundEffects.Remove(key);
                    volumeChanges.Remove(key);  // a running volume change would look the cue up again
                }
                else if (!volumeChanges.ContainsKey(key))
                    volumeChanges.Add(key, new VolumeChanger(0, soundVolumes[key], 1000, key));
            }

            //fade out visuals
            if (!EndingCutscene)
            {
                foreach (SlideShowItem image in images.Values)
                    image.BeginFadeOut();
                foreach (SlideShowString str in strings.Values)
                    str.BeginFadeOut();
            }
        }

        /// <summary>
        /// Creates an image layer on first use and raises highestLayer so Draw's loop reaches it.
        /// </summary>
        void CheckForLayer(int layer)
        {
            if (!images.ContainsKey(layer))
            {
                images.Add(layer, new SlideShowItem());
                if (layer > highestLayer)
                    highestLayer = layer;
            }
        }

        /// <summary>
        /// Same as CheckForLayer, for text layers and highestString.
        /// </summary>
        void CheckForStringLayer(int layer)
        {
            if (!strings.ContainsKey(layer))
            {
                strings.Add(layer, new SlideShowString());
                if (layer > highestString)
                    highestString = layer;
            }
        }
    }

    /// <summary>
    /// Moves a sound's volume linearly from a start value to a target over a given number of
    /// milliseconds, one game frame at a time.
    /// </summary>
    class VolumeChanger
    {
        float targetVol;
        float currentVol;
        float volChangePerSec;
        string volumeName;

        public string Name;

        public float TargetVolume { get { return targetVol; } }

        public float CurrentVolume { get { return currentVol; } }

        public VolumeChanger(float targetVol, float volume, int milliseconds, string soundName)
        {
            this.targetVol = targetVol;
            currentVol = volume;
            // Rate per second; a fade from 1 to 0 over 1000 ms gives -1, so a 16 ms frame lowers
            // the volume by 0.016. Cutscene sends a zero duration to the immediate path instead.
            volChangePerSec = (targetVol - volume) / (milliseconds / 1000f);
            volumeName = soundName + "_vol";
            Name = soundName;
        }

        /// <summary>
        /// Returns true once the ramp is finished; Cutscene then removes it and reads TargetVolume.
        /// </summary>
        public bool SetNewVolume(GameTime gameTime)
        {
            currentVol += volChangePerSec * (gameTime.ElapsedGameTime.Milliseconds / 1000f);

            // Reaching zero or below ends the ramp in either direction, before the target checks.
            if (currentVol <= 0f)
                return true;

            // A rising ramp finishes at or above the target and a falling one at or below it; both
            // clamp to the target.
            if (volChangePerSec > 0f)
            {
                if (currentVol >= targetVol)
                {
                    currentVol = targetVol;
                    return true;
                }
            }
            else
            {
                if (currentVol <= targetVol)
                {
                    currentVol = targetVol;
                    return true;
                }
            }

            return false;
        }
    }
}
