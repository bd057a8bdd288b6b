/*
 * Stages timed overlays (sound cues, text lines and still or animated images) and brings them out
 * one reveal level at a time. Add files raw comma-separated definitions under a reveal level. Each
 * NextReveal call moves to the next level and turns that level's definitions into CutsceneDisplay
 * objects held in three keyed collections: back images, front images and text. Update drives every
 * display's triggers, fades and animation, drops displays that have faded out and releases
 * displays waiting on them. DrawBack and DrawFront then paint what remains in ascending draw
 * order, and Clear resets everything so the next NextReveal handles level 0 again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Siphon_Spirit {
    public class InGameDisplay {
        
        /// <summary>
        /// Milliseconds summed over every Update since the last Clear, passed to each display as
        /// its total time.
        /// </summary>
        private int timer;
        /// <summary>
        /// Definitions not yet revealed, keyed by reveal level. A level is removed once NextReveal
        /// has processed it, so each definition is built only once.
        /// </summary>
        private Dictionary<int, List<string>> totalData = new Dictionary<int, List<string>>();
        /// <summary>
        /// Keys come from field 2 of a definition and must be unique within a collection, because
        /// Dictionary.Add throws on a duplicate. The same key may appear in two collections, and
        /// ContainsKey reports it if any of them holds it.
        /// </summary>
        private Dictionary<string, CutsceneDisplay> backSprites = new Dictionary<string, CutsceneDisplay>();
        private Dictionary<string, CutsceneDisplay> frontSprites = new Dictionary<string, CutsceneDisplay>();
        private Dictionary<string, CutsceneDisplay> strings = new Dictionary<string, CutsceneDisplay>();
        /// <summary>
        /// Starts at -1 so that the first NextReveal lands on level 0.
        /// </summary>
        private int currReveal = -1;

        public void Clear() {
            currReveal = -1;
            timer = 0;
            totalData.Clear();
            backSprites.Clear();
            frontSprites.Clear();
            strings.Clear();
        }

        public bool ContainsKey(string key) {
            return backSprites.ContainsKey(key) || frontSprites.ContainsKey(key) || strings.ContainsKey(key);
        }

        /// <summary>
        /// Levels need not be added in order or be contiguous. When a level is missing, its
        /// NextReveal call only advances the counter.
        /// </summary>
        public void Add(int revealLevel, string data) {
            if (!totalData.ContainsKey(revealLevel)) {
                totalData.Add(revealLevel, new List<string>());
            }
            totalData[revealLevel].Add(data);
        }

        public void NextReveal() {
            currReveal++;
            if (totalData.ContainsKey(currReveal)) {
                foreach (string data in totalData[currReveal]) {
                    // Field 1 selects the kind of entry, and an unrecognised kind is skipped
                    // silently. Fields 0 and 3 are not read here.
                    List<string> contents = GlobalData.GetStringList(data, ',');
                    switch (contents[1]) {
                        case "S":
                            // A sound entry only plays the cue named in field 4 and creates no
                            // display.
                            Audio.sfxSoundBank.GetCue(contents[4]).Play();
                            break;
                        case "T":
                            // Text layout is: key 2, start trigger 4, end trigger 5, text 6, x 7,
                            // y 8, fade ms 9, draw order 10. A missing field throws when indexed,
                            // and a non-numeric one throws in Convert.ToInt32.
                            string text = contents[6];
                            string key = contents[2];
                            string start = contents[4];
                            string end = contents[5];
                            int x = Convert.ToInt32(contents[7]);
                            int y = Convert.ToInt32(contents[8]);
                            int fade = Convert.ToInt32(contents[9]);
                            strings.Add(key, new CutsceneDisplay(text, new Vector2(x, y), start, end, fade));
                            strings[key].SetDrawOrder(Convert.ToInt32(contents[10]));
                            // Runs after the display is stored, so a start trigger that is already
                            // satisfied at time zero activates the display before its first
                            // Update.
                            strings[key].CheckForZeroTimeStartTrigger();
                            break;
                        case "I":
                            // Image layout is: key 2, start 4, end 5, image name 6, frame count 7,
                            // ms per frame 8, x 9, y 10, front flag 11, fade ms 12, draw order 13,
                            // then optional looping 14 and flip 15.
                            string image = contents[6];
                            string imgKey = contents[2];
                            string imgStart = contents[4];
                            string imgEnd = contents[5];
                            int frames = Convert.ToInt32(contents[7]);
                            int msper = Convert.ToInt32(contents[8]);
                            int imgX = Convert.ToInt32(contents[9]);
                            int imgY = Convert.ToInt32(contents[10]);
                            bool front = Convert.ToBoolean(contents[11]);
                            int imgFade = Convert.ToInt32(contents[12]);

                            bool looping = false;
                            bool flip = false;

                            // Both optional flags default to false. A 14-field entry (indexes 0 to
                            // 13) gets neither, and a 15-field entry gets looping only.
                            if (contents.Count > 14) {
                                looping = Convert.ToBoolean(contents[14]);
                            }

                            if (contents.Count > 15) {
                                flip = Convert.ToBoolean(contents[15]);
                            }

                            // The front flag only chooses the collection. Front images are drawn
                            // by DrawFront beneath all text, and back images are drawn by
                            // DrawBack.
                            if (front) {
                                frontSprites.Add(imgKey, new CutsceneDisplay(image, new Vector2(imgX, imgY), imgStart, imgEnd, frames, msper, imgFade, looping, flip));
                                frontSprites[imgKey].SetDrawOrder(Convert.ToInt32(contents[13]));
                                frontSprites[imgKey].CheckForZeroTimeStartTrigger();
                            }
                            else {
                                backSprites.Add(imgKey, new CutsceneDisplay(image, new Vector2(imgX, imgY), imgStart, imgEnd, frames, msper, imgFade, looping, flip));
                                backSprites[imgKey].SetDrawOrder(Convert.ToInt32(contents[13]));
                                backSprites[imgKey].CheckForZeroTimeStartTrigger();
                            }
                            break;
                    }
                }
                totalData.Remove(currReveal);
            }
        }

        /// <summary>
        /// levelJustStarted is passed through so that displays activating during this call appear
        /// at full alpha instead of fading in.
        /// </summary>
        public void Update(int milliseconds, bool levelJustStarted) {

            timer += milliseconds;

            // Removals are collected and applied after each loop, because a Dictionary cannot
            // change while its Keys are being enumerated. deadKeys gathers every removed key from
            // all three collections for the release pass below.
            List<string> toRemove = new List<string>();
            List<string> deadKeys = new List<string>();

            foreach (string key in backSprites.Keys) {
                backSprites[key].Update(milliseconds, timer, levelJustStarted);
                if (backSprites[key].IsDead()) {
                    deadKeys.Add(key);
                    toRemove.Add(key);
                }
            }

            foreach (string key in toRemove) {
                backSprites.Remove(key);
            }
            toRemove.Clear();

            foreach (string key in frontSprites.Keys) {
                frontSprites[key].Update(milliseconds, timer, levelJustStarted);
                if (frontSprites[key].IsDead()) {
                    deadKeys.Add(key);
                    toRemove.Add(key);
                }
            }

            foreach (string key in toRemove) {
                frontSprites.Remove(key);
            }
            toRemove.Clear();

            foreach (string key in strings.Keys) {
                strings[key].Update(milliseconds, timer, levelJustStarted);
                if (strings[key].IsDead()) {
                    deadKeys.Add(key);
                    toRemove.Add(key);
                }
            }

            foreach (string key in toRemove) {
                strings.Remove(key);
            }
            toRemove.Clear();

            // A display whose start key names a display that died this frame has that wait cleared
            // and is updated again at once. It then begins checking its own start trigger in this
            // frame rather than the next. Only the display object changes, not the dictionary, so
            // this is allowed during enumeration.
            foreach (string key in backSprites.Keys) {
                if (backSprites[key].StartKey != null && deadKeys.Contains(backSprites[key].StartKey)) {
                    backSprites[key].StartKey = null;
                    backSprites[key].Update(milliseconds, timer, levelJustStarted);
                }
            }

            foreach (string key in frontSprites.Keys) {
                if (frontSprites[key].StartKey != null && deadKeys.Contains(frontSprites[key].StartKey)) {
                    frontSprites[key].StartKey = null;
                    frontSprites[key].Update(milliseconds, timer, levelJustStarted);
                }
            }

            foreach (string key in strings.Keys) {
                if (strings[key].StartKey != null && deadKeys.Contains(strings[key].StartKey)) {
                    strings[key].StartKey = null;
                    strings[key].Update(milliseconds, timer, levelJustStarted);
                }
            }


        }

        /// <summary>
        /// Groups back images by drawOrder, sorts the orders ascending and draws lower orders
        /// first, so higher numbers end up on top. Within one order, the dictionary's enumeration
        /// order decides. Example: orders 5, -1, 5 draw the -1 image first, then both images with
        /// order 5.
        /// </summary>
        public void DrawBack(SpriteBatch sb) {
            Dictionary<int, List<string>> drawOrders = new Dictionary<int, List<string>>();
            foreach (string key in backSprites.Keys) {
                if (!drawOrders.ContainsKey(backSprites[key].drawOrder)) {
                    drawOrders.Add(backSprites[key].drawOrder, new List<string>());
                }
                drawOrders[backSprites[key].drawOrder].Add(key);
            }

            List<int> keys = new List<int>(drawOrders.Keys);
            keys.Sort();
            foreach (int i in keys) {
                foreach (string key in drawOrders[i]) {
                    backSprites[key].Draw(sb);
                }
            }
        }

        /// <summary>
        /// Front images are drawn first in their own sorted pass, then text in a second pass, so
        /// all text lies over every front image whatever the draw orders.
        /// </summary>
        public void DrawFront(SpriteBatch sb) {
            Dictionary<int, List<string>> drawOrders = new Dictionary<int, List<string>>();
            foreach (string key in frontSprites.Keys) {
                if (!drawOrders.ContainsKey(frontSprites[key].drawOrder)) {
                    drawOrders.Add(frontSprites[key].drawOrder, new List<string>());
                }
                drawOrders[frontSprites[key].drawOrder].Add(key);
            }
            
            List<int> keys = new List<int>(drawOrders.Keys);
            keys.Sort();
            foreach (int i in keys) {
                foreach (string key in drawOrders[i]) {
                    frontSprites[key].Draw(sb);
                }
            }
            // Emptied so the same grouping map can be reused for the text pass.
            drawOrders.Clear();

            foreach (string key in strings.Keys) {
                if (!drawOrders.ContainsKey(strings[key].drawOrder)) {
                    drawOrders.Add(strings[key].drawOrder, new List<string>());
                }
                drawOrders[strings[key].drawOrder].Add(key);
            }

            keys = new List<int>(drawOrders.Keys);
            keys.Sort();
            foreach (int i in keys) {
                foreach (string key in drawOrders[i]) {
                    strings[key].Draw(sb);
                }
            }
        }
    }

    /// <summary>
    /// One staged overlay, either an image (possibly animated) or multi-line text. It waits for its
    /// start trigger, fades in, holds until its end trigger is ready, then fades out until IsDead.
    /// </summary>
    class CutsceneDisplay {
        private bool isImage;
        /// <summary>
        /// Frames are numbered from 1 up to frames, and Draw turns the number into a texture key
        /// suffix.
        /// </summary>
        private int currFrame = 1;
        private bool flip;
        private string text;
        /// <summary>
        /// Returns null once the start trigger has been consumed on activation, so a non-null value
        /// means the display is still waiting on another display. The setter writes into
        /// startTrigger, so startTrigger must still exist; InGameDisplay only sets it right after
        /// reading a non-null value.
        /// </summary>
        public string StartKey {
            get {
                if (startTrigger == null) {
                    return null;
                }
                return startTrigger.requiredKey;
            }
            set {
                startTrigger.requiredKey = value;
            }
        }
        /// <summary>
        /// Milliseconds counted toward the start trigger, then reset on activation and counted
        /// toward the end trigger.
        /// </summary>
        private int timer;
        private int imageTimer;
        private Vector2 position;
        /// <summary>
        /// Opacity multiplier for drawing. It stays 0 until activation, climbs to 1 while fading in
        /// and can fall below 0 while fading out.
        /// </summary>
        private float alpha;
        private float msToFade = 500;
        private bool fades = true;
        /// <summary>
        /// Three states: true while fading in, false while fading out, and null both before
        /// activation and while held at full alpha.
        /// </summary>
        private bool? fadingIn;
        private bool activated;
        private IGDTrigger startTrigger;
        private IGDTrigger endTrigger;

        private int frames;
        private int msper;

        private List<string> textList;
        public int drawOrder;
        private bool loops;

        /// <summary>
        /// Image form: text holds the texture name, and a frames value above 1 turns on animation
        /// with msper milliseconds per frame.
        /// </summary>
        public CutsceneDisplay(string imageName, Vector2 position, string startTrig, string endTrig, int frames, int msper, int fadeTime, bool looping, bool flipping) {
            this.position = position;
            this.frames = frames;
            this.msper = msper;

            this.text = imageName;
            this.isImage = true;
            this.activated = false;
            this.startTrigger = new IGDTrigger(startTrig);
            this.endTrigger = new IGDTrigger(endTrig);
            this.msToFade = fadeTime;
            this.loops = looping;
            this.flip = flipping;
        }

        /// <summary>
        /// Text form: frames stays 0, so the animation step in Update never runs.
        /// </summary>
        public CutsceneDisplay(string text, Vector2 position, string startTrig, string endTrig, int fadeTime) {
            this.position = position;
            this.text = text;
            this.isImage = false;
            this.activated = false;
            this.startTrigger = new IGDTrigger(startTrig);
            this.endTrigger = new IGDTrigger(endTrig);

            this.textList = new List<string>();
            // Splits on the two-character sequence backslash followed by n, as written in the
            // data, not on a real newline character. Example: A\nB (with a literal backslash)
            // gives the lines A and B, and text without the sequence gives a single line.
            while (text.Contains("\\n")) {
                textList.Add(text.Substring(0, text.IndexOf("\\n")));
                text = text.Substring(text.IndexOf("\\n") + 2);
            }
            textList.Add(text);
            this.msToFade = fadeTime;
        }

        public void SetDrawOrder(int draw) {
            this.drawOrder = draw;
        }

        /// <summary>
        /// A display that has never activated still has fadingIn null, so it is never dead however
        /// long it waits.
        /// </summary>
        public bool IsDead() {
            return alpha <= 0 && fadingIn == false;
        }

        /// <summary>
        /// Lets a start trigger that is already met at zero time skip the wait. Unlike activation
        /// inside Update, this path always fades in.
        /// </summary>
        public void CheckForZeroTimeStartTrigger() {
            startTrigger.ZeroTimeCheck();
            if (startTrigger.ready || startTrigger.Invalid) {
                activated = true;
                fadingIn = true;
                startTrigger = null;
                timer = 0;
            }
        }

        /// <summary>
        /// While StartKey names another display, only the timer and the animation advance. The
        /// start trigger is not checked until InGameDisplay clears the key.
        /// </summary>
        public void Update(int milliseconds, int totalMilli, bool levelJustStarted) {
            if (StartKey != null) {
                timer += milliseconds;
            }
            // Advances at most one frame per call and keeps the leftover milliseconds. Example:
            // with msper 100 and 16 ms calls, the seventh call reaches 112 and moves one frame,
            // carrying 12 ms. A non-looping animation stops on its last frame, and a looping one
            // wraps back to frame 1.
            if (frames > 1) {
                if (loops || (!loops && currFrame < frames)) {
                    imageTimer += milliseconds;
                    if (imageTimer >= msper) {
                        imageTimer -= msper;
                        currFrame++;
                        if (currFrame > frames) {
                            if (loops) {
                                currFrame = 1;
                            }
                            else {
                                currFrame = frames;
                            }
                        }
                    }
                }
            }

            // The start trigger receives the elapsed milliseconds. Once it is ready or reports
            // itself invalid, the display shows: at full alpha immediately if the level just
            // started, otherwise by fading in. The trigger is then dropped and timer reset, so the
            // end trigger counts from activation.
            if (!activated && StartKey == null) {
                timer += milliseconds;
                startTrigger.Update(timer);
                if (startTrigger.ready || startTrigger.Invalid) {
                    activated = true;
                    if (levelJustStarted) {
                        alpha = 1;
                    }
                    else {
                        fadingIn = true;
                    }
                    startTrigger = null;
                    timer = 0;
                }
            }
            else {
                if (StartKey == null) {
                    timer += milliseconds;
                    endTrigger.Update(timer);
                    // msToFade is a float, so milliseconds / msToFade gives a fractional step.
                    // Example: a 500 ms fade with 16 ms calls adds 0.032 each time and reaches 1
                    // on the 32nd call. A fade time of 0 or less shows the display at once.
                    if (fadingIn == true) {
                        if (msToFade <= 0) {
                            alpha = 1;
                        }
                        else {
                            alpha += milliseconds / msToFade;
                        }
                        if (alpha >= 1) {
                            alpha = 1;
                            fadingIn = null;
                        }
                    }
                    else {
                        // The fade-out has no lower clamp. Alpha at 0 or below is what IsDead
                        // checks for, and InGameDisplay then removes the display.
                        if (fadingIn == false) {
                            if (msToFade <= 0) {
                                alpha = 0;
                            }
                            else {
                                alpha -= milliseconds / msToFade;
                            }
                        }
                        else if (endTrigger.ready) {
                            fadingIn = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the fade-out immediately, without waiting for the end trigger.
        /// </summary>
        public void FadeOut() {
            fadingIn = false;
        }

        public void Draw(SpriteBatch sb) {
            if (isImage && activated) {
                string key = text;
                // Animated images use the base name plus a two-digit frame number. Example: base
                // name fire gives fire03 at frame 3 and fire12 at frame 12.
                if (frames > 1) {
                    if (currFrame < 10) {
                        key = text + "0" + currFrame;
                    }
                    else {
                        key = text + currFrame;
                    }
                }
                // Flipping mirrors the image horizontally. Both branches draw at scale 1 with no
                // rotation, and alpha is applied by tinting with white.
                if (flip) {
                    sb.Draw(TextureManager.Texture(key).texture, position, TextureManager.Texture(key).rectangle, Color.White * alpha, 0, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0);
                }
                else {
                    sb.Draw(TextureManager.Texture(key).texture, position, TextureManager.Texture(key).rectangle, Color.White * alpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                }
            }
            else {
                // This branch is also reached by images that are not yet active. The activated
                // check keeps them away from textList, which only text displays have.
                if (activated) {
                    // Each line is drawn one line height below the previous one, with its origin
                    // at its own centre. The position therefore marks the centre of the first
                    // line, and every line is centred horizontally on position.X.
                    for (int i = 0; i < textList.Count; i++) {
                        Vector2 size = Game1.font.MeasureString(textList[i]);
                        float y = position.Y + i * size.Y;
                        sb.DrawString(Game1.font, textList[i], new Vector2(position.X, y), Color.White * alpha, 0, new Vector2(size.X / 2, size.Y / 2), 1f, SpriteEffects.None, 0);
                    }
                }
            }
        }
    }
}
