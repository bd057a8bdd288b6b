/*
 * Plays the shipped levels through real mouse and key input and checks what the running game does.
 * A few rule tests at the end build game objects directly or call scoring by reflection.
 * Navigation helpers walk the screens: Title returns from wherever the game is, ToMap opens save
 * slot 2's map (winning level 2 first when it is not yet won), Enter clicks a level icon, and
 * SkipCutscene and Start bring a level into play. Press, Hit and Until repeat an input until a
 * condition holds, and Read retries reads that can throw while the game thread changes its
 * collections. Gameplay tests begin with ToMap and end with Title, so each later test starts from
 * the title; the "Game" collection keeps them from running in parallel against the shared fixture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Siphon_Spirit.Screens;
using Xunit;
using static Siphon_Spirit.Tests.GameFixture;
using ScreenType = Siphon_Spirit.Screens.ScreenManager.ScreenType;

namespace Siphon_Spirit.Tests
{
    // Play in the shipped levels: 2 (world 1, open), 3 (after 2: cutscenes,
    // reveal, directions, triggers) and 22 (world 2, after a freed spirit: objects, voids, spells).
    [Collection("Game")]
    public class GameplayTests
    {
        /// <summary>
        /// Takes the fixture only so xUnit shares it with this class; the body does nothing.
        /// </summary>
        public GameplayTests(GameFixture game) { }

        #region Helpers
        // Reads game state the game thread may be changing, until a read succeeds
        static T Read<T>(Func<T> read)
        {
            // Exceptions are caught only while i is below 50, so after 50 failed reads (about half
            // a second of 10 ms sleeps) the next exception escapes and fails the test.
            for (int i = 0; ; i++)
            {
                try { return read(); }
                catch (Exception) when (i < 50) { Thread.Sleep(10); }
            }
        }

        static GameplayScreen Level { get { return GameplayScreen.Instance; } }
        static Orb Player { get { return GameplayScreen.player; } }
        /// <summary>
        /// Players, hearts, free energies and enemies all live in the level's Enemies dictionary,
        /// so callers pick one kind by type; the result is a snapshot list.
        /// </summary>
        static List<Orb> Orbs(OrbType type) { return Read(() => Field<Dictionary<int, Orb>>(Level, "Enemies").Values.Where(o => o.type == type).ToList()); }
        static List<object> Values(string dictionary) { return Read(() => Field<IDictionary>(Level, dictionary).Values.Cast<object>().ToList()); }
        /// <summary>
        /// True as soon as IGD holds the key, whether or not the direction has started yet; Visible
        /// is the stricter check.
        /// </summary>
        static bool Shows(string key) { return Read(() => Field<InGameDisplay>(Level, "IGD").ContainsKey(key)); }

        // A direction that has started (its start trigger fired)
        static bool Visible(string key)
        {
            // A direction counts only if one of the three display dictionaries holds the key and
            // that entry's activated flag is set, so a loaded direction waiting on its trigger
            // reads as not visible.
            return Read(() => new[] { "strings", "frontSprites", "backSprites" }
                .Select(d => Field<IDictionary>(Field<InGameDisplay>(Level, "IGD"), d))
                .Any(d => d.Contains(key) && Field<bool>(d[key], "activated")));
        }

        // True once the game leaves the screen it shows now (a fast fade can pass between two looks)
        static Func<bool> Leaving()
        {
            // The screen type is captured when Leaving is called, which is before Press clicks, so
            // the condition compares with the screen that was showing then; ChangingScreens covers
            // the fade while it runs.
            ScreenType from = ScreenManager.CurrentScreenType;
            return () => ScreenManager.ChangingScreens || ScreenManager.CurrentScreenType != from;
        }
        /// <summary>
        /// An open pop-up screen (such as Options over the pause menu) is a non-null popUpScreen on
        /// ScreenManager.
        /// </summary>
        static bool Popup() { return Field<Screen>(typeof(ScreenManager), "popUpScreen") != null; }

        /// <summary>
        /// Polls every 20 ms until the condition holds or ms elapse, then checks once more so a
        /// condition that turned true during the last sleep still counts; it returns the result and
        /// does not assert.
        /// </summary>
        static bool Within(Func<bool> condition, int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < ms) { Thread.Sleep(20); }
            return condition();
        }

        // Clicks or presses until it takes effect (a short press can fall between two frames of a slow game)
        static void Press(int x, int y, Func<bool> done) { Until(() => Click(x, y), done); }
        static void Hit(string key, Func<bool> done) { Until(() => Key(key), done); }
        /// <summary>
        /// Up to 5 attempts of the action, each followed by up to 1.5 s of waiting; the action is
        /// skipped entirely if done is already true, and the assertion names the screen left
        /// showing when nothing worked.
        /// </summary>
        static void Until(Action act, Func<bool> done)
        {
            for (int i = 0; i < 5 && !done(); i++)
            {
                act();
                Within(done, 1500);
            }
            Assert.True(done(), "no effect on " + ScreenManager.CurrentScreenType + (ScreenManager.ChangingScreens ? " (changing)" : ""));
        }

        // The pause menu, over play or over "Click to start"
        static void PauseMenu()
        {
            // Paused alone is not enough, because "Click to start" also sets paused; while
            // startingPaused is on, the menu counts as open only once startingDoublePaused is set.
            Hit("Escape", () => GlobalData.paused && (!Level.startingPaused || Level.startingDoublePaused));
        }

        // From the title to the map of save slot 2; a fresh slot when asked or when level 2 is not yet won
        static void ToMap(bool fresh)
        {
            Title();
            // A slot that exists but has no map entry for level 2 is deleted, so after this the
            // slot is either absent or already holds a won level 2.
            string slot = Path.Combine(Saves, "2.sav");
            if (fresh || (File.Exists(slot) && !SaveController.GetSpecificFile(2).MapSaveData.ContainsKey(2)))
            {
                File.Delete(slot);
            }
            bool won = File.Exists(slot);
            // Clicks the title's start orb, then the slot twice: the first click only selects slot
            // 2, the second opens it.
            Press(330, 680, Leaving());
            WaitScreen(ScreenType.SaveFile);
            Press(500, 390, () => SaveController.currentSave == 2);
            Press(500, 390, Leaving());
            WaitScreen(ScreenType.Map);
            // Without a won level 2, plays the straight run onto the heart that the first-win test
            // checks; that fast win frees the spirit, which the unlock test shows is needed for
            // level 22.
            if (!won && !fresh)
            {
                Enter(2);
                Start();
                Hover(512, 250);
                WaitScreen(ScreenType.Win);
                Press(512, 384, Leaving());
                WaitScreen(ScreenType.Map);
            }
        }

        // Clicks a level's icon on the map (world 2 through the next-world arrow)
        static void Enter(int level)
        {
            // The level's entry in allLevelInfo is comma-separated; a Map column of "2" means
            // world 2, reached by the next-world arrow before the icon can be clicked.
            string[] info = GlobalData.allLevelInfo[level].Split(',');
            if (info[(int)GlobalData.LevelIndex.Map] == "2")
            {
                Press(850, 50, () => Field<int>(Current(), "map") == 2);
            }
            // Clicks 20 px past the stored MapX and MapY to land inside the icon.
            Press(Convert.ToInt32(info[(int)GlobalData.LevelIndex.MapX]) + 20, Convert.ToInt32(info[(int)GlobalData.LevelIndex.MapY]) + 20, Leaving());
            WaitScreen(ScreenType.Gameplay);
        }

        // Skips the opening cutscene through its pause menu's Yes
        static void SkipCutscene()
        {
            // The cutscene is captured first so its flags can still be read after the level clears
            // the reference.
            Cutscene scene = Level.cutscene;
            Hit("Escape", () => Field<bool>(scene, "paused"));
            Press(312, 300, () => Field<bool>(scene, "ending"));
            WaitFor(() => Level.cutscene == null);
        }

        // Clicks "Click to start"
        static void Start()
        {
            // Waits out any cutscene first, since the click to start only works once the level
            // sits at "Click to start".
            WaitFor(() => Level.startingPaused && Level.cutscene == null);
            Press(512, 384, () => !GlobalData.paused);
        }

        // To the title from wherever the game is: a level through the pause menu's Map, then Esc twice
        // (a failed test may leave it anywhere)
        static void Title()
        {
            // At most 8 rounds of one step each; level to title takes four (Gameplay, Map,
            // SaveFile, Intro). If the title is not reached in 8 rounds it returns quietly and the
            // next test's own waits fail.
            for (int i = 0; i < 8; i++)
            {
                WaitFor(() => !ScreenManager.ChangingScreens, 30);
                // Gives a just-finished fade a moment before the screen is acted on.
                Thread.Sleep(200);
                switch (ScreenManager.CurrentScreenType)
                {
                    case ScreenType.Intro:
                        WaitScreen(ScreenType.Intro);
                        return;
                    case ScreenType.Gameplay:
                        // A lost level shows the defeat menu, whose button at this point leads to
                        // the title, as the defeat test checks.
                        if (GlobalData.levelLost) { Press(870, 480, Leaving()); }
                        else if (Level.cutscene != null) { SkipCutscene(); }
                        else
                        {
                            PauseMenu();
                            Press(500, 437, Leaving());
                        }
                        break;
                    case ScreenType.Win:
                        Press(512, 384, Leaving());
                        break;
                    case ScreenType.Options:
                        // The Options screen's cancel button, which returns to the title.
                        Press(824, 675, Leaving());
                        break;
                    default:
                        // Esc steps back from the map, the slot screen and credits.
                        Hit("Escape", Leaving());
                        break;
                }
            }
        }

        #endregion

        [Fact]
        public void EnteringALevelLoadsItAndWaitsForAClick()
        {
            ToMap(false);
            Enter(2);
            Assert.Equal(2, GlobalData.level);
            // A fresh level 2 starts the player at 60 particles with one heart, waiting at "Click
            // to start".
            Assert.Equal(60, Player.Particles);
            Assert.Single(Orbs(OrbType.Heart));
            Assert.True(Level.startingPaused && GlobalData.paused);
            Start();
            Assert.False(Level.startingPaused);
            Title();
        }

        [Fact]
        public void OpeningCutsceneAdvancesOnAClickPausesOnEscAndSkips()
        {
            ToMap(false);
            Enter(3);
            Cutscene scene = Level.cutscene;
            // The script list shrinks as the cutscene consumes lines, so a smaller count shows the
            // click advanced it.
            List<string> script = Field<List<string>>(scene, "cutsceneInput");
            int left = script.Count;
            Press(600, 400, () => script.Count < left);
            Hit("Escape", () => Field<bool>(scene, "paused"));
            // The pause menu's No resumes the cutscene.
            Press(712, 300, () => !Field<bool>(scene, "paused"));
            // The skip button shows for 2 s after the mouse moves
            for (int i = 0; i < 5 && !Field<bool>(scene, "ending"); i++)
            {
                Hover(940, 740);
                Hover(950, 740);
                Click(950, 740);
                Within(() => Field<bool>(scene, "ending"), 1000);
            }
            WaitFor(() => Level.cutscene == null);
            Assert.True(Level.startingPaused);
            Assert.Equal("Level_Song", Field<string>(typeof(Audio), "currentSongName"));
            Title();

            // A second timed volume change of a sound replaces the one still running
            File.WriteAllLines("Content/cutscenes/twice.xnb", new[] { "sound\tCut_Wind", "soundvol\tCut_Wind\t0.5\t1000", "soundvol\tCut_Wind\t1\t500", "wait\tclick" });
            Exception error = null;
            // The constructor runs on the game thread and any exception is recorded rather than
            // thrown, so the file is deleted before the assertion can fail.
            OnGameThread(() => error = Record.Exception(() => new Cutscene("cutscenes/twice", false)));
            File.Delete("Content/cutscenes/twice.xnb");
            Assert.Null(error);

            // The pause menu's Yes skips it too
            ToMap(false);
            Enter(3);
            SkipCutscene();
            Title();
        }

        [Fact]
        public void PlayerAbsorbsSmallerOrbsAndFreeEnergyAndIsHurtByACore()
        {
            ToMap(false);
            Enter(2);
            Start();
            // Moves onto the lone enemy; absorbing it takes the player from 60 to 68 particles.
            Hover(300, 480);
            WaitFor(() => !Orbs(OrbType.Enemy).Any());
            WaitFor(() => Player.Particles == 68);
            Orb free = Orbs(OrbType.FreeEnergy).Single();
            WaitFor(() =>
            {
                // The free energy moves, so the cursor keeps chasing its current center until it
                // is gone; 68 becomes 76.
                Hover((int)free.center.X, (int)free.center.Y, 50);
                return !Orbs(OrbType.FreeEnergy).Any();
            });
            WaitFor(() => Player.Particles == 76);

            // Onto the heart: its core costs (radius / 2) * 3 particles, then it is drained
            Hover(512, 250);
            WaitFor(() => Level.lostEnergy.Count > 0);
            WaitScreen(ScreenType.Win);
            // 76 before the heart, minus the 24 its core costs, plus the 20 gained from draining
            // it.
            Assert.Equal(76 - 24 + 20, GlobalData.particleScore);
            Press(512, 384, Leaving());
            WaitScreen(ScreenType.Map);
            Title();
        }

        [Fact]
        public void WorldTwoObjectsEmitShootExplodeHealAndDrain()
        {
            ToMap(false);
            Enter(22);
            Start();

            // The healing orb grows back after being drained
            Orb healer = Orbs(OrbType.HealingOrb).Single();
            // Drains the healing orb to 30 particles or fewer, then moves away and lets the drain
            // settle for 300 ms before recording the low point that regrowth must exceed.
            Hover(120, 190);
            WaitFor(() => healer.Particles <= 30);
            Hover(512, 384);
            Thread.Sleep(300);
            int drained = healer.Particles;
            WaitFor(() => healer.Particles > drained);

            // The rune releases its three free energies, the turret's blasts hit, the bomb explodes
            EnergyEmitter rune = (EnergyEmitter)Values("Emitters").Single();
            // The rune counts its releases down to zero; the turret's blasts then land and show as
            // lost energy, and the bomb leaves the Bombs dictionary when it explodes.
            WaitFor(() => rune.releases == 0);
            WaitFor(() => Read(() => Field<List<Blast>>(Level, "blasts").Any()));
            WaitFor(() => Level.lostEnergy.Count > 0);
            WaitFor(() => Values("Bombs").Count == 0);

            // A larger orb and a void drain the player
            Orb big = Orbs(OrbType.Enemy).Single();
            // The larger orb gains particles while the player touches it, which shows it draining
            // the player.
            int before = big.Particles;
            Hover(750, 380);
            WaitFor(() => big.Particles > before);
            Hover(512, 384);
            Thread.Sleep(300);
            // A baseline taken after moving away, so the void's drain at the bottom-left corner is
            // measured alone and must exceed 5 particles.
            int now = Player.Particles;
            Hover(30, 745);
            WaitFor(() => Player.Particles < now - 5);
            Hover(512, 384);
            Title();
        }

        [Fact]
        public void DirectionsAndTriggersFollowThePlay()
        {
            ToMap(false);
            Enter(3);
            SkipCutscene();
            Start();
            Assert.True(Visible("hint1"));
            Assert.False(Visible("hint2"));
            // The trigger count before play; one trigger firing removes it from the list.
            int triggers = Read(() => Field<IList>(Level, "triggers").Count);

            // hint2 waits for hint1 to go (4 s); Miranda's run waits for it too
            WaitFor(() => Visible("hint2") && !Shows("hint1"), 10);
            WaitFor(() => Read(() => Field<IList>(Level, "triggers").Count) < triggers);
            Assert.True(Visible("arrow"));

            // Absorbing the purple orb ends hint2 (PlayerSize) and the arrow (PurpleCount) and spawns free energy
            Hover(512, 445);
            WaitFor(() => !Shows("hint2") && !Shows("arrow"));
            WaitFor(() => Orbs(OrbType.FreeEnergy).Any());
            Title();
        }

        [Fact]
        public void RevealShowsTheHeartAndWinningPlaysTheClosingCutsceneBeforeTheResults()
        {
            ToMap(false);
            Enter(3);
            SkipCutscene();
            Start();
            // Before the reveal, level 3 has two shadows, no heart and a single stage-0 enemy.
            Assert.Equal(2, Values("Shadows").Count);
            Assert.Empty(Orbs(OrbType.Heart));
            Orb stageZero = Orbs(OrbType.Enemy).Single();

            // Feeding the Reveal spell: the stage-1 heart appears, the stage-0 orb and the shadows fade out
            Hover(420, 600);
            WaitFor(() => Orbs(OrbType.Heart).Any());
            Assert.Equal(1, Field<int>(Level, "revealLevel"));
            Assert.True(Shows("hint3"));
            WaitFor(() => !Orbs(OrbType.Enemy).Contains(stageZero) && Values("Shadows").Count == 0);
            // New enemies of the revealed stage appear within 6, and the heart's blasts within 10,
            // in WaitFor's timeout units.
            WaitFor(() => Orbs(OrbType.Enemy).Any(), 6);
            WaitFor(() => Read(() => Field<List<Blast>>(Level, "blasts").Any()), 10);

            // The heart shoots; draining it plays the closing cutscene, then the results
            Hover(820, 270);
            WaitFor(() => Level.cutscene != null);
            Assert.True(Level.cutscene.EndingCutscene);
            // The closing cutscene plays over the gameplay screen; the Win screen comes only after
            // it.
            Assert.Equal(ScreenType.Gameplay, ScreenManager.CurrentScreenType);
            WaitScreen(ScreenType.Win);

            // The song stopped at the win plays again when asked for again
            bool playing = false;
            // Audio calls run on the game thread; the cue is read between play and stop so the
            // test leaves no music running.
            OnGameThread(() => { Audio.PlayMusic("Level_Song"); playing = Audio.musicCue.IsPlaying; Audio.StopMusic(); });
            Assert.True(playing);
            Press(512, 384, Leaving());
            WaitScreen(ScreenType.Map);
            // The win stored a high score for level 3 in the slot.
            Assert.True(SaveController.GetLevelHighScore(3) > 0);
            Title();
        }

        [Fact]
        public void EachSpellTakesEffectWhenFed()
        {
            ToMap(false);
            Enter(22);
            Func<bool> effects = () => Read(() => Field<IList>(Level, "spellEffects").Count > 0);

            // Feeds the spell at x on the bottom row of a restarted level
            Action<int> feed = x =>
            {
                Hit("r", () => Level.startingPaused);
                Start();
                int spells = Values("Spells").Count;
                Hover(x, 620);
                WaitFor(() => Values("Spells").Count < spells);
            };
            // Spells sit on the bottom row 120 px apart, from x 150 to 870; each assertion after a
            // feed checks that spell's own effect.
            feed(150);
            Assert.True(Player.shielded && !Player.Absorbing);
            Assert.True(effects());
            feed(270);
            Assert.True(Player.shielded && Player.Absorbing);
            feed(390);
            // This spell turns every enemy into free energy, more than ten orbs of it.
            WaitFor(() => !Orbs(OrbType.Enemy).Any());
            Assert.True(Orbs(OrbType.FreeEnergy).Count > 10);
            feed(510);
            Assert.True(Player.mirrorShielded);
            WaitFor(() => Read(() => Field<List<Blast>>(Level, "blasts").Any(b => b.purified)));
            feed(630);
            Assert.True(GlobalData.LeechDestroyTimer > 0 && GlobalData.LeechScared);
            // The Miasma void is picked by its type field; touching it under the scare makes it
            // start dying.
            Leech miasma = Read(() => Field<Dictionary<int, Leech>>(Level, "Leeches").Values.Single(l => Field<LeechType>(l, "type") == LeechType.Miasma));
            Hover((int)miasma.center.X, (int)miasma.center.Y);
            WaitFor(() => miasma.IsDying());
            feed(750);
            Assert.Equal(0f, GlobalData.SpeedMod);
            Assert.True(effects());

            // Conversion, silent: the large orb and the nearby void turn into free energy, with no effect shown
            Hit("r", () => Level.startingPaused);
            Start();
            // The last spell on the row, fed by hand because its point is that no spell effect is
            // shown.
            Hover(870, 620);
            WaitFor(() => !Orbs(OrbType.Enemy).Any());
            // The large orb becomes a single free energy of 150 particles.
            Assert.Contains(Orbs(OrbType.FreeEnergy), o => o.Particles == 150);
            Assert.Contains(Read(() => Field<Dictionary<int, Leech>>(Level, "Leeches").Values.ToList()), l => l.IsDying());
            Assert.False(effects());
            Title();
        }

        [Fact]
        public void PauseMenuResumesRestartsOpensOptionsAndLeavesForTheMap()
        {
            ToMap(false);
            Enter(2);
            Start();
            Hover(300, 480);
            WaitFor(() => !Orbs(OrbType.Enemy).Any());
            PauseMenu();
            // The player's position when the menu opened; 300 ms after Resume it has not moved.
            Vector2 at = Player.center;
            Press(500, 237, () => !GlobalData.paused);
            Thread.Sleep(300);
            Assert.Equal(at, Player.center);

            PauseMenu();
            // Options opens as a pop-up over the paused level, so gameplay stays active; its
            // button at (200, 675) closes it back to the still-paused menu.
            Press(500, 537, Popup);
            Assert.True(GlobalData.gameplayActive);
            Press(200, 675, () => !Popup());
            Assert.True(GlobalData.paused);

            // Restart returns to "Click to start" with the absorbed enemy back.
            Press(500, 337, () => Level.startingPaused);
            Assert.Single(Orbs(OrbType.Enemy));
            PauseMenu();
            Press(500, 437, Leaving());
            WaitScreen(ScreenType.Map);
            Assert.False(GlobalData.gameplayActive);
            Title();
        }

        [Fact]
        public void SpaceRestartsTheLevelAtClickToStart()
        {
            ToMap(false);
            Enter(2);
            Start();
            Hover(300, 480);
            WaitFor(() => !Orbs(OrbType.Enemy).Any());
            // Space restarts as "r" does: enemy restored, 60 particles, playtime zero.
            Hit("space", () => Level.startingPaused);
            Assert.Single(Orbs(OrbType.Enemy));
            Assert.Equal(60, Player.Particles);
            Assert.Equal(0, Level.playtime);
            Title();
        }

        [Fact]
        public void DefeatRetriesOrLeavesForTheMapOrTheTitle()
        {
            ToMap(false);
            Enter(22);
            // Options from the pause menu first: leaving by defeat must still let the title's Options be left
            PauseMenu();
            Press(500, 537, Popup);
            Press(200, 675, () => !Popup());
            // Esc closes the pause menu back to "Click to start".
            Hit("Escape", () => !Level.startingDoublePaused);

            Action lose = () =>
            {
                Start();
                // A spot on level 22 that defeats the player.
                Hover(880, 380);
                WaitFor(() => GlobalData.levelLost);
            };
            lose();
            // The defeat menu's three buttons: retry here, then the map, then the title.
            Press(600, 200, () => !GlobalData.levelLost);
            lose();
            Press(860, 390, Leaving());
            WaitScreen(ScreenType.Map);
            Enter(22);
            lose();
            Press(870, 480, Leaving());
            WaitScreen(ScreenType.Intro);
            // The title's Options must still open and close after a defeat that followed Options
            // in the pause menu.
            Press(500, 640, Leaving());
            WaitScreen(ScreenType.Options);
            Press(200, 675, Leaving());
            WaitScreen(ScreenType.Intro);
        }

        [Fact]
        public void FirstWinShowsTheResultsUnlocksTheNextLevelsAndKeepsTheAchievement()
        {
            // A fresh slot, so this win is the slot's first.
            ToMap(true);
            Enter(2);
            Start();
            Hover(512, 250);
            WaitScreen(ScreenType.Win);
            Assert.True(GlobalData.newHighScore);
            Assert.True(GlobalData.spiritFreed);
            Assert.Equal("Speed_VeryFast", GlobalData.speedArt);
            // A very fast win multiplies the particle score by 1.5, as in the score threshold
            // test.
            Assert.Equal((int)(GlobalData.particleScore * 1.5), GlobalData.totalScore);
            // The achievement toast is showing.
            Assert.True(Field<bool>(Game1.Instance.Achievements, "active"));
            int score = GlobalData.totalScore;

            Press(512, 384, Leaving());
            WaitScreen(ScreenType.Map);
            List<MapObject> icons = Field<List<MapObject>>(Current(), "mapObjects");
            // Level 2's icon now shows its freed spirit; level 3 unlocks with an animation, and
            // level 22 is unlocked by the freed spirit.
            Assert.Contains(icons, i => i.number == 2 && i.image.EndsWith("Skeleton2") && i.hasSpirit);
            Assert.Contains(icons, i => i.number == 3 && i.unlocked && i.animating);
            Assert.Contains(icons, i => i.number == 22 && i.unlocked);
            SaveFile saved = SaveController.GetSpecificFile(2);
            Assert.Equal(score, saved.LevelSaveData[2].highScore);
            Assert.True(saved.MapSaveData.ContainsKey(2));
            // Exactly one achievement is saved.
            Assert.Equal(new[] { Achievement.achieves.BeatALevel }, saved.Achievements);

            // A second win: no new toast; the banner only for a better score
            WaitFor(() => !Field<bool>(Game1.Instance.Achievements, "active"), 10);
            Enter(2);
            Start();
            Hover(512, 250);
            WaitScreen(ScreenType.Win);
            Assert.False(Field<bool>(Game1.Instance.Achievements, "active"));
            // The banner's flag must match whether this total beat the first win's.
            Assert.Equal(GlobalData.totalScore > score, GlobalData.newHighScore);
            Press(512, 384, Leaving());
            WaitScreen(ScreenType.Map);
            Title();
        }

        [Fact]
        public void VoidsMoveShootAndDieByTheirKind()
        {
            ToMap(false);
            Enter(22);
            Start();
            // One 100 ms frame, reused for every update so the voids run without the game loop.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
            Vector2 corner = new Vector2(100, 100);
            Leech miasma = new Leech("Leech2", corner, 6, LeechType.Miasma, 0) { TimeToShoot = 100 };
            Leech chaser = new Leech("Leech1", corner, 6, LeechType.Chaser, 5);
            Leech shadow = new Leech("Leech1", corner, 6, LeechType.Shadow, 0) { TimeToShoot = 100 };
            Leech quiet = new Leech("Leech3", corner, 6, LeechType.Miasma, 0);
            // The chaser's distance to the player before the five frames; it must close 25 px of
            // it.
            float gap = Vector2.Distance(corner, Player.center);
            foreach (Leech l in new[] { miasma, chaser, shadow, quiet })
            {
                for (int i = 0; i < 5; i++) { l.Update(frame); }
            }
            // Miasma stays put; with TimeToShoot set to 100 it is ready after 500 ms, while a
            // shadow with the same timer and a miasma left at its default are not.
            Assert.Equal(corner, miasma.center);
            Assert.Equal(gap - 25, Vector2.Distance(chaser.center, Player.center), 1);
            Assert.True(miasma.ReadyToShoot());
            Assert.False(shadow.ReadyToShoot());
            Assert.False(quiet.ReadyToShoot());

            // Die starts the dying phase; five more frames finish it.
            quiet.Die();
            Assert.True(quiet.IsDying() && !quiet.IsDead());
            for (int i = 0; i < 5; i++) { quiet.Update(frame); }
            Assert.True(quiet.IsDead());
            Title();
        }

        #region Rules
        [Fact]
        public void AnOrbClearedWhileItsParticlesDieHoldsNone()
        {
            int left = -1;
            OnGameThread(() =>
            {
                // Ten particles, two removed while dying, then all cleared; none of the dying ones
                // may be counted back.
                Orb orb = new Orb(Vector2.Zero, OrbType.Loading, 10);
                orb.RemoveParticle();
                orb.RemoveParticle();
                orb.RemoveAllParticles();
                left = orb.Particles;
            });
            Assert.Equal(0, left);
        }

        [Fact]
        public void ACutsceneImageTakesAnInstantChangeOverARunningOne()
        {
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
            SlideShowItem item = new SlideShowItem();
            // Timed alpha, scale and travel changes are started and run one frame; then
            // zero-duration changes must replace them, with exact values after the next frame and
            // the item no longer active.
            item.StartAlphaChange(1, 1000);
            item.SetScale(2, 1000);
            item.StartTravel(500, 0, 1000, 200);
            item.Update(frame);
            item.StartAlphaChange(0.25f, 0);
            item.SetScale(0.5f, 0);
            item.StartMove(100, 100, 0);
            item.Update(frame);
            Assert.Equal((0.25f, 0.5f, new Vector2(100, 100)), (item.alpha, Field<float>(item, "scale"), Field<Vector2>(item, "pos")));
            Assert.False(item.active);

            // A plain move started during a smooth travel keeps its own steady speed: 192 px/s here
            item.StartTravel(500, 100, 1000, 500);
            item.Update(frame);
            item.StartMove(300, 100, 1000);
            item.Update(frame);
            Assert.Equal(127.2f, Field<Vector2>(item, "pos").X, 1);
        }

        // CalculateScore of a level screen with the given play, in a fresh slot 3 (run at the title)
        static void Score(int level, int seconds, int particles)
        {
            // Replaces the static player and the global level, so it is run only at the title;
            // playtime is in milliseconds.
            GlobalData.level = level;
            GameplayScreen.player = new Orb(Vector2.Zero, OrbType.Player, particles);
            GameplayScreen screen = new GameplayScreen { playtime = seconds * 1000 };
            screen.currLevelInfo = GlobalData.allLevelInfo[level].Split(',').ToList();
            // CalculateScore is looked up by name through reflection and run on this hand-built
            // screen.
            typeof(GameplayScreen).GetMethod("CalculateScore", All).Invoke(screen, null);
        }

        static void FreshSlot3()
        {
            Title();
            // Resets the save state and creates slot 3 as a new game, at the title so the running
            // game does not touch it meanwhile.
            SaveController.Initialize();
            SaveController.currentSave = 3;
            SaveController.CreateSaveFile();
        }

        [Fact]
        public void ScoreMultiplierAndRankFollowTheLevelsThresholds()
        {
            // Level 2: x1.5 up to 30 s, x1.25 to 60 s, x1 to 120 s, else x0.75; spirit 60, A 45, B 30, C 20, D 10
            FreshSlot3();
            // A level not yet scored reports -1 and an empty art name.
            Assert.Equal((-1, ""), (SaveController.LevelHighScore(2), SaveController.GetLevelHighScoreArt(2)));
            // 40 particles × 1.5 (30 s is still the fastest band) gives 60, the spirit threshold.
            Score(2, 30, 40);
            Assert.Equal(("Speed_VeryFast", 60), (GlobalData.speedArt, GlobalData.totalScore));
            Assert.True(GlobalData.spiritFreed && GlobalData.newHighScore);
            Assert.Equal(SaveData.HighScoreArts.Spirit2, GlobalData.ranking);
            Assert.Equal("Spirit2", SaveController.GetLevelHighScoreArt(2));

            // 36 × 1.25 gives 45 (rank A), below the 60 already saved, so no new high score and
            // the saved art stays Spirit2.
            Score(2, 31, 36);
            Assert.Equal(("Speed_Fast", 45, SaveData.HighScoreArts.A), (GlobalData.speedArt, GlobalData.totalScore, GlobalData.ranking));
            Assert.False(GlobalData.spiritFreed || GlobalData.newHighScore);
            Assert.Equal("Spirit2", SaveController.GetLevelHighScoreArt(2));
            // 44 × 1 gives 44, rank B; 27 × 0.75 gives 20.25, kept as 20 for rank C.
            Score(2, 120, 44);
            Assert.Equal(("Speed_Slow", 44, SaveData.HighScoreArts.B), (GlobalData.speedArt, GlobalData.totalScore, GlobalData.ranking));
            Score(2, 121, 27);
            Assert.Equal(("Speed_VerySlow", 20, SaveData.HighScoreArts.C), (GlobalData.speedArt, GlobalData.totalScore, GlobalData.ranking));
            // 26 × 0.75 is 19.5, kept as 19, below C's 20; 13 × 0.75 is 9.75, kept as 9, below D's
            // 10.
            Score(2, 121, 26);
            Assert.Equal(SaveData.HighScoreArts.D, GlobalData.ranking);
            Score(2, 121, 13);
            Assert.Equal(SaveData.HighScoreArts.F, GlobalData.ranking);
            SaveController.DeleteCurrentSave();
        }

        [Fact]
        public void UnlocksNeedTheRequiredLevelsAndFreedSpirits()
        {
            // A new slot opens what needs nothing: level 2 (and 7, demo-locked on the map) and world 1
            FreshSlot3();
            Assert.True(SaveController.LevelUnlocked(2) && SaveController.LevelUnlocked(7));
            Assert.False(SaveController.LevelUnlocked(3) || SaveController.LevelUnlocked(22));
            Assert.True(SaveController.MapUnlocked(1) && !SaveController.MapUnlocked(2));

            // Winning level 2 without a spirit opens level 3 only; a freed spirit opens world 2 and level 22
            Score(2, 100, 50);
            Assert.True(SaveController.LevelUnlocked(3));
            Assert.False(SaveController.LevelUnlocked(22) || SaveController.MapUnlocked(2));
            Score(2, 10, 60);
            Assert.True(SaveController.LevelUnlocked(22) && SaveController.MapUnlocked(2));
            SaveController.DeleteCurrentSave();
        }

        [Fact]
        public void TriggerStringsGiveTheirKindComparisonCountAndKey()
        {
            // The Time kind takes a count and, after a slash, the key it waits for; updates add
            // up, so 299 then 1 reaches 300.
            Trigger time = new Trigger("line", "TR-Time(300/hint");
            Assert.Equal("hint", time.requiredKey);
            time.Update(299);
            Assert.False(time.ready);
            time.Update(1);
            Assert.True(time.ready);
            // A time trigger string without its key part is rejected.
            Assert.Throws<FormatException>(() => new Trigger("line", "TR-Time(300)"));

            // Size and count kinds compare the level's current values; an unknown kind is "PlayerSize > 0"
            GameplayScreen.player = new Orb(Vector2.Zero, OrbType.Player, 10);
            foreach ((string info, bool ready) in new[] { ("TR-PlayerSize(>=/10", true), ("TR-PlayerSize(</10", false), ("TR-PlayerSize(=/9/k", false), ("TR-Nothing", true) })
            {
                Trigger t = new Trigger("line", info);
                t.Update(0);
                Assert.Equal(ready, t.ready);
            }

            // Directions: "Time(0" is ready at once, even with a key; an unknown string is invalid
            Type igd = typeof(Trigger).Assembly.GetType("Siphon_Spirit.IGDTrigger");
            Func<string, object> make = s => Activator.CreateInstance(igd, s);
            object zero = make("Time(0/hint");
            // A zero time is made ready by ZeroTimeCheck, before any update.
            igd.GetMethod("ZeroTimeCheck").Invoke(zero, null);
            Assert.True(Field<bool>(zero, "ready"));
            Assert.Equal("hint", Field<string>(zero, "requiredKey"));
            Assert.True((bool)igd.GetProperty("Invalid").GetValue(make("None")));
            // With the player still at 10, "PlayerSize(>/9" is ready after one update.
            object size = make("PlayerSize(>/9");
            igd.GetMethod("Update").Invoke(size, new object[] { 0 });
            Assert.True(Field<bool>(size, "ready"));
        }
        #endregion
    }
}
