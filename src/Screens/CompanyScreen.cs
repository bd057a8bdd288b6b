/*
 * Shows a logo splash and then asks for the Intro screen once more than 2000 ms have built up from
 * each update's elapsed time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace Siphon_Spirit.Screens
{
    public class CompanyScreen : Screen
    {
        int timer = 0;

        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Company;

            // No content loads here, so the loading progress is reported as done at once.
            GlobalData.percentFinishedLoading = 100;
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            timer += gameTime.ElapsedGameTime.Milliseconds;
            // The ChangingScreens check stops a new change request on every update while the
            // transition runs.
            if (timer > 2000 && !ScreenManager.ChangingScreens)
            {
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
            }

            base.Update(gameTime);
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TextureManager.Texture("GarvetorGamesLogo1").texture, Vector2.Zero, Color.White);
            if (!ScreenManager.ChangingScreens)
            {
                // Blocks the thread for 250 ms on each drawn frame while no transition is in
                // progress.
                Thread.Sleep(250);
            }
            base.Draw(spriteBatch);
        }
    }
}
