#region File Description
//-----------------------------------------------------------------------------
// Main gameplay of the game.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Siphon_Spirit.Screens
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : Screen
    {
        /// <summary>
        /// Static handle to the screen that last ran Initialize, so other classes can reach the
        /// running gameplay screen without holding a reference.
        /// </summary>
        public static GameplayScreen Instance;

        #region DataStructures
        //The collection of game objects.

        List<TravelParticle> travellingParticles = new List<TravelParticle>();
        /// <summary>
        /// Orbs of every non-player kind (plain, healing, free energy, turret, heart). Keys come
        /// from the shared ID counter, so one key names one object across all the keyed
        /// collections. TravelParticle.Target stores such a key, with -1 meaning the player.
        /// </summary>
        Dictionary<int, Orb> Enemies = new Dictionary<int, Orb>();
        /// <summary>
        /// Leech objects of LeechType.Shadow that CreateShadow builds from lines waiting for the
        /// next reveal stage. LoadShadowLayer fades them out and replaces them at each reveal. They
        /// are drawn first, under everything else.
        /// </summary>
        Dictionary<int, Leech> Shadows = new Dictionary<int, Leech>();
        /// <summary>
        /// Emitters live here but the orbs they release go into Enemies under fresh IDs.
        /// </summary>
        Dictionary<int, EnergyEmitter> Emitters = new Dictionary<int, EnergyEmitter>();
        /// <summary>
        /// Real leeches, which drain the player on contact unless a LeechDestroy timer is running.
        /// They are removed only when their remove flag is set, not when their size reaches zero.
        /// </summary>
        Dictionary<int, Leech> Leeches = new Dictionary<int, Leech>();
        /// <summary>
        /// Spell orbs. When a spell's CurrentSize reaches 0 from absorbing the player's particles,
        /// RemoveDeadGameObjects casts it. A spell removed by fading out is not cast.
        /// </summary>
        Dictionary<int, Spell> Spells = new Dictionary<int, Spell>();
        /// <summary>
        /// Bombs hurt on contact. They explode through ExplodeBomb when their size is drained to 0.
        /// </summary>
        Dictionary<int, Bomb> Bombs = new Dictionary<int, Bomb>();
        List<SpellEffect> spellEffects = new List<SpellEffect>();
        List<MapObject> mapObjects;
        /// <summary>
        /// Opacity of the full-screen white flash. ExplodeBomb sets it to 0.5, and each unpaused
        /// frame takes off 0.039, so the flash lasts about 13 frames.
        /// </summary>
        float whiteScreenAlpha = 0f;

        /// <summary>
        /// Holds the level's IGD lines by reveal stage and draws a back layer and a front layer
        /// around the game objects. Triggers with a requiredKey wait until this no longer contains
        /// that key.
        /// </summary>
        InGameDisplay IGD = new InGameDisplay();

        List<Trigger> triggers = new List<Trigger>();               //Trigger objects with timers and state names that, when fired, load a specific level chunk.  Useful for creating story oriented reveals and stuff
        /// <summary>
        /// Particle texture ids shared by every enemy blast, by bombs and by some explosions.
        /// Initialize fills it with the three blast textures.
        /// </summary>
        List<int> blastTextures = new List<int>();
        /// <summary>
        /// A blast stays in this list after it is inactivated until it runs out of particles, so
        /// its trail can finish drawing.
        /// </summary>
        List<Blast> blasts = new List<Blast>();        //All the deadly blasts
        List<Explosion> explosions = new List<Explosion>();
        /// <summary>
        /// Walked from back to front during updates so dead entries can be removed in place.
        /// </summary>
        public List<LostEnergy> lostEnergy = new List<LostEnergy>();
        /// <summary>
        /// Keyed by the shared ID. bindingsArt values point into this dictionary, and
        /// NoEndingAnimationsRunning scans it for one-shot animations.
        /// </summary>
        Dictionary<int, Displays> paperDolls = new Dictionary<int, Displays>();       //Number-flippy-art and other cool-guy stuff
        Miranda miranda;
        /// <summary>
        /// Stage-0 lines are built directly by LoadLevel. Any other stage is parked here and handed
        /// to LoadLevelChunk by RevealNext when revealLevel reaches that stage. LoadShadowLayer
        /// reads the list for revealLevel + 1.
        /// </summary>
        Dictionary<int, List<string>> revealUpcoming = new Dictionary<int, List<string>>();               //A key-list set that contains the reveal level and then a list of all the row texts that should be loaded at this time
        /// <summary>
        /// Opacity of the shield border overlay, kept between 0 and 1 by the playing branch of
        /// Update.
        /// </summary>
        float borderAlpha = 0.0f;
        #endregion

        #region Variables
        
        /// <summary>
        /// LoadLevel sets startingPaused to true so each level begins on the click-to-start prompt.
        /// A confirm there unpauses. Pressing pause during the prompt toggles startingDoublePaused,
        /// which shows the full pause menu on top of the prompt.
        /// </summary>
        public bool startingPaused=false, startingDoublePaused = false;//so once the player hits tab, he will always start out in Tabbed out mode.
        /// <summary>
        /// Null from the start of LoadLevel until a stage-0 "P" orb line is read. LoadLevel, Update
        /// and Draw all dereference it, so each level file needs such a line.
        /// </summary>
        public static Orb player;
        /// <summary>
        /// Next free key for Enemies, Emitters, Spells, Leeches, Bombs, Shadows and paperDolls. It
        /// is shared so that binding lists and particle targets can name an object by number alone.
        /// LoadLevel resets it to 0, and every add is followed by an increment.
        /// </summary>
        int ID;
        /// <summary>
        /// Number of reveals done so far in this level, starting at 0. RevealNext raises it by one.
        /// </summary>
        int revealLevel = 0;
        /// <summary>
        /// Name of the closing cutscene file from a CutsceneClose line, or empty if the level has
        /// none. After EndLevel starts that cutscene, it overwrites this with a fixed marker string
        /// that Update checks.
        /// </summary>
        string cutsceneClose = "";
        /// <summary>
        /// While this is non-null, Update runs only the cutscene and Draw shows it in place of the
        /// game objects.
        /// </summary>
        public Cutscene cutscene;

        /// <summary>
        /// Ten Orb objects used as highlight markers behind menu buttons. Indices 0–2 go with the
        /// defeat-screen buttons and 5–9 with the five pause-menu rows.
        /// </summary>
        public List<Orb> selections = new List<Orb>();
        List<SparkleParticle> sparkleParticles = new List<SparkleParticle>();

        /// <summary>
        /// Comma-split fields of this level's entry in GlobalData.allLevelInfo. As used here: 1 is
        /// the song, 2 the background texture, 3–5 time thresholds in seconds, 6–10 score
        /// thresholds, and 11 the shield time in milliseconds.
        /// </summary>
        public List<string> currLevelInfo = new List<string>();

        Dictionary<string, List<int>> bindingsArt = new Dictionary<string, List<int>>();           //A dictionary of all the bindings with string key and ID-based value.  That way, while the game is playing, everything is kept track and removed if necessary.
        /// <summary>
        /// Same Bind- keys as bindingsArt, but holding the IDs of the non-art objects (orbs,
        /// emitters, spells, leeches, bombs) that carry the tag.
        /// </summary>
        Dictionary<string, List<int>> bindingsOrb = new Dictionary<string, List<int>>();
        /// <summary>
        /// Number of live objects per Bind- tag. It is counted for every non-Art line in the file,
        /// whatever its stage, and goes down as tagged objects are removed. When it reaches 0, the
        /// bound art flashes out.
        /// </summary>
        Dictionary<string, int> bindingsOrbCount = new Dictionary<string,int>();

        public static int LeechScaredTime = 0;     //At what LeechDestroyTimer value should the leeches reverse scared state?
        /// <summary>
        /// Heart orbs left in the level. It counts every H line at load, including later stages and
        /// triggered lines, so hearts not yet revealed still block victory. It goes down when a
        /// heart is removed or converted, and reaching 0 starts the ending.
        /// </summary>
        int totalHearts = 0;
        bool cantWin = false;
        /// <summary>
        /// Set on the first frame with no hearts left, after PrepEndLevel. Later frames wait for
        /// one-shot animations to finish and then call EndLevel.
        /// </summary>
        bool levelWon = false;
        /// <summary>
        /// Song from level info field 1. It is played again when the opening cutscene finishes.
        /// </summary>
        string levelSong;

        int timer;  //for testing purposes
        /// <summary>
        /// Opacity of the defeat screen, raised each frame after a loss until it reaches 1.
        /// </summary>
        float defeatAlpha;
        /// <summary>
        /// Background texture name from level info field 2, drawn first each frame.
        /// </summary>
        public string currentBackground;
        public int playtime = 0;        //a timer which monitors play time.  If the player manages to "beat" the level (defeating all hearts), this value
                                        //determines the score multiplier for the level.  Faster victory = more points, longer victory = less.
        #endregion

        public override void Initialize()
        {
            // Marks this screen as the gameplay screen and restarts the loading progress at 0
            // before the level file is parsed.
            MyScreenType = ScreenManager.ScreenType.Gameplay;
            GlobalData.percentFinishedLoading = 0;

            Instance = this;

            //Initialize Selections List
            selections.Add(new Orb(new Vector2(774, 392), OrbType.Selection, 0));
            // The first three positions sit inside the three defeat-screen button areas that
            // Update tests. Indices 5–9 sit at x 350 with y rising by 100, one per pause-menu row.
            selections.Add(new Orb(new Vector2(795, 476), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(749, 303), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(187, 300), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(587, 300), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(350, 240), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(350, 340), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(350, 440), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(350, 540), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(350, 640), OrbType.Selection, 0));
            // Index 9 is the last pause-menu row, whose confirm exits the game, so its marker
            // particles are red.
            selections[9].SetParticleColor(Color.Red);

            // These three textures make up every enemy blast, so the list is built once here and
            // shared.
            blastTextures.Add((int)TextureManager.ParticleTexture.Blast1);
            blastTextures.Add((int)TextureManager.ParticleTexture.Blast2);
            blastTextures.Add((int)TextureManager.ParticleTexture.Blast3);

            // Parses this level's info line and loads the background texture before LoadLevel
            // runs. LoadLevel parses the same line again.
            currLevelInfo = GlobalData.GetStringList(GlobalData.allLevelInfo[GlobalData.level], ',');
            TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, currLevelInfo[2]);
            GlobalData.percentFinishedLoading = 2;
            // false marks a first load, so cutscenes and art textures are preloaded. Restarts from
            // menus pass true and skip that work.
            LoadLevel(false);

            GlobalData.percentFinishedLoading = 100;

            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // Debug line with the raw mouse state, the tracked mouse position and the player
            // centre, shown under the mouse-positioning debug type.
            Game1.debugger.AddDebugMessage("Mouse State:\t" + Controls.currentMouseState.X + "," + Controls.currentMouseState.Y + "\t\tMouse Position:\t" + Controls.currentMousePosition.ToString() + "\t\tPlayer Position:\t" + player.center.ToString(), Debugger.DebugType.MousePositioning);

            #region CutsceneUpdate
            // While a cutscene is active, gameplay does not update at all. Only the cutscene, its
            // sounds and its pause toggle run.
            if (cutscene != null)
            {
                cutscene.Update(gameTime);
                // Passes no absorbing, deadly or magic activity, which are the same flags
                // UpdateMagneticPull computes during play.
                Audio.UpdateGameplaySoundEffects(false, false, false);
                if (!cutscene.Active)
                {
                    // This marker is set only by EndLevel, so a finished cutscene carrying it is
                    // the closing one and the level moves to the Win screen. The ChangingScreens
                    // guard keeps the screen change and score calculation from repeating every
                    // frame while the transition runs.
                    if (cutsceneClose.Equals("fhgwagads"))
                    {
                        if (!ScreenManager.ChangingScreens)
                        {
                            ScreenManager.ChangeScreen(ScreenManager.ScreenType.Win);
                            Audio.StopMusic();
                            CalculateScore();
                        }
                    }
                    else
                    {
                        // The opening cutscene has ended. Drop it, unload its textures and restore
                        // the level's music at normal volume.
                        cutscene = null;
                        TextureManager.RemoveTextures(TextureManager.ContentManagers.OpenCutscene);
                        Audio.SetVolume(Audio.musicVolume);
                        Audio.PlayMusic(levelSong);
                    }
                }
                // The null test is needed because the branch above may have just cleared the
                // cutscene this frame.
                if (Controls.InputPause() && cutscene != null)
                { cutscene.PauseToggle(); }
            }
            #endregion
            else
            {
                #region GameplayUpdate
                #region Playing
                // Spell timers only tick while unpaused, so pausing freezes them.
                if (!GlobalData.paused)
                {
                    #region Spell Timers
                    // TimeStopTimer counts down in milliseconds and is clamped at 0. Once it is 0,
                    // SpeedMod climbs back by 0.01 per frame. From the 0 that TimeStop sets, full
                    // speed returns after about 100 frames.
                    if (GlobalData.TimeStopTimer > 0)
                    {
                        GlobalData.TimeStopTimer -= gameTime.ElapsedGameTime.Milliseconds;
                        if (GlobalData.TimeStopTimer < 0)
                            GlobalData.TimeStopTimer = 0;
                    }
                    else if (GlobalData.SpeedMod < 1.0f)
                    {   GlobalData.SpeedMod += 0.01f;   }

                    // While a LeechDestroy timer runs, the scared flag flips each time the timer
                    // passes LeechScaredTime. With a 6000 ms timer, CastSpell sets the threshold
                    // to 3000 and scared to true. At 3000 it turns off and the next threshold is
                    // 2900. At 2900 it turns on and the threshold becomes 2900 − 483 = 2417. The
                    // scared stretches shrink with the time left, and the unscared gaps stay 100
                    // ms.
                    if (GlobalData.LeechDestroyTimer > 0)
                    {
                        GlobalData.LeechDestroyTimer -= gameTime.ElapsedGameTime.Milliseconds;

                        if (GlobalData.LeechDestroyTimer <= LeechScaredTime)
                        {
                            if (GlobalData.LeechScared)
                            {
                                GlobalData.LeechScared = false;
                                LeechScaredTime = GlobalData.LeechDestroyTimer - 100;
                            }
                            else
                            {
                                GlobalData.LeechScared = true;
                                LeechScaredTime = GlobalData.LeechDestroyTimer - (GlobalData.LeechDestroyTimer / 6);
                            }
                        }

                        // Clears the scared state once the timer has run out, whichever phase it
                        // was in.
                        if (GlobalData.LeechDestroyTimer <= 0) { GlobalData.LeechScared = false; }

                    }
                    #endregion
                }
                // The player updates even while paused. Only the sparkle spawning below depends on
                // the pause state.
                player.Update(gameTime);
                if (!GlobalData.paused)
                {
                    // Sparkles added per frame grow with player size: CurrentSize / 4 + 1 with
                    // integer division, so size 10 gives 3 and size 3 gives 1.
                    for (int i = ((int)player.CurrentSize) / 4 + 1; i > 0; i--) { sparkleParticles.Add(new SparkleParticle()); }
                }
                // Finished sparkles are removed in place. The index steps back after each removal
                // so no element is skipped.
                for (int i = 0; i < sparkleParticles.Count; i++)
                {
                    sparkleParticles[i].Update();
                    if (sparkleParticles[i].finished) { sparkleParticles.RemoveAt(i); i--; }
                }
                #region Travelling Particles
                // Resolves each particle's target. -1 is the player, and any other key is looked
                // up in Enemies, then Spells, then Leeches. A particle whose key is in none of
                // these has lost its target and is discarded.
                for (int i = 0; i < travellingParticles.Count; i++)
                {
                    bool skip = false;
                    Vector2 target = new Vector2();
                    if (travellingParticles[i].Target == -1)
                    { target = player.center; }
                    else if (Enemies.ContainsKey(travellingParticles[i].Target))
                    { target = Enemies[travellingParticles[i].Target].center; }
                    else if (Spells.ContainsKey(travellingParticles[i].Target))
                    { target = Spells[travellingParticles[i].Target].center; }
                    else if (Leeches.ContainsKey(travellingParticles[i].Target))
                    { target = Leeches[travellingParticles[i].Target].center; }
                    else { travellingParticles.RemoveAt(i); i--; skip = true; }

                    if (!skip)
                    {
                        travellingParticles[i].Update(target, gameTime);
                        // On arrival, the player or an enemy orb gains one particle and a spell
                        // shrinks by one step. A particle sent to a leech is removed and gives
                        // nothing.
                        if (travellingParticles[i].WithinRange(target))
                        {
                            if (travellingParticles[i].Target == -1)
                            {
                                player.AddNewParticle();
                            }
                            else if (Enemies.ContainsKey(travellingParticles[i].Target))
                            {
                                Enemies[travellingParticles[i].Target].AddNewParticle();
                            }
                            else if (Spells.ContainsKey(travellingParticles[i].Target))
                            {
                                Spells[travellingParticles[i].Target].SizeDown();
                            }
                            travellingParticles.RemoveAt(i);
                            i--;
                        }
                    }
                }
                #endregion
                #region Enemies
                // Turrets and hearts fire a blast at the player's current centre. The blast power
                // is the shooter's CurrentSize cast to an integer.
                foreach (int i in Enemies.Keys)
                {
                    Enemies[i].Update(gameTime);

                    //if it is a turret and is ready to shoot, shoot.
                    if (Enemies[i].ReadyToShoot())
                    {
                        blasts.Add(new Blast(blastTextures, Enemies[i].center, player.center, Enemies[i].blastSpeed, (int)Enemies[i].CurrentSize));
                        Audio.sfxSoundBank.GetCue("Lev_Stat_HeartShoot").Play();
                    }
                }
                foreach (int i in Shadows.Keys) { Shadows[i].Update(gameTime); }

                // Leeches fire the same way as turrets. A dead leech only begins fading here; it
                // leaves the dictionary once its remove flag is set.
                foreach (Leech l in Leeches.Values)
                {
                    l.Update(gameTime);

                    if (l.ReadyToShoot())
                    {
                        blasts.Add(new Blast(blastTextures, l.center, player.center, l.blastSpeed, (int)l.CurrentSize));
                        Audio.sfxSoundBank.GetCue("Lev_Stat_HeartShoot").Play();
                    }

                    if (l.IsDead())
                    { l.BeginFadeOut(); }
                }
                // A hidden spell starts fading in once the player's centre is within 25 units of
                // it. Until then, UpdateMagneticPull ignores it.
                foreach (Spell s in Spells.Values)
                {
                    if (s.Hidden && Vector2.Distance(player.center, s.center) < 25)
                    { s.BeginHiddenFadeIn(); }
                    s.Update(gameTime);
                }
                foreach (Bomb b in Bombs.Values) { b.Update(gameTime); }
                #endregion
                #region PaperDolls
                foreach (Displays d in paperDolls.Values) { d.Update(gameTime); }
                foreach (SpellEffect s in spellEffects) { s.Update(gameTime); }
                #endregion
                #region Emitters
                // Each emission adds a FreeEnergy orb to Enemies under a new ID. Its
                // revealStageRemove of -1 can never equal revealLevel - 1, which is at least 0
                // inside RevealNext, so reveals never fade it.
                foreach (EnergyEmitter e in Emitters.Values)
                {
                    e.Update(gameTime);
                    if (e.ReadyToEmit())
                    {
                        Enemies.Add(ID, new Orb(e.center, OrbType.FreeEnergy, e.energySize));
                        Enemies[ID].revealStageRemove = -1;    //remove at level's end
                        Enemies[ID].Speed = e.energySpeed;
                        ID++;
                        if (e.releases == 0)
                        { Audio.sfxSoundBank.GetCue("Lev_Stat_SpawnCrack").Play(); }
                    }
                }
                #endregion
                #region Blasts
                // A blast that has left the screen and is still moving outward is inactivated. It
                // stays listed until its particles are gone so its trail finishes.
                for (int i = 0; i < blasts.Count; i++)
                {
                    Blast current = blasts[i];
                    current.Update();
                    if (isOutOfRange(current))
                    {
                        current.Inactivate();
                        if (current.OutOfParticles())
                        { blasts.RemoveAt(i); i--; }
                    }
                    else
                    {
                        // HitTarget checks purified blasts against enemy orbs and does the damage
                        // itself. Other blasts are checked against the player, and the player is
                        // hurt here.
                        if (HitTarget(current))
                        {
                            if (!current.purified)
                            {
                                // A mirror shield sends the blast toward the non-free-energy orb
                                // with the most particles. If no such orb has more than 0,
                                // nextTarget stays Vector2.Zero, the top-left corner.
                                if (player.mirrorShielded)
                                {
                                    float max = 0;
                                    Vector2 nextTarget = Vector2.Zero;
                                    foreach (int o in Enemies.Keys)
                                    {
                                        if (max < Enemies[o].Particles && Enemies[o].type != OrbType.FreeEnergy)
                                        {
                                            max = Enemies[o].Particles;
                                            nextTarget = Enemies[o].center;
                                        }
                                    }
                                    current.Redirect(nextTarget, true);
                                }
                                else
                            {
                                // Inactivate runs right after the hit, so one blast damages the
                                // player only once even though it keeps overlapping for a while.
                                if (current.active)
                                {
                                    List<int> explode = new List<int>();
                                    explode.AddRange(blastTextures);
                                    // An unshielded hit adds two white particles to the explosion.
                                    if (!player.shielded)
                                    { explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); }
                                    explosions.Add(new Explosion(explode, current.EmitterLocation, current.Power * 2, false));
                                    // Blasts still explode after a loss but no longer damage the
                                    // player.
                                    if (!GlobalData.levelLost)
                                    { player.GetHit(current.Power, true); }
                                    current.Inactivate();
                                    if (!player.shielded)
                                    {
                                        miranda.GetHit();
                                    }
                                }
                            }
                            }
                        }
                        else if (current.OutOfParticles())
                        {
                            blasts.RemoveAt(i);
                            i--;
                        }
                    }
                }
                #endregion
                #region Triggers
                // Triggers only advance while unpaused. In the first pass, a trigger with a
                // requiredKey waits until IGD no longer has that key, then drops the key and
                // starts ticking from the next frame.
                if (!GlobalData.paused)
                {
                    for (int i = 0; i < triggers.Count; i++)
                    {
                        if (triggers[i].requiredKey == null)
                        {
                            triggers[i].Update(gameTime.ElapsedGameTime.Milliseconds);
                        }
                        else
                        {
                            if (!IGD.ContainsKey(triggers[i].requiredKey))
                            {
                                triggers[i].requiredKey = null;
                            }
                        }
                    }
                    // Ready triggers load their stored line with triggered set to true, so its
                    // trailing TR- field does not queue it again.
                    for (int i = 0; i < triggers.Count; i++)
                    {
                        if (triggers[i].requiredKey == null && triggers[i].ready)
                        {
                            LoadLevelChunk(triggers[i].line, true);
                            triggers.RemoveAt(i);
                            i--;
                        }
                    }
                }
                #endregion
                #endregion
                //IS IT PAUSED OR NOT PAUSED.  BIG IF ELSE.
                #region Paused elements and controls
                if (GlobalData.paused)
                {
                    #region Paused Confirms

                    // Click-to-start state: any confirm starts play. The full menu below is
                    // handled only when it is not hidden behind the prompt.
                    if (startingPaused && !startingDoublePaused && Controls.InputConfirm())
                    {
                        Unpause();
                    }
                    else if (!startingPaused || startingDoublePaused)
                    {
                        // Five stacked rows, each 250 wide and 75 tall at x 387: y 200–275
                        // resumes, 300–375 restarts the level, 400–475 goes to the map, 500–575
                        // opens options, and 600–675 exits. Each row highlights selections[5]
                        // through [9].
                        int selectXPos = 387, selectYStart=200, selectHeight = 75, selectWidth = 250;


                        if (Controls.MouseWithin(selectXPos, selectYStart, selectXPos+selectWidth, selectYStart + selectHeight))
                        {
                            selections[5].Absorbing = true;
                            if (Controls.InputConfirm())
                            {
                                Unpause();
                                // Returns at once after a state-changing choice, so the rest of
                                // this frame's update, including the selection updates, does not
                                // run on the changed state.
                                return;
                            }
                        }
                        selectYStart += 100;
                        if (Controls.MouseWithin(selectXPos, selectYStart, selectXPos + selectWidth, selectYStart + selectHeight))
                        {
                            selections[6].Absorbing = true;
                            if (Controls.InputConfirm())
                            {
                                LoadLevel(true);
                                return;
                            }
                        }
                        selectYStart += 100;
                        if (Controls.MouseWithin(selectXPos, selectYStart, selectXPos + selectWidth, selectYStart + selectHeight))
                        {
                            selections[7].Absorbing = true;
                            // In test mode, the map choice highlights but does nothing.
                            if (Controls.InputConfirm() && !GlobalData.testMode)
                            {
                                GlobalData.gameplayActive = false;
                                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
                                return;
                            }
                        }
                        selectYStart += 100;
                        if (Controls.MouseWithin(selectXPos, selectYStart, selectXPos + selectWidth, selectYStart + selectHeight))
                        {
                            selections[8].Absorbing = true;
                            if (Controls.InputConfirm())
                            {
                                // gameplayActive stays true while options pops up over gameplay.
                                // It is set false only when leaving for the map.
                                GlobalData.gameplayActive = true;
                                ScreenManager.Popup(ScreenManager.ScreenType.Options);
                            }
                        }
                        selectYStart += 100;
                        if (Controls.MouseWithin(selectXPos, selectYStart, selectXPos + selectWidth, selectYStart + selectHeight))
                        {
                            selections[9].Absorbing = true;
                            if (Controls.InputConfirm())
                            {
                                Game1.Instance.Exit();
                            }
                        }
                    }
                    #endregion
                    #region Paused Item Updates
                    Audio.UpdateGameplaySoundEffects(false, false, false);
                    #endregion
                }
                #endregion
                #region Playing Controls
                else
                {
                    // Play time counts only unpaused frames, in milliseconds. CalculateScore turns
                    // it into the speed multiplier.
                    playtime += gameTime.ElapsedGameTime.Milliseconds;
                    // The white flash fades only while playing and not during a screen change, so
                    // it holds on screen while paused.
                    if (whiteScreenAlpha > 0 && !ScreenManager.ChangingScreens)
                    { whiteScreenAlpha -= 0.039f; if (whiteScreenAlpha < 0)whiteScreenAlpha = 0; }
                    miranda.Update(gameTime, player.center);
                    // Named oscillations advance only while playing, so objects that follow them
                    // freeze during a pause.
                    foreach (Oscillation o in GlobalData.oscillations.Values) { o.Update(gameTime); }
                    IGD.Update(gameTime.ElapsedGameTime.Milliseconds, false);

                    // Particle exchange runs before dead-object removal and the win/lose checks,
                    // so sizes changed this frame are seen by both.
                    UpdateMagneticPull();
                    for (int i = 0; i < explosions.Count; i++)
                    { explosions[i].Update(); if (explosions[i].ParticleCount == 0) { explosions.RemoveAt(i); i--; } }

                    for (int i = lostEnergy.Count - 1; i >= 0; i--)
                    {
                        lostEnergy[i].Update(gameTime);
                        if (lostEnergy[i].IsDead()) lostEnergy.RemoveAt(i);
                    }

                    // With a shield up, the border fades in over 500 ms. At a 16 ms frame it gains
                    // 0.032 per frame. It fades out the same way while the shield winds down, and
                    // snaps to 0 when no shield is active.
                    if (player.shielded || player.mirrorShielded)
                    {
                        if (player.ShieldWindingDown())
                        {
                            borderAlpha -= gameTime.ElapsedGameTime.Milliseconds / 500.0f;
                            if (borderAlpha < 0.0f)
                            { borderAlpha = 0.0f; }
                        }
                        else
                        {
                            if (borderAlpha < 1.0f)
                            {
                                borderAlpha += gameTime.ElapsedGameTime.Milliseconds / 500.0f; if (borderAlpha > 1.0f) { borderAlpha = 1.0f; }
                            }
                        }
                    }
                    else { borderAlpha = 0.0f; }

                    RemoveDeadGameObjects();

                    WinLoseConditions();
                }
                #endregion
                #endregion
                #region General Controls
                // Pause is ignored after a loss. During the click-to-start prompt, the pause key
                // toggles the full menu instead of the pause state.
                if (Controls.InputPause() && !GlobalData.levelLost)
                {
                    if (!startingPaused)
                    { if (GlobalData.paused) { Unpause(); } else { Pause(); } }
                    else
                    { startingDoublePaused = !startingDoublePaused; }
                }
                // The reset key reloads the level at any time except during a screen change, even
                // mid-cutscene.
                if (!ScreenManager.ChangingScreens && Controls.InputReset()) { LoadLevel(true); }
                #endregion
                // Defeat screen: three hot areas highlight selections 0–2. defeatAlpha rises by
                // 0.027 per frame, about 37 frames, while music drops by 0.021 each frame. Music
                // then settles at a quarter of musicVolume.
                if (GlobalData.levelLost)
                {
                    if (Controls.MouseWithin(765, 355, 960, 430))
                    { selections[0].Absorbing = true; }
                    else if (Controls.MouseWithin(780, 440, 975, 520))
                    { selections[1].Absorbing = true; }
                    else if (Controls.MouseWithin(775, 270, 940, 350))
                    { selections[2].Absorbing = true; }

                    if (defeatAlpha < 1.0f)
                    {
                        defeatAlpha += 0.027f;
                        Audio.ChangeVolume(-0.021f);
                        if (defeatAlpha >= 1.0f)
                        {
                            defeatAlpha = 1.0f;
                            Audio.SetVolume(0.25f * Audio.musicVolume);
                        }
                    }
                    // On confirm, the first area goes to the map and the second to the intro, both
                    // blocked in test mode. Any other position, including the third area and empty
                    // space, reloads the level.
                    if (Controls.InputConfirm())
                    {
                        if (Controls.MouseWithin(765, 355, 960, 430))
                        { if (!GlobalData.testMode) { ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map); } }
                        else if (Controls.MouseWithin(780, 440, 975, 520))
                        { if (!GlobalData.testMode) { ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro); } }
                        else
                        { LoadLevel(true); }
                    }
                }
            }
            #region SelectionUpdates
            // Selections update every frame, cutscene or not, so the highlight flags set above
            // take effect.
            for (int i = 0; i < selections.Count; i++) { selections[i].Update(gameTime); }
            #endregion
        }
        /// <summary>
        /// Expects an open alpha-blend SpriteBatch on entry. During gameplay it ends and reopens
        /// the batch to switch blend modes, and it leaves an alpha-blend batch open for the caller
        /// to end.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The cursor's select look is reset every frame and turned on again only while
            // hovering a defeat-screen button.
            Controls.mouseArt.canSelect = false;
            //Draw game
            spriteBatch.Draw(TextureManager.Texture(currentBackground).texture, new Vector2(0, 0), Color.White);
            IGD.DrawBack(spriteBatch);

            if (cutscene != null)
            {
                cutscene.Draw(spriteBatch);
            }
            else
            {
                #region ParticleOpacityLayer
                // Shadows, art, emitters, travelling particles and sparkles go first, underneath
                // the orbs.
                foreach (Leech l in Shadows.Values) { l.Draw(spriteBatch); }
                foreach (Displays d in paperDolls.Values) { d.Draw(spriteBatch); }
                foreach (EnergyEmitter e in Emitters.Values) { e.Draw(spriteBatch); }
                foreach (TravelParticle t in travellingParticles) { t.Draw(spriteBatch); }
                foreach (SparkleParticle s in sparkleParticles) { s.Draw(spriteBatch); }
                #endregion
                // Sparkles are drawn a second time with additive blending on top of their alpha
                // pass to brighten them.
                spriteBatch.End();
                #region ParticleAdditiveLayer
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                foreach (SparkleParticle s in sparkleParticles) { s.Draw(spriteBatch); }
                #endregion
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                #region ObjectLayer
                // Orbs, spells, bombs and leeches are drawn in one alpha batch, then the player,
                // then blast trails above them.
                foreach (Orb e in Enemies.Values) { e.Draw(spriteBatch); }
                foreach (Spell s in Spells.Values) { s.Draw(spriteBatch); }
                foreach (Bomb b in Bombs.Values) { b.Draw(spriteBatch); }
                foreach (Leech l in Leeches.Values) l.Draw(spriteBatch);
                #endregion
                player.Draw(spriteBatch);
                #region BlastBackgroundLayer
                foreach (Blast b in blasts) { b.Draw(spriteBatch); }
                #endregion
                spriteBatch.End();
                // Blasts also get an additive pass over their alpha pass, like the sparkles.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                #region BlastAdditiveLayer
                foreach (Blast b in blasts) { b.Draw(spriteBatch); }
                #endregion
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                #region ExplosionLayer
                // Explosions, the character, the front display layer and lost-energy effects are
                // drawn above all game objects.
                foreach (Explosion e in explosions) { e.Draw(spriteBatch); }
                #endregion
                if (cutscene == null)
                { miranda.Draw(spriteBatch); }
                IGD.DrawFront(spriteBatch);
                foreach (LostEnergy le in lostEnergy) le.Draw(spriteBatch);
                foreach (SpellEffect s in spellEffects) { s.Draw(spriteBatch); }

                // The bomb flash covers everything drawn so far. The red lost-energy pass and the
                // HUD overlays go on top of it.
                if (whiteScreenAlpha > 0)
                { spriteBatch.Draw(TextureManager.Texture("WhiteScreen").texture, new Vector2(0, 0), Color.White * whiteScreenAlpha); }


                foreach (LostEnergy le in lostEnergy) le.DrawRed(spriteBatch);
                #region ShieldBordersAndStats

                #region AbsorbBorders
                //Draw Shield before HUD
                if (borderAlpha > 0)
                {
                    // An absorbing shield shows AbsorbBorder and a plain shield ShieldBorder. A
                    // mirror shield overrides both.
                    string border = "";
                    if (player.shielded)
                    {
                        if (player.Absorbing)
                        { border = "AbsorbBorder"; }
                        else
                        { border = "ShieldBorder"; }
                    }
                    if (player.mirrorShielded) { border = "MirrorBorder"; }

                    spriteBatch.Draw(TextureManager.Texture(border).texture, TextureManager.Texture(border).rectangle, Color.White * borderAlpha);
                }
                #endregion
                #region Popup Messages
                if (GlobalData.paused)
                {
                    #region ClickToBegin
                    // The click-to-start image is centred on the player by offsetting half its
                    // width and height.
                    if (startingPaused && !startingDoublePaused)
                    {
                        Vector2 text = new Vector2();
                        text.X = player.center.X - TextureManager.Texture("ClickToStart").texture.Width / 2;
                        text.Y = player.center.Y - TextureManager.Texture("ClickToStart").texture.Height / 2;
                        spriteBatch.Draw(TextureManager.Texture("ClickToStart").texture, text, Color.White);
                    }
                    #endregion
                    else if (!GlobalData.levelLost)
                    {
                        #region PauseScreen/Menu
                        spriteBatch.Draw(TextureManager.Texture("PauseOptions").texture, Vector2.Zero, Color.White);
                        selections[5].Draw(spriteBatch);
                        selections[6].Draw(spriteBatch);
                        selections[7].Draw(spriteBatch);
                        selections[8].Draw(spriteBatch);
                        selections[9].Draw(spriteBatch);
                        #endregion
                    }
                    // The cursor is drawn only when the menu can be used, not behind the
                    // click-to-start prompt.
                    if (!startingPaused || startingDoublePaused)
                    { Controls.mouseArt.Draw(spriteBatch); }
                }
                // The defeat image fades in by defeatAlpha. The hover tests repeat the three areas
                // from Update so the cursor shows it can select.
                if (GlobalData.levelLost)
                {
                    spriteBatch.Draw(TextureManager.Texture("DefeatScreen").texture, new Vector2(0, 0), Color.White * defeatAlpha);

                    selections[0].Draw(spriteBatch);
                    selections[1].Draw(spriteBatch);
                    selections[2].Draw(spriteBatch);
                    if (Controls.MouseWithin(765, 355, 960, 430))
                    { Controls.mouseArt.canSelect = true; }
                    else if (Controls.MouseWithin(780, 440, 975, 520))
                    { Controls.mouseArt.canSelect = true; }
                    else if (Controls.MouseWithin(775, 270, 940, 350))
                    { Controls.mouseArt.canSelect = true; }
                    Controls.mouseArt.Draw(spriteBatch);
                }
                #endregion
                #region Stats Display

                #region Stat Display 2
                // In test mode, the player's particle count is drawn near the bottom of the
                // screen.
                if (GlobalData.testMode)
                {
                    GlobalData.DrawCenteredText(player.Particles, new Vector2(512, 725));
                }
                #endregion
                #endregion
                #endregion
            }
        }
        #region Update Methods
        /// <summary>
        /// Runs each unpaused frame and moves particles between the player and nearby objects. For
        /// each object, the gap is centre distance minus both sizes. An object counts as close
        /// within 2× the larger size, exchanges within 1.3×, and does contact damage within 0.085×.
        /// Example: enemy size 20, player size 10, centres 70 apart gives a gap of 40, which is
        /// close, but exchange needs 26 or less. It also records which sound families were active.
        /// </summary>
        private void UpdateMagneticPull()
        {

            #region OrbIntake/Output
            bool absorbingSounds = false, deadlySounds = false, magicSounds = false;
            foreach (int e in Enemies.Keys)
            {
                if (!Enemies[e].Killed)
                {
                    float distance = Vector2.Distance(Enemies[e].center, player.center);
                    distance -= Enemies[e].CurrentSize;
                    distance -= player.CurrentSize;
                    Enemies[e].isGettingClose = distance <= Math.Max(Enemies[e].CurrentSize, player.CurrentSize) * 2;
                    if (Enemies[e].isGettingClose && Enemies[e].Particles > 0 && distance <= Math.Max(Enemies[e].CurrentSize, player.CurrentSize) * 1.3f)
                    {
                        // One particle moves per enemy per frame. The player gains it if the enemy
                        // has no more particles than the player, or is free energy, or the
                        // absorbing shield is on. Otherwise an unshielded player loses one to the
                        // enemy.
                        if ((Enemies[e].Particles <= player.Particles || Enemies[e].type == OrbType.FreeEnergy || player.Absorbing))
                        {
                            //PLAYER ABSORBS ENERGY
                            RotateParticle r = Enemies[e].RemoveParticle();
                            if (r != null)
                            {
                                absorbingSounds = true;
                                TravelParticle t = new TravelParticle(r, -1, Orb.PlayerColor);
                                // A particle spawning more than 1.25× the enemy's size from its
                                // centre is moved to the centre so it does not start far off.
                                if (Vector2.Distance(t.Position, Enemies[e].center) > Enemies[e].CurrentSize * 1.25)
                                { t.Position = Enemies[e].center; }
                                travellingParticles.Add(t);
                            }
                            // beingAbsorbed is set whenever the absorb branch is taken, even if
                            // the enemy had no particle to give.
                            Enemies[e].beingAbsorbed = true;
                        }
                        else if (!player.shielded)
                        {
                            //PLAYER RELEASES ENERGY
                            RotateParticle r = player.RemoveParticle();
                            if (r != null)
                            {
                                deadlySounds = true;
                                TravelParticle t = new TravelParticle(r, e, Orb.OrbColor);
                                // Particles sent to a heart get the heart colour. Other enemies
                                // get the orb colour.
                                if (Enemies[e].type == OrbType.Heart) { t = new TravelParticle(r, e, Orb.HeartColor); }
                                if (Vector2.Distance(t.Position, player.center) > player.CurrentSize)
                                { t.Position = player.center; }

                                travellingParticles.Add(t);
                            }
                        }
                        // Near-overlap with a non-free-energy orb hurts the player by half the
                        // orb's size. The explosion and hit reaction only happen when GetHit
                        // reports true.
                        if (Enemies[e].type != OrbType.FreeEnergy && distance <= Math.Max(Enemies[e].CurrentSize, player.CurrentSize) * .085f && !GlobalData.levelLost)
                        {
                            if (player.GetHit((int)Enemies[e].CurrentSize / 2, true))
                            {
                                List<int> explode = new List<int>();
                                explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); explode.Add((int)TextureManager.ParticleTexture.RedParticle); explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); explode.Add((int)TextureManager.ParticleTexture.RedParticle); explode.Add((int)TextureManager.ParticleTexture.Blast1); explode.Add((int)TextureManager.ParticleTexture.Blast2); explode.Add((int)TextureManager.ParticleTexture.Blast3);
                                miranda.GetHit();
                                explosions.Add(new Explosion(explode, player.center, (int)Enemies[e].CurrentSize / 2, false));
                            }
                        }
                    }
                }
            }
            #endregion

            #region Spell Absorb
            // Spells pull particles from the player only while no shield is up and the spell is
            // visible. futureParticleCount is lowered as each particle is sent, before it arrives,
            // so in-flight particles are counted. The spell shrinks only when a particle lands.
            foreach (int s in Spells.Keys)
            {
                if (!Spells[s].Killed && !Spells[s].Hidden)
                {
                    float distance = Vector2.Distance(Spells[s].center, player.center);
                    distance -= Spells[s].CurrentSize;
                    distance -= player.CurrentSize;
                    Spells[s].isGettingClose = distance <= Math.Max(Spells[s].CurrentSize, player.CurrentSize) * 2;
                    if (Spells[s].isGettingClose && Spells[s].CurrentSize > 0 && !player.shielded && !player.mirrorShielded && Spells[s].futureParticleCount > 0 && distance <= Math.Max(Spells[s].CurrentSize, player.CurrentSize) * 1.3f)
                    {
                        Spells[s].futureParticleCount--;
                        RotateParticle r = player.RemoveParticle();
                        if (r != null)
                        {
                            magicSounds = true;
                            TravelParticle t = new TravelParticle(r, s, Color.LightBlue);
                            if (Vector2.Distance(t.Position, player.center) > player.CurrentSize)
                            { t.Position = player.center; }
                            travellingParticles.Add(t);
                        }
                    }
                }
            }
            #endregion

            #region Leech
            // With no LeechDestroy timer, a nearby leech drains one player particle per frame.
            // While the timer runs, touching a leech within 0.085× kills it instead, and no
            // draining happens.
            foreach (int l in Leeches.Keys)
            {
                if (!Leeches[l].Killed)
                {
                    float distance = Vector2.Distance(Leeches[l].center, player.center);
                    distance -= Leeches[l].CurrentSize;
                    distance -= player.CurrentSize;
                    Leeches[l].isGettingClose = distance <= Math.Max(Leeches[l].CurrentSize, player.CurrentSize) * 2;
                    if (Leeches[l].isGettingClose && !player.shielded && !Leeches[l].IsDying() && distance <= Math.Max(Leeches[l].CurrentSize, player.CurrentSize) * 1.3f)
                    {
                        if (GlobalData.LeechDestroyTimer <= 0)
                        {
                        RotateParticle r = player.RemoveParticle();
                        if (r != null)
                        {
                                deadlySounds = true;
                                TravelParticle t = new TravelParticle(r, l, Color.Black);
                                if (Vector2.Distance(t.Position, player.center) > player.CurrentSize)
                                { t.Position = player.center; }
                                travellingParticles.Add(t);
                            }
                        }
                        else
                        {
                            if (Leeches[l].CurrentSize > 0 &&  distance <= Math.Max(Leeches[l].CurrentSize, player.CurrentSize) * .085f)
                            {
                                Leeches[l].Die();
                            }
                        }
                    }
                }
            }
            #endregion

            #region BombEffects
            // Bombs only deal contact damage here, half their size. They trade no particles and do
            // not set isGettingClose.
            foreach (int b in Bombs.Keys)
            {
                if (!Bombs[b].Killed )
                {
                    float distance = Vector2.Distance(Bombs[b].center, player.center);
                    distance -= Bombs[b].CurrentSize;
                    distance -= player.CurrentSize;
                    if (distance <= Math.Max(Bombs[b].CurrentSize, player.CurrentSize) * .085f && !GlobalData.levelLost)
                    {
                        if (player.GetHit(Bombs[b].CurrentSize / 2, true))
                        {
                            List<int> explode = new List<int>();
                            explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); explode.Add((int)TextureManager.ParticleTexture.RedParticle); explode.Add((int)TextureManager.ParticleTexture.WhiteParticle); explode.Add((int)TextureManager.ParticleTexture.RedParticle); explode.Add((int)TextureManager.ParticleTexture.Blast1); explode.Add((int)TextureManager.ParticleTexture.Blast2); explode.Add((int)TextureManager.ParticleTexture.Blast3);
                            miranda.GetHit();
                            explosions.Add(new Explosion(explode, player.center, Bombs[b].CurrentSize / 2, false));
                        }
                    }
                }
            }
            #endregion
            // The character's defence starts on the first frame with a deadly drain and ends on
            // the first frame without one, so it is not restarted every frame.
            if (!deadlySounds)
            {
                if (miranda.defending)
                { miranda.EndDefense(); }
            }
            else
            {
                if (!miranda.defending)
                { miranda.StartDefense(); }
            }
            Audio.UpdateGameplaySoundEffects(absorbingSounds, deadlySounds, magicSounds);
        }
        #endregion
        #region Load Level/Chunk Methods
        /// <summary>
        /// Builds objects from one level line after the initial load, for reveal stages and fired
        /// triggers. It reads the same fields as LoadLevel, but new objects fade in. On an
        /// untriggered call, a last field starting with TR- parks the line as a Trigger instead.
        /// Any exception ends the handling of this line and is written to the console.
        /// </summary>
        private void LoadLevelChunk(string sdata, bool triggered)
        {
            List<string> input = GlobalData.GetStringList(sdata, ',');
            if (!triggered&&input[input.Count - 1].StartsWith("TR-"))
            { triggers.Add(new Trigger(sdata, input[input.Count - 1])); }
            else
            {
                try
                {
                    switch (input[0])
                    {
                        // Field 2 picks the action. Place and Run read an integer x, y from fields
                        // 3 and 4. RandomRun and Scale read one number from field 3.
                        case ("Miranda"):
                            switch (input[2])
                            {
                                case ("Place"):
                                    miranda.SetPos(new Vector2(Convert.ToInt32(input[3]),Convert.ToInt32(input[4])));
                                    break;
                                case ("Run"):
                                    miranda.RunTo(new Vector2(Convert.ToInt32(input[3]),Convert.ToInt32(input[4])));
                                    break;
                                case ("RandomRun"):
                                    miranda.StartRandomRunning(Convert.ToDouble(input[3]));
                                    break;
                                case ("Scale"):
                                    miranda.SetScale((float)Convert.ToDouble(input[3]));
                                    break;
                                case ("RandomRunEnd"):
                                    miranda.EndRandomRunning();
                                    break;
                            }
                            break;
                        // Art fields: 2 is the reveal stage that removes it, 3 the texture name, 4
                        // the frame count, 5 milliseconds per frame, 6 and 7 the position, 8 the
                        // scale, 9 horizontal flip.
                        case ("Art"):
                            int removeStage = Convert.ToInt32(input[2]);
                            int posX = Convert.ToInt32(input[6]);
                            int posY = Convert.ToInt32(input[7]);
                                float scale = (float)Convert.ToDouble(input[8]);
                                bool flipHoriz = Convert.ToBoolean(input[9]);
                                int frameCount = Convert.ToInt32(input[4]), msPerFrame = Convert.ToInt32(input[5]);

                                paperDolls.Add(ID, new Displays(input[3], new Vector2(posX, posY), scale, flipHoriz, removeStage, frameCount, msPerFrame));
                                // Optional Ang and Rot fields give angle and rotation speed.
                                // Substring(4) drops the three-letter tag and one separator
                                // character before parsing the number.
                                for (int i = 8; i < input.Count; i++)
                                {
                                    if (input[i].StartsWith("Ang"))
                                    {
                                        paperDolls[ID].SetAngle((float)Convert.ToDouble(input[i].Substring(4)));
                                    }
                                    else if (input[i].StartsWith("Rot"))
                                    {
                                        paperDolls[ID].SetRotSpeed((float)Convert.ToDouble(input[i].Substring(4)));
                                    }
                                }
                                
                                // Records Bind- and Osc- tags from the line's last five fields
                                // against this art's ID before the ID moves on.
                                CheckBindAndOsc(input, true, ID);
                                paperDolls[ID].BeginFadeIn();
                                ID++;
                            break;
                        // Orb fields: 2 is the reveal stage that removes it, 3 and 4 the position,
                        // 5 the size, 6 the type code. Fields 7 and on depend on the type.
                        case ("Orb"):
                            int revealRemove = Convert.ToInt32(input[2]);
                            int xPos = Convert.ToInt32(input[3]);
                            int yPos = Convert.ToInt32(input[4]);
                            int size = Convert.ToInt32(input[5]);
                            string type = input[6];
                            switch (type)
                            {
                                case("O"):
                                    Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Enemy, size));
                                    Enemies[ID].revealStageRemove = revealRemove;
                                    Enemies[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("G"):
                                    Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.HealingOrb, size));
                                    Enemies[ID].timeToHeal = Convert.ToInt32(input[7]);
                                    Enemies[ID].revealStageRemove = revealRemove;
                                    Enemies[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("F"):
                                    Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.FreeEnergy, size));
                                    Enemies[ID].Speed = Convert.ToInt32(input[7]);
                                    Enemies[ID].revealStageRemove = revealRemove;
                                    Enemies[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("T"):
                                    Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Turret, size));
                                    // Turrets and hearts give their shot interval in seconds in
                                    // field 7, converted here to milliseconds, and a blast speed
                                    // in field 8.
                                    Enemies[ID].TimeToShoot = Convert.ToInt32(input[7]) * 1000;
                                    Enemies[ID].blastSpeed = Convert.ToInt32(input[8]);
                                    Enemies[ID].revealStageRemove = revealRemove;
                                    Enemies[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case("E"):
                                    // Emitter arguments are passed in the order field 8, field 7,
                                    // size, field 9, position.
                                    Emitters.Add(ID, new EnergyEmitter(Convert.ToInt32(input[8]), Convert.ToInt32(input[7]), size, Convert.ToInt32(input[9]), new Vector2(xPos, yPos)));
                                    Emitters[ID].revealStageRemove = revealRemove;
                                    Emitters[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case("H"):
                                    Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Heart, size));
                                    Enemies[ID].TimeToShoot = Convert.ToInt32(input[7]) * 1000;
                                    Enemies[ID].blastSpeed = Convert.ToInt32(input[8]);
                                    Enemies[ID].revealStageRemove = revealRemove;
                                    Enemies[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("R"):
                                case ("R2"):
                                    // A code ending in 2 passes true as the Spell's fourth
                                    // argument. An optional field 7 sets Hidden. A spell whose
                                    // field fails to parse keeps its default. Spells without an
                                    // eighth field skip BeginFadeIn here, and hidden ones wait for
                                    // the player to come near.
                                    Spells.Add(ID, new Spell(SpellType.Reveal, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("M"):
                                    // Miasma leeches pass field 7 as the Leech's string argument.
                                    // Fields 8 and 9, present only when there are at least ten
                                    // fields, give the shot interval in seconds and the blast
                                    // speed.
                                    Leeches.Add(ID, new Leech(input[7], new Vector2(xPos, yPos), size, LeechType.Miasma, 0));
                                    if (input.Count >= 10)
                                    {
                                        Leeches[ID].TimeToShoot = Convert.ToInt32(input[8]) * 1000;
                                        Leeches[ID].blastSpeed = Convert.ToInt32(input[9]);
                                    }
                                    Leeches[ID].revealStageRemove = revealRemove;
                                    Leeches[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("L"):
                                    // Random-moving leeches read a minimum speed from field 7 and
                                    // the string argument from field 8. The optional shot fields
                                    // move to 9 and 10, which need at least eleven fields.
                                    float leechspeedMin = (float)Convert.ToDouble(input[7]);

                                    Leeches.Add(ID, new Leech(input[8], new Vector2(xPos, yPos), size, LeechType.Random, leechspeedMin));
                                    if (input.Count >= 11)
                                    {
                                        Leeches[ID].TimeToShoot = Convert.ToInt32(input[9]) * 1000;
                                        Leeches[ID].blastSpeed = Convert.ToInt32(input[10]);
                                    }
                                    Leeches[ID].revealStageRemove = revealRemove;
                                    Leeches[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("C"):
                                    float leechcspeedMin = (float)Convert.ToDouble(input[7]);

                                    // Chasing leeches use the same field layout as the random
                                    // ones.
                                    Leeches.Add(ID, new Leech(input[8], new Vector2(xPos, yPos), size, LeechType.Chaser, leechcspeedMin));
                                        if (input.Count >= 11)
                                        {
                                            Leeches[ID].TimeToShoot = Convert.ToInt32(input[9]) * 1000;
                                            Leeches[ID].blastSpeed = Convert.ToInt32(input[10]);
                                        }
                                    Leeches[ID].revealStageRemove = revealRemove;
                                    Leeches[ID].BeginFadeIn();
                                    ID++;
                                    break;
                                case ("S"):
                                case ("S2"):
                                    Spells.Add(ID, new Spell(SpellType.Shield, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("Y"):
                                case ("Y2"):
                                    Spells.Add(ID, new Spell(SpellType.ShieldAbsorb, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("Z"):
                                case ("Z2"):
                                    Spells.Add(ID, new Spell(SpellType.SummonSpirit, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("W"):
                                case ("W2"):
                                    Spells.Add(ID, new Spell(SpellType.ShieldMirror, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("X"):
                                case ("X2"):
                                    Spells.Add(ID, new Spell(SpellType.LeechDestroy, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("Q"):
                                case ("Q2"):
                                    Spells.Add(ID, new Spell(SpellType.TimeStop, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("U"):
                                case ("U2"):
                                    Spells.Add(ID, new Spell(SpellType.Conversion, new Vector2(xPos, yPos), size, type.Contains('2')));
                                    Spells[ID].revealStageRemove = revealRemove;
                                    if (input.Count > 7)
                                    {
                                        try
                                        {
                                            Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                        }
                                        catch (Exception) { }
                                        if (!Spells[ID].Hidden)
                                        {
                                            Spells[ID].BeginFadeIn();
                                        }
                                    }
                                    ID++;
                                    break;
                                case ("B"):
                                    // Field 7 is passed to the Bomb as its stored yield.
                                    int yieldStored = Convert.ToInt32(input[7]);
                                    Bombs.Add(ID, new Bomb(new Vector2(xPos, yPos), size, yieldStored, blastTextures));
                                    Bombs[ID].revealStageRemove = revealRemove;
                                    Bombs[ID].BeginFadeIn();
                                    ID++;
                                    break;
                            }
                            // ID - 1 is the key used by the case above, since every creating case
                            // increments ID once.
                            CheckBindAndOsc(input, false, ID - 1);
                            break;
                    }
                }
                catch (Exception e) { Console.WriteLine(e.ToString()); }
            }
        }
        /// <summary>
        /// Resets every per-level collection, timer and score, then reads the level file line by
        /// line. Stage-0 lines become objects at once, later stages are parked in revealUpcoming or
        /// handed to IGD, and lines ending in TR- become triggers. When reloaded is true, cutscene
        /// and art textures are not preloaded and the opening cutscene does not play again.
        /// </summary>
        public void LoadLevel(bool reloaded)
        {
            Game1.debugger.AddDebugMessage("Loading level " + GlobalData.level, Debugger.DebugType.General);
            // The continuous-oscillation flag is static and is cleared on every load, so only a
            // level with an OscContinuous line turns it on.
            Oscillation.continuous = false;
            revealLevel = 0;
            cutsceneClose = "";
            //reset ID and remove any existing game objects.
            ID = 0;
            // Clears the lost flag so a retry after defeat starts playable.
            cantWin = GlobalData.levelLost = false;
            GlobalData.particleScore = 0;
            borderAlpha = 0.0f;
            GlobalData.multiplierScore = "";
            GlobalData.totalScore = 0;
            // Cleared so the "P" line in this file supplies a fresh player.
            player = null;
            // A new character is made at (100, 630) each load. Level lines may move it with Place.
            miranda = new Miranda(new Vector2(100, 630));
            GlobalData.TimeStopTimer = 0;
            levelWon = false;
            GlobalData.SpeedMod = 1.0f;
            GlobalData.LeechDestroyTimer = 0;
            GlobalData.LeechScared = false;
            IGD.Clear();
            Enemies.Clear();
            Emitters.Clear();
            Spells.Clear();
            Leeches.Clear();
            Bombs.Clear();
            Shadows.Clear();
            triggers.Clear();
            explosions.Clear();
            blasts.Clear();
            paperDolls.Clear();
            travellingParticles.Clear();
            GlobalData.oscillations.Clear();
            bindingsArt.Clear();
            lostEnergy.Clear();
            bindingsOrb.Clear();
            bindingsOrbCount.Clear();
            spellEffects.Clear();
            revealUpcoming.Clear();

            // Every load starts in the click-to-start state with the full menu hidden.
            GlobalData.paused = true;
            startingPaused = true;
            startingDoublePaused = false;
            string line = "";
            defeatAlpha = 0.0f;
            playtime = 0;
            totalHearts = 0;
            Audio.SetVolume(Audio.musicVolume);
            sparkleParticles.Clear();
            GlobalData.percentFinishedLoading = 5;

            currLevelInfo = GlobalData.GetStringList(GlobalData.allLevelInfo[GlobalData.level], ',');
            levelSong = currLevelInfo[1];
            currentBackground = currLevelInfo[2];

            #region Read Data
            int line_number = 0;
            // The file is read once just to count lines, so loading progress can be given as a
            // fraction.
            int length = File.ReadLines("Content/levels/lvl" + GlobalData.level + ".xnb").Count();
            Audio.SilenceDynamicSounds();
            // The level file is read as comma-separated text lines.
            TextReader cereal = new StreamReader("Content/levels/lvl" + GlobalData.level + ".xnb");
            GlobalData.percentFinishedLoading = 10;
            while ((line = cereal.ReadLine()) != null)
            {
                line_number++;
                try
                {
	                List<string> input = GlobalData.GetStringList(line, ','); 
                    int loadStage = 0;
                    {
                        try
                        {
                            // Field 1 is the reveal stage. If it is missing or not a number, the
                            // stage stays 0, so such lines load immediately.
                            loadStage = Convert.ToInt32(input[1]);
                        }
                        catch (Exception) { }
                    }
                    #region Buffer Code
                    // Counts Bind- tags among the last four fields of each non-Art line into
                    // bindingsOrbCount, whatever the stage. This way bound art lasts until objects
                    // from later stages are gone too. For lines under four fields, the start index
                    // is clamped to 0: a two-field line checks fields 0 and 1.
                    for (int i = input.Count - 4; i < input.Count; i++)
                    {
                        if (i < 0) { i = 0; }
                        if (input[i].StartsWith("Bind-") && !input[0].StartsWith("Art"))
                        {
                            if (!bindingsOrbCount.ContainsKey(input[i]))
                            {
                                bindingsOrbCount.Add(input[i], 0);
                            }
                            bindingsOrbCount[input[i]]++;
                        }
                    }
                    #endregion
                    switch (input[0])
                    {
                        #region Special Commands
                        // Sets a static flag on Oscillation for the rest of this level.
                        case ("OscContinuous"):
                            Oscillation.continuous = true;
                            break;
                        // Preloads each texture named in the cutscene script's tab-separated
                        // "load" lines (first column, any case), taking the name from the third
                        // column. It then creates the opening cutscene, which Update plays before
                        // any gameplay. This happens only on a first load.
                        case ("CutsceneOpen"):
                            if (!reloaded)
                            {
                                TextureManager.GetTexture(TextureManager.ContentManagers.OpenCutscene, "skipcutscenemenu");
                                TextReader cor = new StreamReader("Content/" + input[1] + ".xnb");
                                string cutStr = "";
                                while ((cutStr = cor.ReadLine()) != null)
                                {
                                    List<string> parts = GlobalData.GetStringList(cutStr, '\t');
                                    if (parts[0].ToLower().Equals("load"))
                                    {
                                        TextureManager.GetTexture(TextureManager.ContentManagers.OpenCutscene, parts[2]);
                                    }
                                }
                                cor.Close();
                                cutscene = new Cutscene(input[1], false);
                            }
                            break;
                        // The closing cutscene's textures are preloaded only on a first load. Its
                        // name is stored on every load so EndLevel can still play it after a
                        // restart.
                        case ("CutsceneClose"):
                            if (!reloaded)
                            {
                                TextureManager.GetTexture(TextureManager.ContentManagers.CloseCutscene, "skipcutscenemenu");
                                TextReader cor = new StreamReader("Content/" + input[1] + ".xnb");
                                string cutStr = "";
                                while ((cutStr = cor.ReadLine()) != null)
                                {
                                    List<string> parts = GlobalData.GetStringList(cutStr, '\t');
                                    if (parts[0].ToLower().Equals("load"))
                                    {
                                        TextureManager.GetTexture(TextureManager.ContentManagers.CloseCutscene, parts[2]);
                                    }
                                }
                                cor.Close();
                            }                            
                            cutsceneClose = input[1];
                            break;
                        // Defines a named oscillation that objects join through Osc- tags. Fields
                        // 2–7 are x and y speeds, sizes and start values. A repeated name makes
                        // Dictionary.Add throw, and the outer catch logs it.
                        case ("Osc"):
                            float speedX = (float)Convert.ToDouble(input[2]);
                            float speedY = (float)Convert.ToDouble(input[3]);
                            int sizeX = Convert.ToInt32(input[4]);
                            int sizeY = Convert.ToInt32(input[5]);
                            float startX = (float)Convert.ToDouble(input[6]);
                            float startY = (float)Convert.ToDouble(input[7]);
                            Oscillation oscillation = new Oscillation(speedX, speedY, sizeX, sizeY, startX, startY);
                            GlobalData.oscillations.Add(input[1], oscillation);
                            break;
                        #endregion
                        #region Cutscene Commands
                        // Character commands run at stage 0 unless they carry a TR- tag. Other
                        // stages wait in revealUpcoming.
                        case ("Miranda"):
                            if (loadStage == 0)
                            {
                                if (input[input.Count - 1].StartsWith("TR-"))
                                { triggers.Add(new Trigger(line, input[input.Count - 1])); }
                                else
                                {
                                    switch (input[2])
                                    {
                                        case ("Place"):
                                            miranda.SetPos(new Vector2(Convert.ToInt32(input[3]), Convert.ToInt32(input[4])));
                                            break;
                                        case ("Run"):
                                            miranda.RunTo(new Vector2(Convert.ToInt32(input[3]), Convert.ToInt32(input[4])));
                                            break;
                                        case ("RandomRun"):
                                            miranda.StartRandomRunning(Convert.ToDouble(input[3]));
                                            break;
                                        case ("Scale"):
                                            miranda.SetScale((float)Convert.ToDouble(input[3]));
                                            break;
                                        case ("RandomRunEnd"):
                                            miranda.EndRandomRunning();
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                if (!revealUpcoming.ContainsKey(loadStage))
                                { revealUpcoming.Add(loadStage, new List<string>()); }
                                revealUpcoming[loadStage].Add(line);
                            }
                            break;
                        #endregion
                        #region Backgrounds and Level Attributes
                        // Art textures for every stage are preloaded on a first load. Multi-frame
                        // art uses the base name plus a two-digit frame number: base X with 3
                        // frames loads X01, X02, X03, and frame 12 loads X12.
                        case ("Art"):
                            if (!reloaded)
                            {
                            if (Convert.ToInt32(input[4]) > 1)
                            {
                                for (int aniStage = 1; aniStage <= Convert.ToInt32(input[4]); aniStage++)
                                {
                                    if (aniStage < 10)
                                    { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, input[3] + "0" + aniStage); }
                                    else
                                    { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, input[3] + aniStage); }
                                }
                            }
                            else
                            { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, input[3]); }
                            }
                            switch (loadStage)
                            {
                                case (0):
                                    if (input[input.Count - 1].StartsWith("TR-"))
                                    { triggers.Add(new Trigger(line, input[input.Count - 1])); }
                                    else
                                    {
                                        int removeStage = Convert.ToInt32(input[2]);
                                        int posX = Convert.ToInt32(input[6]);
                                        int posY = Convert.ToInt32(input[7]);
                                        float scale = (float)Convert.ToDouble(input[8]);
                                        bool flipHoriz = Convert.ToBoolean(input[9]);
                                        int frameCount=Convert.ToInt32(input[4]),msPerFrame=Convert.ToInt32(input[5]);   //images with multiple animation frames must have an image animationStage set beforehand.  This extention means that a background or animation must animate one stage at a time before going to the next is mandatory
                                        
                                        paperDolls.Add(ID, new Displays(input[3], new Vector2(posX, posY), scale, flipHoriz, removeStage, frameCount, msPerFrame));
                                        for (int i = 8; i < input.Count; i++)
                                        {
                                            if (input[i].StartsWith("Ang"))
                                            {
                                                paperDolls[ID].SetAngle((float)Convert.ToDouble(input[i].Substring(4)));
                                            }
                                            else if (input[i].StartsWith("Rot"))
                                            {
                                                paperDolls[ID].SetRotSpeed((float)Convert.ToDouble(input[i].Substring(4)));
                                            }
                                        }
                                        CheckBindAndOsc(input, true, ID);
                                        ID++;
                                    }
                                    break;
                                default:
                                    {
                                        if (!revealUpcoming.ContainsKey(loadStage))
                                        { revealUpcoming.Add(loadStage, new List<string>()); }
                                        revealUpcoming[loadStage].Add(line);
                                    }
                                    break;
                            }
                            break;
                        #endregion
                        #region Orbs And Displays
                        // Hearts are counted before the stage check, so hearts in later stages or
                        // behind triggers count toward totalHearts too.
                        case ("Orb"):
                            string type = input[6];

                            #region Cutscene Information Collection Section
                            if (type.Equals("H"))
                            { totalHearts++; }
                            #endregion
                            switch (loadStage)
                            {
                                case (0):
                                    if (input[input.Count - 1].StartsWith("TR-"))
                                    { triggers.Add(new Trigger(line, input[input.Count - 1])); }
                                    else
                                    {
                                        int revealRemove = Convert.ToInt32(input[2]);
                                        int xPos = Convert.ToInt32(input[3]);
                                        int yPos = Convert.ToInt32(input[4]);
                                        int size = Convert.ToInt32(input[5]);

                                        // Stage-0 objects are created without BeginFadeIn, unlike
                                        // those made later by LoadLevelChunk.
                                        switch (type)
                                        {
                                            case ("O"):
                                                Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Enemy, size));
                                                Enemies[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("G"):
                                                Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.HealingOrb, size));
                                                Enemies[ID].timeToHeal = Convert.ToInt32(input[7]);
                                                Enemies[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("F"):
                                                Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.FreeEnergy, size));
                                                Enemies[ID].Speed = Convert.ToInt32(input[7]);
                                                Enemies[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("T"):
                                                Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Turret, size));
                                                Enemies[ID].TimeToShoot = Convert.ToInt32(input[7]) * 1000;
                                                Enemies[ID].blastSpeed = Convert.ToInt32(input[8]);
                                                Enemies[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("E"):
                                                Emitters.Add(ID, new EnergyEmitter(Convert.ToInt32(input[8]), Convert.ToInt32(input[7]), size, Convert.ToInt32(input[9]), new Vector2(xPos, yPos)));
                                                Emitters[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            // The player is not stored in a dictionary and takes
                                            // no ID.
                                            case ("P"):
                                                player = new Orb(new Vector2(xPos, yPos), OrbType.Player, size);
                                                break;
                                            case ("H"):
                                                Enemies.Add(ID, new Orb(new Vector2(xPos, yPos), OrbType.Heart, size));
                                                Enemies[ID].TimeToShoot = Convert.ToInt32(input[7]) * 1000;
                                                Enemies[ID].blastSpeed = Convert.ToInt32(input[8]);
                                                Enemies[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;

                                            #region Spell Types
                                            case ("R"):
                                            case ("R2"):
                                                Spells.Add(ID, new Spell(SpellType.Reveal, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("M"):
                                                Leeches.Add(ID, new Leech(input[7], new Vector2(xPos, yPos), size, LeechType.Miasma, 0));
                                                if (input.Count >= 10)
                                                {
                                                    Leeches[ID].TimeToShoot = Convert.ToInt32(input[8]) * 1000;
                                                    Leeches[ID].blastSpeed = Convert.ToInt32(input[9]);
                                                }
                                                Leeches[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("L"):
                                                float leechspeedMin = (float)Convert.ToDouble(input[7]);

                                                Leeches.Add(ID, new Leech(input[8], new Vector2(xPos, yPos), size, LeechType.Random, leechspeedMin));
                                                if (input.Count >= 11)
                                                {
                                                    Leeches[ID].TimeToShoot = Convert.ToInt32(input[9]) * 1000;
                                                    Leeches[ID].blastSpeed = Convert.ToInt32(input[10]);
                                                }
                                                Leeches[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("C"):
                                                float leechcspeedMin = (float)Convert.ToDouble(input[7]);

                                                Leeches.Add(ID, new Leech(input[8], new Vector2(xPos, yPos), size, LeechType.Chaser, leechcspeedMin));
                                                if (input.Count >= 11)
                                                {
                                                    Leeches[ID].TimeToShoot = Convert.ToInt32(input[9]) * 1000;
                                                    Leeches[ID].blastSpeed = Convert.ToInt32(input[10]);
                                                }
                                                Leeches[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            case ("S"):
                                            case ("S2"):
                                                Spells.Add(ID, new Spell(SpellType.Shield, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("Y"):
                                            case ("Y2"):
                                                Spells.Add(ID, new Spell(SpellType.ShieldAbsorb, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("Z"):
                                            case ("Z2"):
                                                Spells.Add(ID, new Spell(SpellType.SummonSpirit, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("W"):
                                            case ("W2"):
                                                Spells.Add(ID, new Spell(SpellType.ShieldMirror, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("X"):
                                            case ("X2"):
                                                Spells.Add(ID, new Spell(SpellType.LeechDestroy, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("Q"):
                                            case ("Q2"):
                                                Spells.Add(ID, new Spell(SpellType.TimeStop, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            case ("U"):
                                            case ("U2"):
                                                Spells.Add(ID, new Spell(SpellType.Conversion, new Vector2(xPos, yPos), size, type.Contains('2')));
                                                Spells[ID].revealStageRemove = revealRemove;
                                                if (input.Count > 7)
                                                {
                                                    try
                                                    {
                                                        Spells[ID].Hidden = Convert.ToBoolean(input[7]);
                                                    }
                                                    catch (Exception) { }
                                                }
                                                ID++;
                                                break;
                                            #endregion
                                            case ("B"):
                                                int yieldStored = Convert.ToInt32(input[7]);
                                                Bombs.Add(ID, new Bomb(new Vector2(xPos, yPos), size, yieldStored, blastTextures));
                                                Bombs[ID].revealStageRemove = revealRemove;
                                                ID++;
                                                break;
                                            default:
                                                break;
                                        }
                                        CheckBindAndOsc(input, false, ID - 1);
                                    }
                                    break;
                                default:
                                    if (!revealUpcoming.ContainsKey(loadStage))
                                    { revealUpcoming.Add(loadStage, new List<string>()); }
                                    revealUpcoming[loadStage].Add(line);
                                    break;
                            }
                            break;
                        // IGD lines go to IGD whatever their stage, keyed by the stage in field 3.
                        // For type "I", field 6 is the texture base name and field 7 the frame
                        // count, preloaded with the same two-digit rule as Art.
                        case ("IGD"):
                            #region Prestore IGD images
                            if (!reloaded)
                            {
                                if (input[1].Equals("I"))
                                {
                                    string baseStr = input[6];
                                    int aniStages = Convert.ToInt32(input[7]);
                                    if (aniStages > 1)
                                    {
                                        for (int j = 1; j <= aniStages; j++)
                                        {
                                            if (j < 10)
                                            { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, baseStr + "0" + j); }
                                            else
                                            { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, baseStr + j); }
                                        }
                                    }
                                    else
                                    { TextureManager.GetTexture(TextureManager.ContentManagers.InGameDisplays, baseStr); }
                                }
                            }
                            #endregion
                            int stageLvlIGD = Convert.ToInt32(input[3]);
                            #region ALL IGD Types
                            IGD.Add(stageLvlIGD, line);
                            #endregion
                            break;
                        #endregion
                        default:
                            break;
                    }
                }
                catch (Exception e)
                { Console.WriteLine(e.ToString()); }
                GlobalData.percentFinishedLoading = (int)(10 + ((float)line_number / length) * 89);
            }
            // Shield time in milliseconds from level info field 11. TimeStop and LeechDestroy
            // reuse it as their duration.
            player.shieldTimeTotal = Convert.ToInt32(currLevelInfo[11]);
            #endregion
            cereal.Close();
            // Puts shadows where stage-1 objects will appear, then moves IGD to its first reveal
            // and refreshes it once with no elapsed time.
            LoadShadowLayer();
            IGD.NextReveal();
            IGD.Update(0, true);
            Console.WriteLine("Ending load level {0}", GlobalData.level);
        }
        /// <summary>
        /// Overload for spells that need no position. Only Conversion uses the centre.
        /// </summary>
        private void CastSpell(SpellType type, bool greater, bool silent)
        { CastSpell(type, greater, Vector2.Zero, silent); }
        /// <summary>
        /// Applies a spell's effect and, unless silent, plays its cue and adds a SpellEffect for
        /// its background and animation. RemoveDeadGameObjects calls it when a spell orb's size is
        /// drained to 0, passing the spell's position for Conversion.
        /// </summary>
        private void CastSpell(SpellType type, bool greater, Vector2 center, bool silent)
        {

            string soundName = "";
            string spellName = "";
            string AnimName = "";
            switch (type)
            {
                case (SpellType.Reveal):
                    // Reveal moves to the next stage, which loads new objects, fades expiring ones
                    // and replaces the shadows.
                    RevealNext();
                    soundName = "Lev_Stat_Reveal_Cast";
                    spellName = "RevealCastBackground";
                    AnimName = "RevealCast";
                    break;
                case (SpellType.Shield):
                    player.GetShield(false);
                    if (greater) { player.GreaterSpell(); }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "ShieldCastBackground";
                    AnimName = "ShieldCast";
                    break;
                case (SpellType.ShieldAbsorb):
                    player.GetShield(true);
                    if (greater) { player.GreaterSpell(); }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "ShieldAbsorbBackground";
                    AnimName = "ShieldAbsorbCast";
                    break;
                case (SpellType.SummonSpirit):
                    // The greater form breaks every non-free-energy orb into free-energy orbs of
                    // random size 1–10 until its particles are used up. 23 particles could become
                    // 7, 10 and 6. Keys are copied first because new orbs are added during the
                    // loop. revealStageRemove 1000 is matched by RevealNext only after 1001
                    // reveals.
                    if (greater)
                    {
                        //all orbs release their energy
                        List<int> keys = Enemies.Keys.ToList();
                        foreach (int id in keys)
                        {
                            if (Enemies[id].type != OrbType.FreeEnergy)
                            {
                                Enemies[id].BeginFadeOut();
                                int size = Enemies[id].Particles;
                                while (size > 0)
                                {
                                    int sizer = GlobalData.rand.Next(1, 11);
                                    if (sizer > size) { sizer = size; }
                                    size -= sizer;
                                    Enemies.Add(ID++, new Orb(Enemies[id].center, OrbType.FreeEnergy, sizer));
                                    Enemies[ID - 1].revealStageRemove = 1000;
                                    // Speed is an integer 3–6 plus a fraction below 1, so it falls
                                    // in [3, 7). The lesser form below gives [3, 6).
                                    Enemies[ID - 1].Speed = GlobalData.rand.Next(3, 7) + (float)GlobalData.rand.NextDouble();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The lesser form picks the orb with the most particles, free energy
                        // included. On a tie the first one found is kept. With no orbs, maxSizeId
                        // stays -1 and nothing happens.
                        int maxSize = -1;
                        int maxSizeId = -1;
                        foreach (int id in Enemies.Keys)
                        {
                            if (Enemies[id].Particles > maxSize)
                            {
                                maxSize = Enemies[id].Particles;
                                maxSizeId = id;
                            }
                        }

                        bool can = false;
                        if (Enemies.ContainsKey(maxSizeId))
                        {
                            Enemies[maxSizeId].BeginFadeOut();
                            can = true;
                        }
                        if (can)
                        {
                            while (maxSize > 0)
                            {
                                int sizer = GlobalData.rand.Next(1, 11);
                                if (sizer > maxSize) { sizer = maxSize; }
                                maxSize -= sizer;
                                Enemies.Add(ID++, new Orb(Enemies[maxSizeId].center, OrbType.FreeEnergy, sizer));
                                Enemies[ID - 1].revealStageRemove = 1000;
                                Enemies[ID - 1].Speed = GlobalData.rand.Next(3, 6) + (float)GlobalData.rand.NextDouble();
                            }
                        }
                    }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "SummonSpiritBackground";
                    AnimName = "SummonSpiritCast";
                    break;
                case (SpellType.ShieldMirror):
                    player.GetMirrorShield();
                    if (greater) { player.GreaterSpell(); }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "ShieldMirrorBackground";
                    AnimName = "ShieldMirrorCast";
                    break;
                case (SpellType.LeechDestroy):
                    // The leech timer lasts shieldTimeTotal milliseconds, or double that for the
                    // greater form. The first scared-state flip comes at 3000 ms left.
                    GlobalData.LeechDestroyTimer = player.shieldTimeTotal;
                    LeechScaredTime = 3000;
                    GlobalData.LeechScared = true;
                    if (greater) { GlobalData.LeechDestroyTimer *= 2; }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "LeechDestroyBackground";
                    AnimName = "LeechDestroyCast";
                    break;
                case (SpellType.TimeStop):
                    // Speed drops to 0 for shieldTimeTotal milliseconds, doubled when greater.
                    // Update then brings it back by 0.01 per frame.
                    GlobalData.TimeStopTimer = player.shieldTimeTotal;
                    if (greater) { GlobalData.TimeStopTimer *= 2; }
                    GlobalData.SpeedMod = 0.0f;
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "TimeStopBackground";
                    AnimName = "TimeStopCast";
                    break;
                // Within 350 units of the centre, or 700 when greater, each non-free-energy orb
                // becomes a free-energy orb with the same particle count, and each leech dies. A
                // converted heart lowers totalHearts, which can end the level. Key lists are
                // copied because the dictionaries change during the loop.
                case (SpellType.Conversion):
                    int conversionRange = 350;
                    if (greater) { conversionRange = 700; }
                    List<int> Fragments = new List<int>();
                    Fragments.AddRange(Enemies.Keys);
                    foreach (int e in Fragments)
                    {
                        if (Enemies[e].type != OrbType.FreeEnergy && Vector2.Distance(Enemies[e].center, center) <= conversionRange)
                        {
                            Enemies.Add(ID++, new Orb(Enemies[e].center, OrbType.FreeEnergy, Enemies[e].Particles));
                            if (Enemies[e].type == OrbType.Heart)
                            { totalHearts--; }
                            Enemies.Remove(e);
                        }
                    }
                    Fragments = new List<int>();
                    Fragments.AddRange(Leeches.Keys);
                    foreach (int l in Fragments)
                    {
                        if (Vector2.Distance(Leeches[l].center, center) <= conversionRange)
                        { Leeches[l].Die(); }
                    }
                    soundName = "Lev_Stat_Shield_Cast";
                    spellName = "ConversionBackground";
                    AnimName = "ConversionCast";
                    break;
            }
            // A silent spell still takes effect but plays no cue and adds no visual effect.
            if (!silent)
            {
                Audio.sfxSoundBank.GetCue(soundName).Play();
                spellEffects.Add(new SpellEffect(spellName, AnimName, "WhiteScreen", false));
            }
        }
        /// <summary>
        /// Lets a shadow follow the same named oscillations as the object it stands for, by reading
        /// Osc- tags from the line's last five fields. Lines with fewer than five fields are
        /// skipped.
        /// </summary>
        private void CheckShadowOsc(List<string> input, int index)
        {
            if (input.Count < 5) { return; }    //can't have all empty fields.
            List<string> tests = new List<string>();
            tests.Add(input[input.Count - 1]);
            tests.Add(input[input.Count - 2]);
            tests.Add(input[input.Count - 3]);
            tests.Add(input[input.Count - 4]);
            tests.Add(input[input.Count - 5]);

            foreach (string s in tests)
            {
                if (s.StartsWith("Osc-"))
                {
                    string oName = s.Substring(4);
                    Shadows[index].oscNames.Add(oName);
                }
            }
        }
        /// <summary>
        /// Reads the last five fields of a level line. Each Bind- field, kept as the full string
        /// with its prefix, adds index to bindingsArt or bindingsOrb. Each Osc- field attaches the
        /// name after the four-character prefix to the object at index, searching Enemies, Leeches,
        /// Spells and then Bombs for non-art lines. The player takes no ID, so its tags are not
        /// attached to it here.
        /// </summary>
        private void CheckBindAndOsc(List<string> input, bool art, int index)
        {
            if (input.Count < 5) { return; }    //can't have all empty fields.
            List<string> tests = new List<string>();
            tests.Add(input[input.Count - 1]);
            tests.Add(input[input.Count - 2]);
            tests.Add(input[input.Count - 3]);
            tests.Add(input[input.Count - 4]);
            tests.Add(input[input.Count - 5]);

            foreach (string s in tests)
            {
                if (s.StartsWith("Bind-"))
                {
                    if (art)
                    {
                        if (!bindingsArt.ContainsKey(s))
                        {
                            bindingsArt.Add(s, new List<int>());
                        }
                        bindingsArt[s].Add(index);
                    }
                    else
                    {
                        if (!bindingsOrb.ContainsKey(s))
                        {
                            bindingsOrb.Add(s, new List<int>());
                        }
                        bindingsOrb[s].Add(index);
                    }
                }
                if (s.StartsWith("Osc-"))
                {
                    string oName = s.Substring(4);
                    if (art)
                    {
                        paperDolls[index].oscNames.Add(oName);
                    }
                    else
                    {
                        if (Enemies.ContainsKey(index))
                        {
                            Enemies[index].oscNames.Add(oName);
                        }
                        else if (Leeches.ContainsKey(index))
                        {
                            Leeches[index].oscNames.Add(oName);
                        }
                        else if (Spells.ContainsKey(index))
                        {
                            Spells[index].oscNames.Add(oName);
                        }
                        else if (Bombs.ContainsKey(index))
                        {
                            Bombs[index].oscNames.Add(oName);
                        }
                    }
                }
            }
        }
        #endregion
        #region Conditionals
        /// <summary>
        /// Inactive blasts never hit. A purified blast hits the first non-free-energy orb whose
        /// centre is nearer than that orb's size. The particles the orb loses become one
        /// free-energy orb at the blast with speed 4: an orb dropping from 30 to 22 spawns an
        /// 8-particle orb. Other blasts hit when within the player's size of the player's centre.
        /// </summary>
        private bool HitTarget(Blast b)
        {
            if (!b.active) { return false; }
            if (b.purified)
            {
                foreach (int e in Enemies.Keys)
                {
                    if (Enemies[e].type != OrbType.FreeEnergy && Vector2.Distance(b.EmitterLocation, Enemies[e].center) < Enemies[e].CurrentSize)
                    {
                        List<int> explode = new List<int>();
                        explode.Add((int)TextureManager.ParticleTexture.Blast1); explode.Add((int)TextureManager.ParticleTexture.Blast2); explode.Add((int)TextureManager.ParticleTexture.Blast3);
                        if (Enemies[e].type == OrbType.Heart) { explode.Add((int)TextureManager.ParticleTexture.RedParticle); explode.Add((int)TextureManager.ParticleTexture.RedParticle); }
                        else { explode.Add((int)TextureManager.ParticleTexture.PurpleParticle); explode.Add((int)TextureManager.ParticleTexture.PurpleParticle); }
                        explosions.Add(new Explosion(explode, b.EmitterLocation, b.Power * 2, false));
                        int currParts = Enemies[e].Particles;
                        Enemies[e].GetHit(b.Power, false);
                        Enemies.Add(ID++, new Orb(b.EmitterLocation, OrbType.FreeEnergy, currParts - Enemies[e].Particles));
                        Enemies[ID - 1].Speed = 4;
                        b.Inactivate();
                        return true;
                    }
                }
                return false;
            }
            else
            { return (Vector2.Distance(b.EmitterLocation, player.center) < player.CurrentSize); }
        }
        /// <summary>
        /// Force-kills every orb, leech, spell, emitter and bomb and inactivates every blast once
        /// the last heart is gone. Art and one-shot displays are left alone, so
        /// NoEndingAnimationsRunning can wait for them.
        /// </summary>
        private void PrepEndLevel()
        {
            foreach (Orb o in Enemies.Values)
            { o.ForceKill(); }
            foreach (Leech l in Leeches.Values)
            { l.ForceKill(); }
            foreach (Spell s in Spells.Values)
            { s.ForceKill(); }
            foreach (EnergyEmitter e in Emitters.Values)
            { e.ForceKill(); }
            foreach (Blast b in blasts)
            { b.Inactivate(); }
            foreach (Bomb b in Bombs.Values)
            { b.ForceKill(); }
        }
        /// <summary>
        /// Same gap test as UpdateMagneticPull: centre distance minus both sizes, compared with the
        /// larger size times a multiplier. Sizes 10 and 20 with centres 70 apart give a gap of 40,
        /// within range at 2.0 but not at 1.3.
        /// </summary>
        private bool WithinRangeShared(Vector2 pos, float size, Orb good, double distanceMult)
        {
            float distance = Vector2.Distance(pos, good.center);
            distance -= size;
            distance -= good.CurrentSize;
            return distance <= Math.Max(size, good.CurrentSize) * distanceMult;
        }
        private bool AlmostWithinRangey(Vector2 pos, float size, Orb good)
        {
            return WithinRangeShared(pos,size,good,2.0);
        }
        private bool WithinRangey(Vector2 pos, float size, Orb good)
        {
            return WithinRangeShared(pos, size, good, 1.3);
        }
        private bool WithinCloseRangey(Vector2 pos, float size, Orb good)
        {
            return WithinRangeShared(pos, size, good, 0.1);
        }
        /// <summary>
        /// Fades out the current shadows and creates new ones for each line queued for the next
        /// stage, hinting where upcoming objects will appear.
        /// </summary>
        private void LoadShadowLayer()
        {
            foreach (Leech l in Shadows.Values)
            {
                l.BeginFadeOut();
            }
            if (revealUpcoming.ContainsKey(revealLevel + 1))
            {
                foreach (string s in revealUpcoming[revealLevel + 1])
                {
                    CreateShadow(s);
                }
            }
            
        }
        #endregion
        #region Reveal Methods
        /// <summary>
        /// The order matters. The stage number goes up first, IGD advances, and the new stage's
        /// lines load, with TR- lines becoming triggers. Then every object whose revealStageRemove
        /// equals the stage just left starts fading; at the first reveal those are objects tagged
        /// 0. Shadows are rebuilt last for the following stage.
        /// </summary>
        private void RevealNext()
        {
            revealLevel++;
            IGD.NextReveal();
            if (revealUpcoming.ContainsKey(revealLevel))
            {
                foreach (string s in revealUpcoming[revealLevel])
                {
                    LoadLevelChunk(s, false);
                }
            }
            foreach (Orb o in Enemies.Values)
            {
                if (o.revealStageRemove == revealLevel - 1)
                {
                    o.BeginFadeOut();
                }
            }
            foreach (Spell s in Spells.Values)
            {
                if (s.revealStageRemove == revealLevel - 1)
                {
                    s.BeginFadeOut();
                }
            }
            foreach (Leech l in Leeches.Values)
            {
                if (l.revealStageRemove == revealLevel - 1)
                {
                    l.BeginFadeOut();
                }
            }
            foreach (Bomb b in Bombs.Values)
            {
                if (b.revealStageRemove == revealLevel - 1)
                {
                    b.BeginFadeOut();
                }
            }
            foreach (EnergyEmitter e in Emitters.Values)
            {
                if (e.revealStageRemove == revealLevel - 1)
                {
                    e.BeginFadeOut();
                }
            }
            foreach (Displays d in paperDolls.Values)
            {
                if (d.revealStageRemove == revealLevel - 1)
                {
                    d.BeginFadeOut();
                }
            }
            LoadShadowLayer();
        }
        #endregion
        #region DeadObjectMethods
        /// <summary>
        /// Non-repeating 29-frame animation at 33 ms per frame, about 957 ms, so
        /// NoEndingAnimationsRunning holds the win until it finishes. Its remove stage of 1000
        /// keeps ordinary reveals from fading it.
        /// </summary>
        private void CreateHeartDeathEffect(Vector2 center)
        {
            Displays deathEffect = new Displays("Animations\\enemyDie\\enemyDieEffect00", center - new Vector2(215, 205.5f), 1.0f, false, 1000, 29, 33);
            deathEffect.repeats = false;
            paperDolls.Add(ID, deathEffect);
            ID++;
        }
        /// <summary>
        /// Each pass copies the keys first because entries are removed while walking them. Objects
        /// that leave also come off their Bind- lists and lower bindingsOrbCount. Any tag that
        /// reaches zero makes its bound art flash out and drops the binding.
        /// </summary>
        private void RemoveDeadGameObjects()
        {
            #region Removal Code
            List<int> keys = new List<int>();
            foreach (int i in paperDolls.Keys)
            { keys.Add(i); }
            foreach (int i in keys)
            {
                if (paperDolls[i].remove) { paperDolls.Remove(i); }
            }

            for (int i=0;i<spellEffects.Count;i++)
            {
                if (spellEffects[i].remove)
                {
                    spellEffects.RemoveAt(i);
                    i--;
                }
            }

            keys.Clear();
            foreach (int i in Enemies.Keys)
            { keys.Add(i); }

            foreach (int i in keys)
            {
                // An orb leaves when drained to size 0 or when its fade-out finishes. Any leaving
                // heart lowers totalHearts, but only a drained heart gets the death animation.
                if (Enemies[i].CurrentSize == 0 || Enemies[i].remove)
                {
                    if (Enemies[i].type == OrbType.Heart)
                    {
                        totalHearts--;
                        if (Enemies[i].CurrentSize == 0)
                        {
                            CreateHeartDeathEffect(Enemies[i].center);
                        }
                    }
                    Enemies.Remove(i);
                    foreach (string o in bindingsOrb.Keys)
                    {
                        // Walks the list by index because each match is removed from the same
                        // list.
                        for (int j=0;j<bindingsOrb[o].Count;j++)
                        {
                            if (i == bindingsOrb[o][j])
                            {
                                bindingsOrbCount[o]--;
                                bindingsOrb[o].Remove(i);
                            }
                        }
                    }
                }
            }

            keys.Clear();
            foreach (int i in Shadows.Keys)
            { keys.Add(i); }

            foreach (int i in keys)
            {
                if (Shadows[i].remove) 
                {
                    Shadows.Remove(i); 
                }
            }

            keys.Clear();
            foreach (int i in Emitters.Keys)
            { keys.Add(i);}

            foreach (int i in keys)
            {
                if (Emitters[i].remove)
                {
                    Emitters.Remove(i);
                    foreach (string o in bindingsOrb.Keys)
                    {
                        foreach (int j in bindingsOrb[o])
                        {
                            if (j == i)
                            {
                                bindingsOrbCount[o]--;
                                bindingsOrb[o].Remove(i);
                                break;
                            }
                        }
                    }
                }
            }

            #region Spell Removal
            keys.Clear();
            foreach (int i in Spells.Keys)
            { keys.Add(i); }

            foreach (int i in keys)
            {
                // A spell drained to 0 is cast as it leaves. One removed after fading, for example
                // at a reveal or level end, is dropped without casting.
                if ((Spells[i].CurrentSize == 0 || Spells[i].remove))
                {
                    switch (Spells[i].MyType)
                    {
                        case(SpellType.Reveal):
                        case(SpellType.Shield):
                        case(SpellType.ShieldAbsorb):
                        case(SpellType.SummonSpirit):
                        case(SpellType.ShieldMirror):
                        case(SpellType.LeechDestroy):
                        case(SpellType.TimeStop):
                            if (!Spells[i].remove)
                            {
                                CastSpell(Spells[i].MyType, false, Spells[i].IsSilent);
                            }
                            break;
                        case (SpellType.Conversion):
                            if (!Spells[i].remove)
                            {
                                CastSpell(SpellType.Conversion, false, Spells[i].center, Spells[i].IsSilent);
                            }
                            break;
                    }
                    Spells.Remove(i);
                    foreach (string o in bindingsOrb.Keys)
                    {
                        foreach (int j in bindingsOrb[o])
                        {
                            if (j == i)
                            {
                               bindingsOrbCount[o]--;
                               bindingsOrb[o].Remove(i);
                               break;
                            }
                        }
                    }
                }
            }
            #endregion
            keys.Clear();
            foreach (int i in Leeches.Keys)
            { keys.Add(i); }

            foreach (int i in keys)
            {
                if (Leeches[i].remove) 
                {
                    Leeches.Remove(i); 
                    foreach (string o in bindingsOrb.Keys)
                    {
                        foreach (int j in bindingsOrb[o])
                        {
                            if (j == i)
                            {
                                bindingsOrbCount[o]--;
                                bindingsOrb[o].Remove(i);
                                break;
                            }
                        }
                    }
                }
            }

            keys.Clear();
            foreach (int i in Bombs.Keys)
            {
                keys.Add(i);
            }

            foreach (int i in keys)
            {
                // A bomb drained to size 0 explodes as it leaves. One that faded out does not.
                if ((Bombs[i].CurrentSize == 0 || Bombs[i].remove))
                {
                    if (!Bombs[i].remove)
                    { ExplodeBomb(i); }
                    Bombs.Remove(i);
                    foreach (string o in bindingsOrb.Keys)
                    {
                        foreach (int j in bindingsOrb[o])
                        {
                            if (j == i)
                            {
                                bindingsOrbCount[o]--;
                                bindingsOrb[o].Remove(i);
                                break;
                            }
                        }
                    }
                }
            }
            #endregion
            #region ArtBindRemoval
            //for all art bindings whose bound objects are all gone, flash the art out and drop the binding
            List<string> artKeys = new List<string>();
            foreach (string n in bindingsArt.Keys)
            { artKeys.Add(n); }
            foreach (string n in artKeys)
            {
                if (bindingsOrbCount[n] == 0)
                {
                    foreach (int i in bindingsArt[n])
                    {
                        if (paperDolls.ContainsKey(i))
                        {
                            paperDolls[i].BeginFlashDeath();
                        }
                    }
                    bindingsArt.Remove(n);
                    bindingsOrb.Remove(n);
                    bindingsOrbCount.Remove(n);
                }
            }
            #endregion
        }
        #endregion

        private void ExplodeBomb(int index)
        {
            // A bomb already force-killed, as PrepEndLevel does, does not go off. After a loss it
            // still plays its sound but deals no damage.
            if (!Bombs[index].Killed)
            {
                Audio.sfxSoundBank.GetCue("Lev_Stat_Bomb").Play();
                if (!GlobalData.levelLost)
                {
                    // Damage is a sixth of the player's particles, but at least 9: 120 particles
                    // lose 20, 30 particles lose 9.
                    player.GetHit(Math.Max(player.Particles / 6, 9), true);
                    explosions.Add(new Explosion(blastTextures, Bombs[index].center, 150, true));
                    whiteScreenAlpha = 0.5f;
                    if (!player.shielded)
                    { miranda.Knockdown(); }
                }
            }
        }
        /// <summary>
        /// Total particles held by all orbs of the given type, as opposed to OrbCount below, which
        /// counts the orbs.
        /// </summary>
        public int OrbSize(OrbType type)
        {
            int total = 0;
            foreach (Orb o in Enemies.Values)
            {
                if (o.type == type) { total += o.Particles; }
            }
            return total;
        }
        public int OrbCount(OrbType type)
        {
            int total = 0;
            foreach (Orb o in Enemies.Values)
            {
                if (o.type == type) { total++; }
            }
            return total;
        }
        /// <summary>
        /// Loss comes first: a player at size 0 sets the lost and paused flags, and the defeat
        /// screen takes over. Victory takes two steps. The first frame with no hearts clears the
        /// field; later frames wait for one-shot animations before calling EndLevel.
        /// </summary>
        private void WinLoseConditions()
        {
            if (GlobalData.levelLost) { return; }
            if (player.CurrentSize == 0)
            {
                GlobalData.levelLost = true;
                Audio.sfxSoundBank.GetCue("Lev_Stat_Death").Play();
                GlobalData.paused = true;
                return;
            }
            if (totalHearts == 0)      //if the player is in a winning state without victory marked
            {
                if (!levelWon)
                {
                    PrepEndLevel();
                    levelWon = true;
                }
                else if (NoEndingAnimationsRunning())
                {
                    EndLevel();
                }
            }
        }
        /// <summary>
        /// With a closing cutscene, the first call starts it and replaces the name with the marker
        /// Update looks for. Because Update skips gameplay while a cutscene runs, this branch and
        /// the volume cuts run once. Without one, it goes straight to the Win screen and scores,
        /// guarded against an ongoing screen change.
        /// </summary>
        private void EndLevel()
        {
            if (cutsceneClose.Length > 0)
            {
                cutscene = new Cutscene(cutsceneClose, true);
                cutsceneClose = "fhgwagads";
            }
            if (cutscene != null)
            {
                // Each gameplay sound-loop volume drops once by a fifth of the effects volume,
                // clamped at 0, before the cutscene plays.
                if (Audio.playerAbsorbVol > 0)
                {
                    Audio.playerAbsorbVol -= 0.2f * Audio.sfxVolume;
                    if (Audio.playerAbsorbVol < 0) { Audio.playerAbsorbVol = 0; }
                }
                if (Audio.enemyAbsorbVol > 0)
                {
                    Audio.enemyAbsorbVol -= 0.2f * Audio.sfxVolume;
                    if (Audio.enemyAbsorbVol < 0) { Audio.enemyAbsorbVol = 0; }
                }
                if (Audio.magicAbsorbVol > 0)
                {
                    Audio.magicAbsorbVol -= 0.2f * Audio.sfxVolume;
                    if (Audio.magicAbsorbVol < 0) { Audio.magicAbsorbVol = 0; }
                }
                if (Audio.shieldActiveVol > 0)
                {
                    Audio.shieldActiveVol -= 0.2f * Audio.sfxVolume;
                    if (Audio.shieldActiveVol < 0) { Audio.shieldActiveVol = 0; }
                }
                Audio.SetDynamicSounds();
            }
            if (cutscene == null && !ScreenManager.ChangingScreens)
            {
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Win);
                CalculateScore();
            }
        }
        /// <summary>
        /// Any display that does not repeat, such as a heart death animation, counts as an ending
        /// animation still playing.
        /// </summary>
        private bool NoEndingAnimationsRunning()
        { 
            foreach (Displays d in paperDolls.Values)
            {
                if (!d.repeats) { return false; }
            }
            return true;
        }
        #region Pause/Unpause Methods
        private void Pause()
        {
            GlobalData.paused = true;
        }
        /// <summary>
        /// From the menu opened over the click-to-start prompt, resuming just closes the menu and
        /// returns to the prompt. Otherwise play starts. Either way, the mouse is moved onto the
        /// player's centre and the tracked position is set to match.
        /// </summary>
        private void Unpause()
        {
            if (startingDoublePaused)
            { startingDoublePaused = false; }
            else
            {
                startingPaused = false;
                GlobalData.paused = false;
            }
            Game1.debugger.AddDebugMessage("The current level is " + GlobalData.level, Debugger.DebugType.MousePositioning);
            Game1.debugger.AddDebugMessage("Starting game.  Current Mouse Position=" + (int)Controls.currentMousePosition.X + "," + (int)Controls.currentMousePosition.Y, Debugger.DebugType.MousePositioning);
            Game1.debugger.AddDebugMessage("Setting mouse position to " + (int)player.center.X + "," + (int)player.center.Y, Debugger.DebugType.MousePositioning);
            Controls.SetMouse((int)player.center.X, (int)player.center.Y);
            Controls.currentMousePosition.X = (int)player.center.X; Controls.currentMousePosition.Y = (int)player.center.Y;
        }
        #endregion
        #region Create Shadow
        /// <summary>
        /// Makes a shadow leech with the Leech1 texture at an upcoming orb's position and size.
        /// Only Orb lines with the listed single-letter codes get one; codes with a 2 suffix and P
        /// match none.
        /// </summary>
        private void CreateShadow(string sdata)
        {
            List<string> input = GlobalData.GetStringList(sdata,',');
            try
            {
                    switch (input[0])
                    {
                        case ("Orb"):
                            {
                                int xPos = Convert.ToInt32(input[3]);
                                int yPos = Convert.ToInt32(input[4]);
                                int size = Convert.ToInt32(input[5]);
                                string type = input[6];

                                switch (type)
                                {
                                    case ("O"):
                                    case ("G"):
                                    case ("F"):
                                    case ("T"):
                                    case ("E"):
                                    case ("H"):
                                    case ("R"):
                                    case ("M"):
                                    case ("L"):
                                    case ("C"):
                                    case ("S"):
                                    case ("Y"):
                                    case ("Z"):
                                    case ("W"):
                                    case ("X"):
                                    case ("Q"):
                                    case ("U"):
                                    case ("B"):
                                        Shadows.Add(ID, new Leech("Leech1",new Vector2(xPos, yPos), size, LeechType.Shadow, 0));
                                        Shadows[ID].BeginFadeIn();
                                        CheckShadowOsc(input, ID);
                                        ID++;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
            }
            catch (Exception e)
            { Console.WriteLine(e.ToString()); }
        }
        #endregion
        /// <summary>
        /// A blast counts as gone only when it is past an edge and still moving away from the
        /// screen. Left and top use at most 0 velocity, so a blast past the left edge with no
        /// horizontal motion counts. Right and bottom need positive velocity.
        /// </summary>
        private bool isOutOfRange(Blast b)
        {
            #region OutOfRangeState
            if (b.EmitterLocation.X < 0 && b.Velocity.X <= 0)
            {
                return true;
            }
            if (b.EmitterLocation.Y < 0 && b.Velocity.Y <= 0)
            {
                return true;
            }
            if (b.EmitterLocation.X > GlobalData.ScreenWidth && b.Velocity.X > 0)
            {
                return true;
            }
            if (b.EmitterLocation.Y > GlobalData.ScreenHeight && b.Velocity.Y > 0)
            {
                return true;
            }
            return false;
            #endregion
        }
        #region CalculateScore
        /// <summary>
        /// Score is the player's particles plus those still flying to the player, times a speed
        /// multiplier. It is then ranked against level thresholds and saved, and levels and maps
        /// whose unlock needs are now met are unlocked.
        /// </summary>
        private void CalculateScore()
        {
            #region CalculatePlayerScore

            #region ParticleScore
            GlobalData.newHighScore = false;
            GlobalData.spiritFreed = false;
            GlobalData.particleScore = player.Particles;

            foreach (TravelParticle t in travellingParticles)
            {
                if (t.Target == -1)
                {
                    GlobalData.particleScore++;
                }
            }
            #endregion
            #region MultiplierBySpeed
            // Level info fields 3–5 are time limits in seconds. With 60, 90 and 120, a 59-second
            // win gets ×1.5, 100 seconds gets ×1.0, and anything over 120 gets ×0.75.
            if (playtime <= Convert.ToInt32(currLevelInfo[3]) * 1000)
            { GlobalData.multiplier = 1.5; GlobalData.speedArt = "Speed_VeryFast"; GlobalData.multiplierScore = "x 1.5"; }
            else if (playtime <= Convert.ToInt32(currLevelInfo[4]) * 1000)
            { GlobalData.multiplier = 1.25; GlobalData.speedArt = "Speed_Fast"; GlobalData.multiplierScore = "x 1.25"; }
            else if (playtime <= Convert.ToInt32(currLevelInfo[5]) * 1000)
            { GlobalData.multiplier = 1.0; GlobalData.speedArt = "Speed_Slow"; GlobalData.multiplierScore = "x 1.0"; }
            else
            { GlobalData.multiplier = 0.75; GlobalData.speedArt = "Speed_VerySlow"; GlobalData.multiplierScore = "x 0.75"; }
            #endregion
            #region CalculateTotalScore
            // Truncated to an int: 1.25 × 83 = 103.75 gives 103.
            GlobalData.totalScore = (int)(GlobalData.multiplier * GlobalData.particleScore);
            if (!GlobalData.testMode)
            {
                GlobalData.newHighScore = SaveController.SetHighScore(GlobalData.level, GlobalData.totalScore);
            }
            // Fields 6–10 are falling score thresholds. Reaching field 6 frees the level's spirit,
            // and its art is chosen by level number mod 3.
            if (GlobalData.totalScore >= Convert.ToInt32(currLevelInfo[6]))
            { 
                switch (GlobalData.level % 3)
                {
                    case 0:
                        GlobalData.ranking = SaveData.HighScoreArts.Spirit0;
                        break;
                    case 1:
                        GlobalData.ranking = SaveData.HighScoreArts.Spirit1;
                        break;
                    case 2:
                        GlobalData.ranking = SaveData.HighScoreArts.Spirit2;
                        break;
                }
                GlobalData.spiritFreed = true;
            }
            else if (GlobalData.totalScore >= Convert.ToInt32(currLevelInfo[7]))
                GlobalData.ranking = SaveData.HighScoreArts.A;
            else if (GlobalData.totalScore >= Convert.ToInt32(currLevelInfo[8]))
                GlobalData.ranking = SaveData.HighScoreArts.B;
            else if (GlobalData.totalScore >= Convert.ToInt32(currLevelInfo[9]))
                GlobalData.ranking = SaveData.HighScoreArts.C;
            else if (GlobalData.totalScore >= Convert.ToInt32(currLevelInfo[10]))
                GlobalData.ranking = SaveData.HighScoreArts.D;
            else
                GlobalData.ranking = SaveData.HighScoreArts.F;

            // The rank art is saved only with a new high score. In test mode no high score is
            // saved.
            if (GlobalData.newHighScore)
            {
                SaveController.SetArt(GlobalData.level, GlobalData.ranking);
            }

            #endregion
            #endregion
            #region CalculataAndAddUnlocks
            // A locked level needs at least field 17's count of freed spirits. Field 16 is a ^
            // list: with several entries, the first is how many of the rest must be unlocked with
            // a high score above -1. For example, "2^4^5^7" needs two of levels 4, 5 and 7. A
            // single entry means that one level is needed.
            int numFreedSpirits = SaveController.GetFreedSpiritsCount();
            //Go through all levels and unlock those whose requirements are now met
            foreach (int lvlNum in GlobalData.allLevelInfo.Keys)
            {
                List<string> currData = GlobalData.GetStringList(GlobalData.allLevelInfo[lvlNum],',');
                if (!SaveController.LevelUnlocked(Convert.ToInt32(currData[0])))
                {
                    int reqSpirits = Convert.ToInt32(currData[17]);     //the required spirits check
                    if (reqSpirits <= numFreedSpirits)
                    {
                        List<string> reqLevels = GlobalData.GetStringList(currData[16], '^');
                        int requirements = 1;
                        int currFreed = 0;
                        for (int i = 0; i < reqLevels.Count; i++)
                        {
                            //If the current object is the first one, set requirements to the number of requirements and take it off the list.
                            if (i == 0 && reqLevels.Count > 1)
                            {
                                requirements = Convert.ToInt32(reqLevels[i]);
                            }
                            //if the level has been unlocked before, and there's a high score on it, and this level hasn't been unlocked before, add up to number of freed spirits
                            else if (SaveController.LevelUnlocked(Convert.ToInt32(reqLevels[i])) && SaveController.LevelHighScore(Convert.ToInt32(reqLevels[i])) > -1 && !SaveController.LevelUnlocked(Convert.ToInt32(currData[0])))
                            {
                                currFreed++;
                            }
                        }
                        if (currFreed >= requirements)
                        {
                            SaveController.AddLevelData(Convert.ToInt32(currData[0]));
                        }
                    }
                }
            }
            #region MapUnlockCode
            // Maps are read from index 1 on. A locked map opens when enough spirits are freed
            // (field 4) and any map in its ^ list (field 3) is already unlocked.
            for (int i = 1; i < GlobalData.allMapInfo.Count; i++)
            {
                {
                    List<string> currData = GlobalData.GetStringList(GlobalData.allMapInfo[i], ',');

                    if (!SaveController.MapUnlocked(Convert.ToInt32(currData[0])))
                    {
                        int reqSpirits = Convert.ToInt32(currData[4]);     //the required spirits check
                        if (reqSpirits <= numFreedSpirits)
                        {
                            List<string> reqLevels = GlobalData.GetStringList(currData[3], '^');
                            foreach (string s in reqLevels)
                            {
                                if (SaveController.ContainsMap(Convert.ToInt32(s)) && !SaveController.ContainsMap(Convert.ToInt32(currData[0])))
                                {
                                    SaveController.AddMapData(Convert.ToInt32(currData[0]));
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Every finished level grants the beat-a-level achievement, then the save file is
            // written.
            Game1.Instance.Achievements.GetAchievement(Achievement.achieves.BeatALevel);
            SaveController.SaveFile();
            #endregion
        }
        #endregion
    }
}
