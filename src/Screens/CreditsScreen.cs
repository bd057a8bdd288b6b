/*
 * Shows a static credits page with a blinking continue prompt, and returns to the intro screen on
 * confirm or back input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Siphon_Spirit.Screens
{
	public class CreditsScreen : Screen
	{
		int timer = 0;
		public override void Initialize()
		{
            MyScreenType = ScreenManager.ScreenType.Credits;
            // Nothing loads here, so loading progress is reported as complete.
            GlobalData.percentFinishedLoading = 100;
            base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// While the window is inactive the blink timer freezes and input is ignored.
			if(!Game1.Instance.IsActive)
				return;
			
			timer += gameTime.ElapsedGameTime.Milliseconds;
			// The timer wraps every 2000 ms; Draw shows the first prompt image for the first
			// second and the second image for the next.
			if(timer >= 2000)
				timer -= 2000;
			
			if(Controls.InputConfirm() || Controls.InputBack())
			{
				ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
			}
		}
		public override void Draw(SpriteBatch sb)
		{
			sb.Draw(TextureManager.Texture("creditsPage").texture, Vector2.Zero, Color.White);
			
			if(timer < 1000)
			{
				sb.Draw(TextureManager.Texture("clickToGoOn1").texture, new Vector2(981, 708), Color.White);
			}
			else
			{
				sb.Draw(TextureManager.Texture("clickToGoOn2").texture, new Vector2(981, 708), Color.White);
			}
		}
	}
}
