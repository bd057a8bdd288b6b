/*
 * Base class for game screens: Initialize marks the screen ready to display, Update accumulates
 * its lifetime in milliseconds, and Draw does nothing, so subclasses override these and call the
 * base versions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Siphon_Spirit.Screens
{
    public class Screen
    {
        public string MyMusicName = "";
        protected bool mReadyToDisplay;
        protected bool mIsPaused;
        public ScreenManager.ScreenType MyScreenType;
        protected int totalLiveTime = 0;
        public Screen()
        {
        }

        public bool ReadyToDisplay { get { return mReadyToDisplay; } }
        public bool IsPaused { get { return mIsPaused; } }

        public virtual void Initialize()
        {
            mReadyToDisplay = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            // Advances only when a subclass calls base.Update.
            totalLiveTime += gameTime.ElapsedGameTime.Milliseconds;
        }
    
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
