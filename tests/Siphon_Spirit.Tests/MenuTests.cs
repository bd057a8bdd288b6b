using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Siphon_Spirit.Screens;
using Xunit;
using static Siphon_Spirit.Tests.GameFixture;

namespace Siphon_Spirit.Tests
{
    // The menus, played with the mouse and keys.
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// The five lines of the fixture's Options.sav; the stylus test's edit shows the fifth line
        /// holds the stylus flag.
        /// </summary>
        private static readonly string[] defaultOptions = { "1", "1", "False", "1", "False" };

        public MenuTests(GameFixture game) { }

        [Fact]
        public void TheGameStartsAtTheTitleWithItsTexturesLoaded()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Assert.Equal("Siphon Spirit", Game1.Instance.Window.Title);
            Assert.False(Game1.Instance.loadingTextures);
        }

        [Fact]
        public void TheTitleGrowsTheHoveredOrbAndHighlightsTheCursorOnlyOverStartAndBuy()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            // The title's selection orbs; hovering one grows its particle count above 5.
            List<Orb> orbs = ((IntroScreen)Current()).selections;
            Hover(330, 680);
            WaitFor(() => Controls.mouseArt.canSelect && orbs[0].Particles > 5);
            Hover(700, 680);
            WaitFor(() => Controls.mouseArt.canSelect && orbs[1].Particles > 5);
            // The Options orb grows too, but the cursor is not highlighted over it.
            Hover(500, 640);
            WaitFor(() => orbs[2].Particles > 5);
            Assert.False(Controls.mouseArt.canSelect);
            // Moves off the orbs so the next test starts with none hovered.
            Hover(900, 100);
        }

        [Fact]
        public void CreditsOpenFromTheTitleAndAClickOrEscGoesBack()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            // The credits open from the bottom of the title; a click anywhere or Esc goes back.
            Click(500, 700);
            WaitScreen(ScreenManager.ScreenType.Credits);
            Click(500, 400);
            WaitScreen(ScreenManager.ScreenType.Intro);
            Click(500, 700);
            WaitScreen(ScreenManager.ScreenType.Credits);
            Key("Escape");
            WaitScreen(ScreenManager.ScreenType.Intro);
        }

        [Fact]
        public void SavedOptionsAndAHandSetStylusAreWhatTheStartLoads()
        {
            try
            {
                OpenOptions();
                // Drags the music and sound sliders left and the brightness slider right, then
                // waits for the sound volume to be applied before saving with the button at (200,
                // 675).
                Drag(812, 512, 150);
                Drag(812, 362, 300);
                Drag(298, 400, 450);
                WaitFor(() => Audio.sfxVolume == 0.25f);
                Click(200, 675);
                WaitScreen(ScreenManager.ScreenType.Intro);
                string[] saved = File.ReadAllLines(Path.Combine(Saves, "Options.sav"));
                Assert.Equal(new[] { "0.25", "0.5", "False" }, saved.Take(3));
                // Sets the stylus flag in the saved file by hand.
                saved[4] = "True";
                File.WriteAllLines(Path.Combine(Saves, "Options.sav"), saved);
                // The live values are set to 1 on the game thread first, so each assertion shows a
                // value the load itself read from the file.
                OnGameThread(() => { Audio.sfxVolume = Audio.musicVolume = Game1.Instance.brightness = 1; SaveController.LoadOptions(); });
                Assert.Equal(0.25f, Audio.sfxVolume);
                Assert.Equal(0.5f, Audio.musicVolume);
                // The brightness the dragged slider position maps to, compared to four decimals.
                Assert.Equal(0.75f + 188 / 600f * 1.75f, Game1.Instance.brightness, 4);
                Assert.True(Controls.stylus);
                Assert.False(Game1.Instance.graphics.IsFullScreen);
            }
            finally
            {
                ResetOptions();
            }
        }

        [Fact]
        public void AMalformedOptionsFileIsDeletedAndTheDefaultsUsed()
        {
            string file = Path.Combine(Saves, "Options.sav");
            try
            {
                // A first line that is not a number makes the file malformed.
                File.WriteAllLines(file, new[] { "loud", "1" });
                OnGameThread(() => { Audio.musicVolume = 0.5f; SaveController.LoadOptions(); });
                Assert.False(File.Exists(file));
                Assert.Equal(1f, Audio.musicVolume);
                Assert.True(Game1.Instance.graphics.IsFullScreen);
            }
            finally
            {
                ResetOptions();
            }
        }

        [Fact]
        public void OptionsCancelPutsBackTheVolumesAndBrightnessDraggedLive()
        {
            try
            {
                OpenOptions();
                // The music slider dragged fully left silences the music cue; the sound slider
                // silences the SFX category; the brightness slider fully right sets the shader's
                // intensity to 2.5, all before any save.
                Drag(812, 212, 150);
                WaitFor(() => Audio.musicCueVol == 0f);
                Drag(812, 212, 300);
                WaitFor(() => SfxCategoryVolume() == 0f);
                Drag(298, 812, 450);
                WaitFor(() => Game1.Instance.brightnessShader.Parameters["intensity"].GetValueSingle() == 2.5f);
                // Cancel restores all three live values to 1 and leaves the file as the defaults.
                Click(824, 675);
                WaitScreen(ScreenManager.ScreenType.Intro);
                Assert.Equal(1f, Audio.musicCueVol);
                Assert.Equal(1f, SfxCategoryVolume());
                Assert.Equal(1f, Game1.Instance.brightnessShader.Parameters["intensity"].GetValueSingle());
                Assert.Equal(defaultOptions, File.ReadAllLines(Path.Combine(Saves, "Options.sav")));
            }
            finally
            {
                ResetOptions();
            }
        }

        [Fact]
        public void OptionsFlipsFullscreenAndEscPutsBackTheWindow()
        {
            OpenOptions();
            // The fullscreen box turns fullscreen on at once; leaving with Esc restores the
            // window.
            Click(724, 550);
            WaitFor(() => Game1.Instance.graphics.IsFullScreen);
            Key("Escape");
            WaitScreen(ScreenManager.ScreenType.Intro);
            Assert.False(Game1.Instance.graphics.IsFullScreen);
        }

        [Fact]
        public void AltEnterFlipsFullscreenAndBack()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            // Alt+Enter toggles fullscreen on the title without the options screen.
            AltEnter();
            WaitFor(() => Game1.Instance.graphics.IsFullScreen);
            AltEnter();
            WaitFor(() => !Game1.Instance.graphics.IsFullScreen);
        }

        [Fact]
        public void PrintScreenSavesTheCanvasAsPngAndShowsItsPath()
        {
            string folder = Path.Combine(Home, "Documents", "Siphon Spirit", "Screenshots");
            WaitScreen(ScreenManager.ScreenType.Intro);
            // Print Screen saves into the documents Screenshots folder under the test home.
            Key("Print");
            WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder, "Siphon Spirit *.png").Length > 0);
            // The newest shot is taken as the first file, which the message must name.
            string shot = Directory.GetFiles(folder)[0];
            WaitFor(() => Field<string>(Game1.Instance, "screenshotMessage") == "Screenshot saved: " + shot);
            byte[] header = File.ReadAllBytes(shot).Take(24).ToArray();
            // In a PNG the IHDR chunk holds width and height as big-endian four-byte numbers at
            // bytes 16 and 20; the low two bytes of each suffice for sizes below 65536.
            Assert.Equal(GlobalData.ScreenWidth, header[18] << 8 | header[19]);
            Assert.Equal(GlobalData.ScreenHeight, header[22] << 8 | header[23]);
        }

        [Fact]
        public void ANewGameInAnEmptySlotUnlocksTheFreeWorldsAndLevelsAndOpensTheMap()
        {
            // An absent slot 1, so the first click selects an empty slot and the second starts a
            // new game there.
            File.Delete(Path.Combine(Saves, "1.sav"));
            OpenSaves();
            Click(500, 220);
            WaitFor(() => SaveController.currentSave == 1);
            Click(500, 220);
            WaitScreen(ScreenManager.ScreenType.Map);
            SaveFile save = SaveController.GetSpecificFile(1);
            // WorldInfo's first line is skipped; a world or level is expected unlocked exactly
            // when both of its listed columns read "0".
            IEnumerable<string[]> worlds = File.ReadLines("Content/WorldInfo.xnb").Skip(1).Select(l => l.Split(','));
            IEnumerable<string[]> levels = File.ReadLines("Content/LevelInfo.xnb").Select(l => l.Split(','));
            Assert.Equal(worlds.Where(f => f[3] == "0" && f[4] == "0").Select(f => int.Parse(f[0])).OrderBy(k => k), save.MapSaveData.Keys.OrderBy(k => k));
            Assert.Equal(levels.Where(f => f[16] == "0" && f[17] == "0").Select(f => int.Parse(f[0])).OrderBy(k => k), save.LevelSaveData.Keys.OrderBy(k => k));
            Assert.True(save.Demo);
            LeaveMap();
        }

        [Fact]
        public void ASavedSlotShowsItsSummaryAndStartLoadsIt()
        {
            MakeSave(2);
            OpenSaves();
            SaveFileDetails details = Field<Dictionary<int, SaveFileDetails>>(Current(), "saveFileDetails")[2];
            // MakeSave's slot summary: score 1234, one level cleared, one spirit, and the first
            // map's title.
            Assert.Equal((1234, 1, 1, "maptitle1"), (details.totalScore, details.totalClearLevels, details.totalSpirits, details.topMapName));
            Click(500, 390);
            WaitFor(() => SaveController.currentSave == 2);
            // The slot screen's start button opens the selected slot's map.
            Click(870, 695);
            WaitScreen(ScreenManager.ScreenType.Map);
            Assert.Equal(1234, SaveController.LevelHighScore(2));
            LeaveMap();
        }

        [Fact]
        public void EraseAsksFirstThenNoKeepsAndYesDeletesTheSave()
        {
            MakeSave(3);
            OpenSaves();
            Click(500, 550);
            WaitFor(() => SaveController.currentSave == 3);
            // Erase asks first; No at the left keeps the slot, Yes at the right deletes it and
            // clears the selected slot to -1.
            Click(500, 695);
            WaitFor(() => Field<bool>(Current(), "eraseFileMode"));
            Click(170, 695);
            WaitFor(() => !Field<bool>(Current(), "eraseFileMode"));
            Assert.True(SaveController.SaveExists(3));
            Click(500, 695);
            WaitFor(() => Field<bool>(Current(), "eraseFileMode"));
            Click(870, 695);
            WaitFor(() => !SaveController.SaveExists(3));
            Assert.Equal(-1, SaveController.currentSave);
            // The back button returns to the title.
            Click(170, 695);
            WaitScreen(ScreenManager.ScreenType.Intro);
        }

        [Fact]
        public void TheMapShowsAHoveredLevelChangesWorldAndKeepsTheFullGameLevelLocked()
        {
            MakeSave(2);
            OpenSaves();
            Click(500, 390);
            WaitFor(() => SaveController.currentSave == 2);
            Click(500, 390);
            WaitScreen(ScreenManager.ScreenType.Map);
            Screen map = Current();
            // Over level 2's icon the selection is 2 and the cursor can select; over level 7's
            // icon the selection stays -1.
            Hover(440, 350);
            WaitFor(() => Field<int>(map, "mapScreenSelection") == 2 && Controls.mouseArt.canSelect);
            Hover(720, 270);
            WaitFor(() => Field<int>(map, "mapScreenSelection") == -1);
            MapObject full = Field<List<MapObject>>(map, "mapObjects").Single(o => o.number == 7);
            Assert.True(SaveController.LevelUnlocked(7) && full.demoLocked && !full.unlocked);
            // Clicking the demo-locked icon starts no screen change.
            Click(720, 270);
            Thread.Sleep(500);
            Assert.Equal(ScreenManager.ScreenType.Map, ScreenManager.CurrentScreenType);
            Assert.False(ScreenManager.ChangingScreens);
            // A hidden full-game level shows the hidden icon, its kind read past the prefix
            string info = GlobalData.allLevelInfo[7];
            MapObject hidden = null;
            OnGameThread(() =>
            {
                // A new map screen is built on the game thread with level 7's kind swapped to a
                // prefixed hidden kind, then the entry is put back before any other read.
                GlobalData.allLevelInfo[7] = info.Replace(",Skeleton,", ",hDemon,");
                MapScreen screen = new MapScreen();
                screen.Initialize();
                hidden = Field<List<MapObject>>(screen, "mapObjects").Single(o => o.number == 7);
                GlobalData.allLevelInfo[7] = info;
            });
            Assert.True(hidden.isDemon && hidden.demoLocked);
            Assert.Equal("Animations\\MapAndUI\\MapIcons_Hidden", hidden.image);
            // The arrows switch between world 2 and world 1; the bottom-left button returns to the
            // slot screen.
            Click(850, 50);
            WaitFor(() => Field<int>(map, "map") == 2);
            Click(400, 50);
            WaitFor(() => Field<int>(map, "map") == 1);
            Click(137, 739);
            WaitScreen(ScreenManager.ScreenType.SaveFile);
            Key("Escape");
            WaitScreen(ScreenManager.ScreenType.Intro);
        }

        [Theory]
        [InlineData(330, "http://www.gamestudio.example/siphonspirit/download.php")]
        [InlineData(378, "http://www.gamestudio.example/siphonspirit")]
        [InlineData(426, null)]
        public void ABuyScreenButtonOpensItsPageAndQuits(int y, string url)
        {
            // a game of its own, since it quits: its own home and a browser that writes down its page
            string home = Directory.CreateTempSubdirectory("siphon-buy-").FullName;
            string saves = Path.Combine(home, "Documents", "Siphon Spirit", "Saves");
            string browser = Path.Combine(home, "browser"), opened = Path.Combine(home, "opened");
            Directory.CreateDirectory(saves);
            File.WriteAllLines(Path.Combine(saves, "Options.sav"), defaultOptions);
            File.WriteAllText(browser, "echo \"$1\" > \"" + opened + "\"\n");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"Siphon Spirit.dll\"") { WorkingDirectory = AppContext.BaseDirectory };
            start.Environment["HOME"] = home;
            start.Environment["BROWSER"] = "sh " + browser;
            using (Process game = Process.Start(start))
            {
                try
                {
                    // clicks go to it once its window covers the fixture's
                    string window = "";
                    // Waits up to 120 for the second game's 1024x768 window, then focuses it; the
                    // fixture's game reports inactive once it loses focus.
                    WaitFor(() => (window = Xdo("search", "--pid", game.Id.ToString(), "--name", "Siphon Spirit").Split('\n')[0]) != ""
                        && Xdo("getwindowgeometry", window).Contains("Geometry: 1024x768"), 120);
                    Xdo("windowfocus", window);
                    WaitFor(() => !Game1.Instance.IsActive);
                    Stopwatch watch = Stopwatch.StartNew();
                    // Every 1.5 s until the game exits: click the title's buy orb, wait, then the
                    // buy screen's button at height y; gives up after 300 s.
                    while (!game.WaitForExit(1500))
                    {
                        Assert.True(watch.Elapsed.TotalSeconds < 300, "the game did not quit");
                        ClickIn(window, 700, 680);
                        Thread.Sleep(1500);
                        ClickIn(window, 530, y);
                    }
                }
                finally
                {
                    // Stops the second game if it is still running and gives focus back to this
                    // process's window, whatever the outcome.
                    if (!game.HasExited)
                        game.Kill();
                    Xdo("windowfocus", Xdo("search", "--pid", Environment.ProcessId.ToString()).Split('\n')[0]);
                }
            }
            // A button with a page must have opened exactly that page; the last button opens none.
            if (url != null)
                WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim() == url);
            else
                Assert.False(File.Exists(opened));
            // Waits for the fixture's game to regain focus before deleting the temporary home.
            WaitFor(() => Game1.Instance.IsActive);
            Directory.Delete(home, true);
        }

        #region Helpers

        /// <summary>
        /// Press, move and release with 200 ms pauses, so the game sees the button held across
        /// frames while the slider moves.
        /// </summary>
        private static void Drag(int fromX, int toX, int y)
        {
            Hover(fromX, y);
            Xdo("mousedown", "1");
            Thread.Sleep(200);
            Hover(toX, y);
            Thread.Sleep(200);
            Xdo("mouseup", "1");
            Thread.Sleep(200);
        }

        private static void AltEnter()
        {
            // Holds Alt and Enter together for 300 ms so a frame sees both down, then releases
            // them in reverse order.
            Xdo("keydown", "alt", "Return");
            Thread.Sleep(300);
            Xdo("keyup", "Return", "alt");
            Thread.Sleep(200);
        }

        private static void ClickIn(string window, int x, int y)
        {
            // Moves relative to the given window rather than the screen, so it reaches the second
            // game's window.
            Xdo("mousemove", "--window", window, x.ToString(), y.ToString());
            Xdo("mousedown", "1");
            Thread.Sleep(200);
            Xdo("mouseup", "1");
        }

        private static void OpenOptions()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Click(500, 640);
            WaitScreen(ScreenManager.ScreenType.Options);
        }

        private static void OpenSaves()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Click(330, 680);
            WaitScreen(ScreenManager.ScreenType.SaveFile);
        }

        private static void LeaveMap()
        {
            Key("Escape");
            WaitScreen(ScreenManager.ScreenType.SaveFile);
            Key("Escape");
            WaitScreen(ScreenManager.ScreenType.Intro);
        }

        // A slot holding a won level 2 with its spirit freed, written as a victory writes it
        private static void MakeSave(int slot)
        {
            // Builds the slot through SaveController as a victory writes it: high score 1234 and a
            // spirit art for level 2.
            File.Delete(Path.Combine(Saves, slot + ".sav"));
            SaveController.currentSave = slot;
            SaveController.LoadSave();
            SaveController.SetHighScore(2, 1234);
            SaveController.SetArt(2, SaveData.HighScoreArts.Spirit0);
            SaveController.SaveFile();
            // Sets currentSave to 0 afterwards, so clicking the slot on the slot screen shows up
            // as a change to its number.
            SaveController.currentSave = 0;
        }

        // Puts back the fixture's options file, the values it loads, the shader and the volumes
        private static void ResetOptions()
        {
            File.WriteAllLines(Path.Combine(Saves, "Options.sav"), defaultOptions);
            OnGameThread(() =>
            {
                // Also puts the shader intensity and both volume channels back to 1, which the
                // cancel test expects at its start.
                SaveController.LoadOptions();
                Game1.Instance.brightnessShader.Parameters["intensity"].SetValue(1f);
                Audio.SetVolume(1f);
                Audio.staticSFXCategory.SetVolume(1f);
            });
        }

        private static float SfxCategoryVolume()
        {
            // The SFX category's current volume is its first _volume element, read by field name.
            return Field<float[]>(Audio.staticSFXCategory, "_volume")[0];
        }

        #endregion
    }
}
