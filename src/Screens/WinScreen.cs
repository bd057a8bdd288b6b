/*
 * Draws the results of a won level and waits for a confirm input, then moves to the map screen. It
 * layers the victory background, optional high-score and freed-spirit banners, the three score
 * texts, an optional speed image, the rank image and the cursor, all read from GlobalData.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit.Screens
{
    // The results of a won level; a click goes on to the map.
    public class WinScreen : Screen
    {
        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Win;
            // Marks loading as complete, because this screen loads nothing of its own.
            GlobalData.percentFinishedLoading = 100;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // The transition check stops a confirm input during a change from starting another
            // change.
            if (Controls.InputConfirm() && !ScreenManager.ChangingScreens)
            {
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Draw(TextureManager.Texture("VictoryScreen").texture, Vector2.Zero, Color.White);
            if (GlobalData.newHighScore)
            {
                sb.Draw(TextureManager.Texture("Victory_HighScore").texture, new Vector2(312, 40), Color.White);
            }
            if (GlobalData.spiritFreed)
            {
                sb.Draw(TextureManager.Texture("Victory_FreedSpirit").texture, new Vector2(312, 140), Color.White);
            }

            // particles, speed multiplier and total
            GlobalData.DrawCenteredText(GlobalData.particleScore, new Vector2(300, 300));
            GlobalData.DrawCenteredText(GlobalData.multiplierScore, new Vector2(300, 380));
            GlobalData.DrawCenteredText(GlobalData.totalScore, new Vector2(300, 460));
            // The speed image is optional and is skipped when no key is set.
            if (GlobalData.speedArt != null)
            {
                sb.Draw(TextureManager.Texture(GlobalData.speedArt).texture, new Vector2(450, 355), Color.White);
            }
            // The ranking's enum position indexes the texture keys: B is 5, which gives "B-Rank".
            sb.Draw(TextureManager.Texture(SaveData.HighScoreKeys[(int)GlobalData.ranking]).texture, new Vector2(700, 300), Color.White);
            // Drawn last so the cursor sits above everything else.
            Controls.mouseArt.Draw(sb);
        }
    }
}
