using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    /// <summary>
    /// Stores visual information about a texture.
    /// </summary>
    public class TextureData
    {
        /// <summary>
        /// Unassigned, texture is null, rectangle and origin zero, loaded false.
        /// </summary>
        public Texture2D texture;
        public Rectangle rectangle;
        public Vector2 origin;
        public bool loaded;
    }
}
