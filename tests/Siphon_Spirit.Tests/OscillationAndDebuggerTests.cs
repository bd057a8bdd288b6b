/*
 * Checks that an Oscillation's offset moves only in frames where it is continuous or marked as
 * being used, and that the Debugger log keeps its latest messages within a line bound.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Siphon_Spirit.Tests
{
    // The oscillation's timing and the debug log's bound, checked on their own.
    [Collection("Game")]
    public class OscillationAndDebuggerTests
    {
        [Fact]
        public void OscillationMovesOnlyWhileContinuousOrFollowed()
        {
            // Every Update below gets this same 250 ms elapsed time.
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
            // beingUsed is not set again, so this update must leave the offset unchanged.
            osc.Update(frame);
            Assert.Equal(followed, osc.offset);
            Oscillation.continuous = true;
            osc.Update(frame);
            // The static flag is reset before asserting, so a failure can't leave it on for other
            // tests in the "Game" collection.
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
            // The trailing newline stops "message 10" from also matching "message 100" and later
            // entries.
            Assert.DoesNotContain("message 10\n", text);
            Assert.True(text.Split('\n').Length <= 500);
        }
    }
}
