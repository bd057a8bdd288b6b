/*
 * Runs screen transitions for the game. ChangeScreen queues the next screen behind the active one
 * and starts its Initialize on a background thread. Update fades a black overlay in, swaps screens
 * once it is opaque, shows a loading overlay with an orb while the loading percentage stays under
 * 100, and then fades both overlays out. The active screen is element 0 of a static list, and a
 * popup screen, while set, takes over Update and Draw entirely. Initialize must run before
 * ChangeScreen, because it creates the loading orb that ChangeScreen uses.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace Siphon_Spirit.Screens
{
    public class ScreenManager
    {
        public enum ScreenType
        {
            None,
            Company,
            Map,
            Gameplay,
            Intro,
            Loading,
            SaveFile,
            Win,
            Edit,
            Options,
            Credits,
            PublicEdit,
            DemoScreen
        }

        /// <summary>
        /// Milliseconds for a full fade: alpha grows by elapsed / 500, so a 16 ms tick adds 0.032.
        /// The loading overlay uses half this rate and fades in 250 ms.
        /// </summary>
        private const float FADE_RATE = 500f;

        /// <summary>
        /// Index 0 is the screen being shown; during a change the incoming screen waits at index 1
        /// until the fade finishes.
        /// </summary>
        private static List<Screen> currentScreen = new List<Screen>();
        private static Screen popUpScreen = null;

        static ScreenType previousScreenType;
        static ScreenType currentScreenType;
        public static ScreenType CurrentScreenType
        {
            get { return currentScreenType; }
        }
        public static ScreenType PreviousScreenType
        {
            get { return previousScreenType; }
        }

        static private bool changingScreens = false;
        static private bool showingLoading = false;
        /// <summary>
        /// This is true while fading to black or while the loading overlay is up, but ChangeScreen
        /// itself only checks changingScreens.
        /// </summary>
        public static bool ChangingScreens
        {
            get { return changingScreens || showingLoading; }
        }

        Texture2D blackScreen;
        static Orb LoadingOrb;

        float alpha = 0.0f,    //used to fade between the black screen/image
              loadingAlpha = 0.0f; //used to fade the black image behind the loading orb
        
        #region Initialize, Update, and Draw

        public void Initialize()
        {
            currentScreen.Add( new CompanyScreen() );
            currentScreenType = ScreenType.Company;
            currentScreen[ 0 ].Initialize();

            blackScreen = new Texture2D( Game1.Instance.GraphicsDevice, 1, 1 );
            Color[] data = new Color[ 1 ];
            data[ 0 ] = Color.Black;
            blackScreen.SetData( data );
            LoadingOrb = new Orb( new Vector2( 455, 373 ), OrbType.Loading, 1 );
        }

        public void Update( GameTime gameTime )
        {
            // A popup freezes the fade, the loading overlay and the screen underneath until
            // RemovePopup clears it.
            if ( popUpScreen != null )
            {
                popUpScreen.Update( gameTime );
                return;
            }
            if ( changingScreens )
            {
                alpha += gameTime.ElapsedGameTime.Milliseconds / FADE_RATE;
                if ( alpha >= 1 )
                {
                    alpha = 1;
                    // The loading overlay appears only if the new screen's background Initialize
                    // has not yet brought the percentage to 100.
                    if ( GlobalData.percentFinishedLoading < 100 )
                    {
                        showingLoading = true;
                    }
                    changingScreens = false;

                    // Leaving a gameplay screen unloads these two texture sets before the screen
                    // is dropped.
                    if ( currentScreen[ 0 ].MyScreenType == ScreenType.Gameplay )
                    {
                        TextureManager.RemoveTextures( TextureManager.ContentManagers.CloseCutscene );
                        TextureManager.RemoveTextures( TextureManager.ContentManagers.InGameDisplays );
                    }

                    // Dropping index 0 promotes the queued screen, whose Initialize may still be
                    // running on the loader thread.
                    currentScreen.RemoveAt( 0 );

                    if ( currentScreen[ 0 ].MyMusicName.Length > 0 )
                    {
                        Audio.PlayMusic( currentScreen[ 0 ].MyMusicName );
                    }
                    
                    Controls.mouseArt.SetAlpha( 1 );

                    previousScreenType = currentScreenType;
                    currentScreenType = currentScreen[ 0 ].MyScreenType;
                }


            }
            if ( showingLoading )
            {
                if ( loadingAlpha < 1 )
                {
                    loadingAlpha += gameTime.ElapsedGameTime.Milliseconds / ( FADE_RATE / 2 );
                    if ( loadingAlpha > 1 )
                    {
                        loadingAlpha = 1;
                    }
                }
                // showingLoading clears once loading reaches 100, and the overlay then fades out
                // over the following ticks through the block below.
                if ( GlobalData.percentFinishedLoading >= 100 )
                {
                    showingLoading = false;
                }
                LoadingOrb.Update( gameTime );
                while ( LoadingOrb.Particles < GlobalData.percentFinishedLoading )
                {
                    LoadingOrb.AddNewParticle();
                }

                if ( GlobalData.percentFinishedLoading >= 100 )
                {
                    LoadingOrb.SetParticleColor( Color.Gold );
                }
            }
            // ChangingScreens turns false only after both the fade to black and the loading have
            // finished, so the overlays fade out only then.
            if (!ChangingScreens)
            {
                if ( alpha > 0 )
                {
                    alpha -= gameTime.ElapsedGameTime.Milliseconds / FADE_RATE;
                    if ( alpha < 0 )
                    {
                        alpha = 0;
                    }
                }
                if ( loadingAlpha > 0 )
                {
                    loadingAlpha -= gameTime.ElapsedGameTime.Milliseconds / ( FADE_RATE / 2 );
                    if ( loadingAlpha < 0 )
                    {
                        loadingAlpha = 0;
                    }
                }
            }
            // The outgoing screen keeps updating during the fade, while the incoming one is held
            // back as long as the loading overlay is up.
            if (currentScreen.Count > 0 && !showingLoading)
            {
                currentScreen[ 0 ].Update( gameTime );
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if ( popUpScreen != null )
            {
                popUpScreen.Draw( spriteBatch );
                return;
            }

            // A screen that is not ReadyToDisplay is skipped, leaving only the overlays drawn.
            if (currentScreen.Count > 0 && currentScreen[0].ReadyToDisplay)
            {
                currentScreen[ 0 ].Draw( spriteBatch );
            }
            if ( alpha != 0 )
            {
                // The 1x1 black texture is stretched to the full screen through the scale vector.
                spriteBatch.Draw( blackScreen, Vector2.Zero, null, Color.White * alpha, 0, Vector2.Zero, new Vector2(GlobalData.ScreenWidth, GlobalData.ScreenHeight), SpriteEffects.None, 0 );
            }
            if ( loadingAlpha != 0 )
            {
                spriteBatch.Draw( TextureManager.Texture( "LoadingScreen" ).texture, Vector2.Zero, Color.White * loadingAlpha );
                LoadingOrb.alpha = loadingAlpha;
                LoadingOrb.Draw( spriteBatch );
                Thread.Sleep( 1 );
            }
        }

        #endregion

        #region Popup, Change, Move Forward and Back

        public static void Popup( ScreenType popup )  //used for one-screen buttons (like the options menu from the title screen, with a back button)
        {
            // Only Options opens a popup; any other type leaves the current popup as it was.
            switch ( popup )
            {
                case ScreenType.Options :
                    popUpScreen = new OptionsScreen();
                    popUpScreen.Initialize();
                    break;
                default :
                    break;
            }       
        }

        public static void RemovePopup()
        {
            popUpScreen = null;
        }

        public static void ChangeScreen(ScreenType target)
        {
            // A request made while fading to black is ignored.
            if (changingScreens)
            {
                return;
            }
            LoadingOrb.RemoveAllParticles();
            LoadingOrb.SetParticleColor( Color.White );
            switch (target)
            {
                case ScreenType.Company:
                    currentScreen.Add(new CompanyScreen());
                    break;
                case ScreenType.Credits:
                    currentScreen.Add( new CreditsScreen() );
                    break;
                case ScreenType.Edit:
                    currentScreen.Add( new EditScreen() );
                    break;
                case ScreenType.Gameplay:
                    currentScreen.Add(new GameplayScreen());
                    break;
                case ScreenType.Intro:
                    currentScreen.Add(new IntroScreen());
                    break;
                case ScreenType.Loading:
                    currentScreen.Add(new LoadingScreen());
                    break;
                case ScreenType.Map:
                    currentScreen.Add( new MapScreen() );
                    break;
                case ScreenType.Options:
                    currentScreen.Add( new OptionsScreen() );
                    break;
                case ScreenType.SaveFile:
                    currentScreen.Add(new SaveFileScreen());
                    break;
                case ScreenType.Win:
                    currentScreen.Add( new WinScreen() );
                    break;
                case ScreenType.PublicEdit:
                    currentScreen.Add( new PublicEditScreen() );
                    break;
                case ScreenType.DemoScreen:
                    currentScreen.Add( new DemoScreen() );
                    break;
                default:
                    break;
            }

            // The percentage is reset before the loader thread starts, so Update treats loading as
            // unfinished until the new screen's Initialize raises it, as LoadingScreen.Initialize
            // does by setting 100.
            GlobalData.percentFinishedLoading = 0;

            // The new screen's Initialize runs on a background thread while the old screen keeps
            // running. IsBackground lets the process exit without waiting for that thread.
            System.Threading.Thread loadContentThread = new System.Threading.Thread(new System.Threading.ThreadStart( currentScreen[ 1 ].Initialize ));   
            loadContentThread.IsBackground = true;
            loadContentThread.Start();
            
            // This is set last, after the screen is queued and its loader started, so Update
            // begins the fade only once index 1 is filled.
            changingScreens = true;
        }
        #endregion
    }
}
