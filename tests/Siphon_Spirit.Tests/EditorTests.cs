/*
 * Drives the level editor of the shared running game the way a player would. Each test starts on
 * the title, presses E and acts through synthesized keys and clicks that wait until the game has
 * seen them. It then checks results by reading the editor screen's private fields through
 * reflection. InEditor returns to the gameplay tab and presses Escape, so the next test again
 * begins on the title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Siphon_Spirit.Screens;
using Xunit;
using static Siphon_Spirit.Tests.GameFixture;
using CreationMode = Siphon_Spirit.Screens.PublicEditScreen.CreationMode;

namespace Siphon_Spirit.Tests
{
    // The level editor, played from the title with the mouse and keys; what is made is
    // read from the editor screen itself.
    [Collection("Game")]
    public class EditorTests
    {
        /// <summary>
        /// Asking for the fixture makes xUnit start the shared game before these tests; the
        /// constructor itself does nothing with it.
        /// </summary>
        public EditorTests(GameFixture game) { }

        [Fact]
        public void EOnTheTitleOpensTheEditorAndEscGoesBack()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Press(Keys.E);
            WaitScreen(ScreenManager.ScreenType.PublicEdit);
            // The editor opens in its canvas mode, named "gameplay".
            Assert.Equal("gameplay", Mode());
            Press(Keys.Escape);
            WaitScreen(ScreenManager.ScreenType.Intro);
        }

        [Fact]
        public void ALetterKeyAndAClickPlaceThatObjectAtTheCursorWithTheDefaultSize()
        {
            InEditor(() =>
            {
                Press(Keys.O);
                Click(300, 200);
                // Waits for the game thread to handle the click. The first orb is then read under
                // key 0.
                WaitFor(() => Field<Dictionary<int, Orb>>(Current(), "orbs").Count == 1);
                Orb orb = Field<Dictionary<int, Orb>>(Current(), "orbs")[0];
                // O picks an enemy orb, which is placed exactly at the click with the default size
                // of 25 particles.
                Assert.Equal((OrbType.Enemy, new Vector2(300, 200), 25), (orb.type, orb.center, orb.Particles));
                Assert.Equal(CreationMode.EnemyOrb, BarMode());
            });
        }

        [Fact]
        public void TabGoesToTheLastTabAndBack()
        {
            InEditor(() =>
            {
                OpenMovementTab();
                Press(Keys.Tab);
                // From the movement tab, Tab goes to the canvas, and Tab again returns to the
                // movement tab rather than the first tab.
                WaitFor(() => Mode() == "gameplay");
                Press(Keys.Tab);
                WaitFor(() => Mode() == "oscillation");
            });
        }

        [Fact]
        public void OrbsTabDescribesTheHoveredTypeAClickPicksItAndTheBoxSetsTheSize()
        {
            InEditor(() =>
            {
                Press(Keys.Tab);
                WaitFor(() => Mode() == "orbselect");
                Hover(437, 150);                                          // the Heart tile
                WaitFor(() => Field<string>(Current(), "detailsString").StartsWith("The core of a demon's power."));
                Click(437, 150);
                WaitFor(() => Field<CreationMode>(Current(), "creationMode") == CreationMode.Heart);
                Click(860, 562);                                            // the Default Size box
                // The backspaces clear the box's current value before 4 and 0 are typed.
                Press(Keys.Back, Keys.Back, Keys.D4, Keys.D0);
                Press(Keys.Tab);
                WaitFor(() => Mode() == "gameplay");
                // Leaving the tab applies the typed size both to the editor and to the bar's
                // display.
                Assert.Equal(40, Field<int>(Current(), "createSize"));
                Assert.Equal((40, CreationMode.Heart), (Field<ControlBar>(Current(), "controlBar").DefaultSize, BarMode()));
            });
        }

        [Fact]
        public void MovementTabPreviewMovesLiveAndAddListsTheName()
        {
            InEditor(() =>
            {
                OpenMovementTab();
                Orb preview = Field<Orb>(Current(), "oscOrb");
                // The preview's resting center, so a later change shows the edits apply before Add
                // is clicked.
                Vector2 still = preview.center;
                Click(320, 372); Press(Keys.L, Keys.O, Keys.O, Keys.P);     // name
                Click(320, 412); Press(Keys.D2);                            // speed X
                Click(320, 452); Press(Keys.D2, Keys.D0, Keys.D0);          // size X
                WaitFor(() => preview.center != still);
                Click(350, 612);                                            // Add
                WaitFor(() => Field<List<string>>(Current(), "oscNames").Contains("loop"));
                LD_Osc osc = Assert.Single(Oscs());
                Assert.Equal(("loop", 2f, 200), (osc.name, osc.speedX, osc.sizeX));
            });
        }

        [Fact]
        public void SaveUpdatesAListedMovementAndDeleteRemovesIt()
        {
            InEditor(() =>
            {
                OpenMovementTab();
                Click(320, 372); Press(Keys.W, Keys.A, Keys.V, Keys.E);     // name
                Click(350, 612);                                            // Add
                // After Add, a Save button takes the Add button's spot, so the same point is
                // clicked to save.
                WaitFor(() => Field<bool>(Current(), "osc_SaveVisisble"));
                Click(320, 412); Press(Keys.D5);                            // speed X
                Click(350, 612);                                            // Save
                WaitFor(() => Oscs().Count == 1 && Oscs()[0].speedX == 5);
                Click(350, 642);                                            // Delete
                WaitFor(() => Oscs().Count == 0);
                Assert.Empty(Field<List<string>>(Current(), "oscNames"));
                // Once the last movement is deleted, the form returns to adding.
                Assert.True(Field<bool>(Current(), "osc_AddVisible"));
            });
        }

        [Fact]
        public void ADecimalBoxReadsItsPointOnAMachineThatWritesAComma()
        {
            CultureInfo machine = CultureInfo.CurrentCulture;
            // German formatting writes a comma for the decimal mark, so this checks that the box
            // still reads "1.5" with a point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                TextBox box = new TextBox(TextBox.BoxType.IsDouble, 0, 0);
                box.SetMinMax(-100, 100);
                box.SetText("1.5");
                Assert.Equal(1.5f, box.FloatValue);
            }
            finally
            {
                // Restored even on failure, so later tests run under the machine's own culture.
                CultureInfo.CurrentCulture = machine;
            }
        }

        // Opens the editor from the title, plays body, and goes back to the title from the canvas
        private static void InEditor(Action body)
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Press(Keys.E);
            WaitScreen(ScreenManager.ScreenType.PublicEdit);
            try
            {
                body();
            }
            finally
            {
                // Escape only leaves the editor from the canvas, and Tab returns there from the
                // other tabs.
                if (Mode() != "gameplay")
                {
                    Press(Keys.Tab);
                }
                Press(Keys.Escape);
                WaitScreen(ScreenManager.ScreenType.Intro);
            }
        }

        private static void OpenMovementTab()
        {
            Press(Keys.Tab);
            WaitFor(() => Mode() == "orbselect");
            // The movement tab's header on the orb selection page.
            Click(460, 60);
            WaitFor(() => Mode() == "oscillation");
        }

        // Keys held until the game has seen them down and up, so none is lost on a busy machine
        private static void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // Maps to xdotool key names: Back becomes BackSpace, D4 becomes "4", O becomes
                // "o", and keys such as Tab or Escape keep their enum name.
                string name = key == Keys.Back ? "BackSpace" : key >= Keys.D0 && key <= Keys.D9 ? (key - Keys.D0).ToString()
                    : key >= Keys.A && key <= Keys.Z ? key.ToString().ToLower() : key.ToString();
                Xdo("keydown", name);
                WaitFor(() => Controls.KeyDown(key));
                Xdo("keyup", name);
                WaitFor(() => !Controls.KeyDown(key));
            }
        }

        private static string Mode()
        {
            // The edit mode's enum name, such as "gameplay", "orbselect" or "oscillation".
            return Field<object>(Current(), "myEditMode").ToString();
        }

        private static CreationMode BarMode()
        {
            // The bar's displayer is private, so both the field and its MyMode property are read
            // through reflection.
            object displayer = Field<object>(Field<ControlBar>(Current(), "controlBar"), "modeDisplayer");
            return (CreationMode)displayer.GetType().GetProperty("MyMode").GetValue(displayer);
        }

        private static List<LD_Osc> Oscs()
        {
            // Movements added in the editor are stored in the level data being edited.
            return Field<LevelData>(Current(), "levelData").myLD_Oscs;
        }
    }
}
