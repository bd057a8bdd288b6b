using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    // The game's own cursor, highlighted over something clickable.
    public class MouseArt
    {
        public bool canSelect;
        private float alpha = 1f;

        /// <summary>
        /// Multiplies the cursor tint: 0 hides it, 1 draws it fully.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public void Draw(SpriteBatch sb)
        {
            // the textures load on the loading thread, so look them up here
            string image = canSelect ? "MouseHighlight" : "MouseCursor";
            sb.Draw(TextureManager.Texture(image).texture, Controls.currentMousePosition, Color.White * alpha);
        }
    }
}
