/*
 * Shows the loading background with an orb whose particle count follows the global loading
 * percentage, and moves on to the Intro screen once loading reads 100.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit.Screens
{
    public class LoadingScreen : Screen
    {
        Orb LoadingOrb;

        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Loading;
            LoadingOrb = new Orb( new Vector2( 455, 373 ), OrbType.Loading, 1 );
            // Setting 100 here means the first Update fills the orb to 100 particles, turns them
            // gold and requests the Intro screen straight away.
            GlobalData.percentFinishedLoading = 100;
            
            base.Initialize();
        }

        public override void Update( GameTime gameTime )
        {
            LoadingOrb.Update( gameTime );
            // Adds one particle at a time until the count catches up with the percentage.
            while ( LoadingOrb.Particles < GlobalData.percentFinishedLoading )
            {
                LoadingOrb.AddNewParticle();
            }

            if ( GlobalData.percentFinishedLoading >= 100 )
            {
                LoadingOrb.SetParticleColor( Color.Gold );
                ScreenManager.ChangeScreen( ScreenManager.ScreenType.Intro );
            }

            base.Update( gameTime );
        }

        public override void Draw( SpriteBatch spriteBatch )
        {
            spriteBatch.Draw( TextureManager.Texture( "LoadingScreen" ).texture, Vector2.Zero, Color.White );
            LoadingOrb.Draw( spriteBatch );
            System.Threading.Thread.Sleep( 5 );
            base.Draw(spriteBatch);
        }
    }
}
