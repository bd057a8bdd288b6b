/*
 * Shows a purchase screen with three buttons stacked at the same x position: full version, website
 * and exit. The hovered button is highlighted, and confirming on it either opens a web page in the
 * default browser and quits the game, or just quits. Highlight flags are cleared at the start of
 * every Update, so Draw only shows the state of the current frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace Siphon_Spirit.Screens
{
    class DemoScreen : Screen
	{
		private bool fullHighlighted;
		private bool exitHighlighted;
		private bool websiteHighlighted;

		private const int buttonX = 425;
		/// <summary>
		/// Buttons are 216 pixels wide and 42 high; the exit and website positions are written as
		/// bottom edges minus the height, giving tops at 405 and 357.
		/// </summary>
		private const int buttonWidth = 641 - buttonX;
		private const int buttonHeight = 42;
		private const int fullVersionY = 309;
		private const int exitY = 447 - buttonHeight;
		private const int websiteY = 399 - buttonHeight;

		public override void Initialize()
		{
			MyScreenType = ScreenManager.ScreenType.DemoScreen;
			GlobalData.percentFinishedLoading = 100;
			// The shared cursor art keeps any alpha set elsewhere, so it is reset to fully opaque
			// for this screen.
			Controls.mouseArt.SetAlpha (1f);
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// Input is ignored while the game window is not focused.
			if (!Game1.Instance.IsActive)
				return;

			fullHighlighted = false;
			exitHighlighted = false;
			websiteHighlighted = false;

			// The else-if chain makes at most one button highlighted or triggered per frame.
			if (Controls.MouseWithin(buttonX, fullVersionY, buttonX + buttonWidth, fullVersionY + buttonHeight))
			{
				if (Controls.InputConfirm())
				{
					if (Game1.Instance.graphics.IsFullScreen)
					{
						Game1.Instance.SetFullScreen(true);
						Game1.Instance.graphics.ApplyChanges();
					}
					// UseShellExecute hands the address to the operating system, which opens it in
					// the default browser; the game then exits.
					Process.Start(new ProcessStartInfo("http://www.gamestudio.example/siphonspirit/download.php") { UseShellExecute = true });
					Game1.Instance.Exit();
				}

				fullHighlighted = true;
			}

			else if (Controls.MouseWithin(buttonX, exitY, buttonX + buttonWidth, exitY + buttonHeight))
			{
				if (Controls.InputConfirm())
					Game1.Instance.Exit();

				exitHighlighted = true;
			}

			else if (Controls.MouseWithin(buttonX, websiteY, buttonX + buttonWidth, websiteY + buttonHeight))
			{
				if (Controls.InputConfirm())
				{
					if (Game1.Instance.graphics.IsFullScreen)
					{
						Game1.Instance.SetFullScreen(true);
						Game1.Instance.graphics.ApplyChanges();
					}
					Process.Start(new ProcessStartInfo("http://www.gamestudio.example/siphonspirit") { UseShellExecute = true });
					Game1.Instance.Exit();
				}
				websiteHighlighted = true;
			}
		}

		public override void Draw(SpriteBatch sb)
		{
			sb.Draw(TextureManager.Texture("buyScreen").texture, Vector2.Zero, Color.White);

			if (websiteHighlighted)
				sb.Draw(TextureManager.Texture("buyScreen_WebsiteButton_h").texture, new Vector2(buttonX, websiteY), Color.White);
			else
				sb.Draw(TextureManager.Texture("buyScreen_WebsiteButton").texture, new Vector2(buttonX, websiteY), Color.White);

			if (fullHighlighted)
				sb.Draw(TextureManager.Texture("buyScreen_FullVersionButton_h").texture, new Vector2(buttonX, fullVersionY), Color.White);
			else
				sb.Draw(TextureManager.Texture("buyScreen_FullVersionButton").texture, new Vector2(buttonX, fullVersionY), Color.White);

			if (exitHighlighted)
				sb.Draw(TextureManager.Texture("buyScreen_ExitButton_h").texture, new Vector2(buttonX, exitY), Color.White);
			else
				sb.Draw(TextureManager.Texture("buyScreen_ExitButton").texture, new Vector2(buttonX, exitY), Color.White);
 
			Controls.mouseArt.Draw (sb);
		}
	}
}
