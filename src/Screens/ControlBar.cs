using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit.Screens
{
    // The editor's bar in placing mode: what a click creates, the default size and the reveal depth.
    public class ControlBar
    {
        private Vector2 position = new Vector2(0, 600);
        private Vector2 sizeTitlePos = new Vector2(150, 620);
        private Vector2 sizeBoxPos = new Vector2(150, 660);
        private OrbDisplayer modeDisplayer;
        private float alpha = 1f;

        public int DefaultSize { get; set; }
        public int RevealDepth { get; set; }

        public ControlBar()
        {
            // Starts with no creation mode so modeDisplayer is never null when Draw runs.
            SetCreationMode(PublicEditScreen.CreationMode.None, "");
        }

        public void SetCreationMode(PublicEditScreen.CreationMode mode, string details)
        {
            modeDisplayer = new OrbDisplayer(mode, 20, 610, mode);
        }

        // Fade the bar while the mouse is over it, so objects can be placed beneath
        public void Update(Vector2 mousePosition)
        {
            // At or below y = 600 the mouse is over the bar, so the bar drops to 30% opacity;
            // elsewhere it is fully opaque.
            alpha = (mousePosition.Y >= position.Y) ? 0.3f : 1f;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(TextureManager.Texture("Editor/ControlBar").texture, position, Color.White * alpha);
            modeDisplayer.Draw(sb);
            sb.Draw(TextureManager.Texture("Editor/DefaultSizeTitle").texture, sizeTitlePos, Color.White * alpha);
            sb.Draw(TextureManager.Texture("Editor/NumberBox").texture, sizeBoxPos, Color.White * alpha);
            // The size number is drawn in black with no alpha, so it stays fully readable while
            // the rest of the bar fades.
            GlobalData.DrawRightText(DefaultSize.ToString(), sizeBoxPos + new Vector2(43, 12), Color.Black);
            GlobalData.DrawCenteredTextSmall("Reveal depth: " + RevealDepth, new Vector2(400, 672), Color.White * alpha);
        }
    }
}
