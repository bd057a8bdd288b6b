using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Siphon_Spirit.Tests
{
    // The rules the missing types carry, through the code that uses them.
    [Collection("Game")]
    public class BuildTests
    {
        [Fact]
        public void LevelRecordStartsUnbeatenAndKeepsItsRankArt()
        {
            SaveController.Initialize();
            SaveController.AddLevelData(9);
            Assert.Equal(-1, SaveController.LevelHighScore(9));
            Assert.Equal("", SaveController.GetLevelHighScoreArt(9));
            Assert.True(SaveController.SetHighScore(9, 0));
            SaveController.SetArt(9, SaveData.HighScoreArts.B);
            Assert.Equal("B-Rank", SaveController.GetLevelHighScoreArt(9));
            SaveController.SetArt(9, SaveData.HighScoreArts.Spirit1);
            Assert.True(SaveController.LevelHasSpirit(9));
        }

        [Fact]
        public void SaveSlotReadsBackThroughItsBinder()
        {
            SaveController.Initialize();
            SaveController.currentSave = 3;
            SaveController.AddLevelData(9);
            SaveController.SetHighScore(9, 50);
            SaveController.SetArt(9, SaveData.HighScoreArts.A);
            SaveController.SaveFile();
            SaveFile read = SaveController.GetSpecificFile(3);
            Assert.Equal(50, read.LevelSaveData[9].highScore);
            Assert.Equal(SaveData.HighScoreArts.A, read.LevelSaveData[9].highArt);
            SaveController.DeleteCurrentSave();
        }

        [Fact]
        public void OscillationMovesOnlyWhileContinuousOrFollowed()
        {
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(250));
            Oscillation osc = new Oscillation(2, 2, 10, 20, 0, (float)Math.PI / 2);
            Assert.Equal(new Vector2(0, 20), osc.offset);
            Oscillation.continuous = false;
            osc.Update(frame);
            Assert.Equal(new Vector2(0, 20), osc.offset);
            osc.beingUsed = true;
            osc.Update(frame);
            Assert.Equal(10 * (float)Math.Sin(0.5), osc.offset.X, 3);
            Vector2 followed = osc.offset;
            osc.Update(frame);
            Assert.Equal(followed, osc.offset);
            Oscillation.continuous = true;
            osc.Update(frame);
            Oscillation.continuous = false;
            Assert.NotEqual(followed, osc.offset);
        }

        [Fact]
        public void DebugLogKeepsItsNewestMessages()
        {
            Debugger log = new Debugger();
            for (int i = 0; i < 2000; i++)
            {
                log.AddDebugMessage("message " + i, Debugger.DebugType.General);
            }
            string text = log.ToString();
            Assert.Contains("message 1999", text);
            Assert.DoesNotContain("message 10\n", text);
            Assert.True(text.Split('\n').Length <= 500);
        }
    }
}
