/*
 * Shows a "Lost N Energy" text that rises and fades, plus a red border flash; the owner calls
 * Update each frame, Draw and DrawRed to render, and IsDead to know when to drop it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Siphon_Spirit{
    public class LostEnergy
    {
        private const float totalDistance = 30f;
		private const float totalTime = 1700f; // 1.7seconds
		private const float timeToStartFade = 1000f;
		private const float alphaFadingTime = 700f;
		private const float scale = 0.5f;
		private const float timeForFullRedAlpha = 100f;
		private const float timeForNoRedAlpha = 666f;

		private string display;
		private int timer = 0;
		private Vector2 position;
		private Vector2 size;
		private float alpha = 1f;
		private float redAlpha = 0;
        public LostEnergy(int x, int y, int points)
		{
			position = new Vector2(x, y);
			display = "Lost " + points + " Energy";
			// Half the measured text size, times scale, is passed to DrawString as the origin.
			size = Game1.font.MeasureString(display);
			size /= 2;
			size *= scale;
		}

		public void Update(GameTime gametime)
		{
			timer += gametime.ElapsedGameTime.Milliseconds;
			// Rise is proportional to elapsed time, so over the full 1700 ms the text moves up 30
			// units.
			position.Y -= totalDistance * (gametime.ElapsedGameTime.Milliseconds / totalTime);

			if (timer > timeToStartFade)
			{
				// At timer 1350 alpha is 1 - 350/700 = 0.5; it reaches 0 at 1700 ms, making IsDead
				// true.
				alpha = 1 - ((timer - timeToStartFade) / alphaFadingTime);
			}

			// The red flash ramps up over the first 100 ms, then falls by elapsed/666 per frame.
			if (timer <= timeForFullRedAlpha)
				redAlpha += gametime.ElapsedGameTime.Milliseconds / timeForFullRedAlpha;
			else
				redAlpha -= gametime.ElapsedGameTime.Milliseconds / timeForNoRedAlpha;

		}

		public void Draw(SpriteBatch sb)
		{
			sb.DrawString(Game1.font, display, position, Color.White * alpha, 0, size, scale, SpriteEffects.None, 0);
		}
		public void DrawRed(SpriteBatch sb)
		{
			if(redAlpha <= 0) return;
			sb.Draw(TextureManager.Texture("RedBorder").texture, TextureManager.Texture("RedBorder").rectangle, Color.White * redAlpha);


		}
		public bool IsDead()
		{
			return alpha <= 0;
		}
	}
}
