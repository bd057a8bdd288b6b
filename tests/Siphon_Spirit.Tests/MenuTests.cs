using System.IO;
using Siphon_Spirit.Screens;
using Xunit;
using static Siphon_Spirit.Tests.GameFixture;

namespace Siphon_Spirit.Tests
{
    // The menu jobs, played with the mouse and keys.
    [Collection("Game")]
    public class MenuTests
    {
        public MenuTests(GameFixture game) { }

        [Fact]
        public void CreditsOpenFromTheTitleAndAClickGoesBack()
        {
            WaitScreen(ScreenManager.ScreenType.Intro);
            Click(500, 700);
            WaitScreen(ScreenManager.ScreenType.Credits);
            Click(500, 400);
            WaitScreen(ScreenManager.ScreenType.Intro);
        }
    }
}
