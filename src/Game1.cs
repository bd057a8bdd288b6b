/*
 * Holds the serializable save-file container and the game's main class. The game class sets up
 * graphics, its content managers and options. It then reads the level and map text data and loads
 * the first textures on the main thread, before a background thread loads the long texture list
 * and reports percent progress through GlobalData and the loadingTextures flag. Each Update ticks
 * audio, input, screens and achievements and handles the windowed toggle and PrintScreen. Each
 * Draw renders into a fixed-size render target, then in fullscreen fits it into a centred 4:3 box
 * with side border art, applying the brightness effect. Update and Draw share the screenshot
 * state: Update raises the request, Draw saves the image and starts a message timer that Update
 * then expires.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Siphon_Spirit.Screens;
using System.Threading;
using System.Globalization;
using System.IO;
namespace Siphon_Spirit
{
    
    /// <summary>
    /// Per-file save contents: map and level records keyed by integer id, the achievements earned
    /// and a demo flag; [Serializable] allows runtime serialization of its public fields.
    /// </summary>
    [Serializable]
    public class SaveFile
    {
        /// <summary>
        /// Empties the three collections in place but leaves Demo untouched, so a cleared file
        /// keeps whatever demo state it had.
        /// </summary>
        public void Clear()
        {
            this.MapSaveData.Clear();
            this.LevelSaveData.Clear();
            this.Achievements.Clear();
        }
        public Dictionary<int, SaveData> MapSaveData = new Dictionary<int, SaveData>();
        public Dictionary<int, SaveData> LevelSaveData = new Dictionary<int, SaveData>();
        public List<Achievement.achieves> Achievements = new List<Achievement.achieves>();
        public bool Demo = true; // DEMO BOOL
    }
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Text of the frame count from the last completed one-second sample, refreshed by Update.
        /// </summary>
        private string currFrameRate = "";
        public float brightness = 1f;
        public Achievement Achievements = new Achievement();

        /// <summary>
        /// Width divided by height (4:3) that the fullscreen picture is fitted to in Draw; whatever
        /// the back buffer has beyond that ratio becomes side or top bars.
        /// </summary>
        private const float targetAspectRatio = 1.3333333333333333333333333333333333333333333333333333333333333333f;

        private Screens.ScreenManager screenManager;
        /// <summary>
        /// Static and created in Initialize, so any code that logs through it, such as
        /// LoadTextureStream, must run after Initialize.
        /// </summary>
        public static Debugger debugger;
        /// <summary>
        /// Game time accumulated towards the next one-second frame-rate sample.
        /// </summary>
        private TimeSpan frameTime;
        /// <summary>
        /// Frames drawn since the last sample; Draw increments it and Update resets it.
        /// </summary>
        private int frameCount;

        public Microsoft.Xna.Framework.Graphics.Effect brightnessShader;

        public GraphicsDeviceManager graphics;
        /// <summary>
        /// Set in every Draw: fullWidth divided by GlobalData.ScreenWidth in fullscreen, otherwise
        /// 1.
        /// </summary>
        private float scale = 1f; //the device scaling factor
        
        public SpriteBatch spriteBatch;

        /// <summary>
        /// Asset names queued by InitializeLoadingScreen on the main thread and then walked by
        /// LoadGlobalData on the loading thread; names may repeat.
        /// </summary>
        List<string> ImagesToLoad;
        /// <summary>
        /// True while the background texture load runs; LoadGlobalData sets it false when the list
        /// is done.
        /// </summary>
        public bool loadingTextures;

        /// <summary>
        /// Points at the most recently constructed game object, set in the constructor.
        /// </summary>
        public static Game1 Instance;
        public static SpriteFont font;
        public static SpriteFont fontSmall;
        
        /// <summary>
        /// Screenshot request raised by Update on PrintScreen and served in the next Draw, after
        /// the render target holds that frame.
        /// </summary>
        private bool takeScreenshot;
        /// <summary>
        /// -1 means no message; Draw sets 0 after saving and Update adds elapsed milliseconds until
        /// it passes 1000, so the message shows for about a second.
        /// </summary>
        private int screenshotTimer = -1;
        private string screenshotMessage;

        /// <summary>
        /// Off-screen canvas of GlobalData.ScreenWidth by ScreenHeight that every frame is drawn
        /// into before being scaled to the window.
        /// </summary>
        private RenderTarget2D rendertarget;
        /// <summary>
        /// Size and top-left corner, in back-buffer pixels, of the 4:3 region the canvas is
        /// stretched into; recomputed on each fullscreen Draw.
        /// </summary>
        public int fullWidth;
        private int fullHeight, fullX, fullY;

        /// <summary>
        /// Extra content managers on the same root and services, so each group of assets can be
        /// unloaded separately from Content.
        /// </summary>
        public ContentManager contentInGameDisplays, contentOpenCutscene, contentCloseCutscene;

        /// <summary>
        /// Static list of level ids, filled in Initialize.
        /// </summary>
        public static List<int> demoLevels = new List<int>();

        /// <summary>
        /// Creating the GraphicsDeviceManager here registers it with the game before Initialize,
        /// which is where sizes are then set and applied.
        /// </summary>
        public Game1()
            : base()
        {

            // give the renderer information as to how the window should function
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            contentCloseCutscene = new ContentManager(Services, "Content");
            contentInGameDisplays = new ContentManager(Services, "Content");
            contentOpenCutscene = new ContentManager(Services, "Content");

            Instance = this;
        }
        
        /// <summary>
        /// Runs once before LoadContent: chooses the back-buffer size, reads options, builds the
        /// screen manager and applies the graphics settings, then creates the fixed-size render
        /// target and the debugger.
        /// </summary>
        protected override void Initialize()
        {
            IsMouseVisible = false;
            demoLevels.Add(22);
            demoLevels.Add(23);
            demoLevels.Add(103);
            demoLevels.Add(210);
            demoLevels.Add(212);
            demoLevels.Add(283);

            demoLevels.Add(2);
            demoLevels.Add(3);
            demoLevels.Add(4);
            demoLevels.Add(5);
            demoLevels.Add(6);

            // Start from fullscreen at the desktop resolution; SaveController.LoadOptions runs
            // next, and the settings only take effect at ApplyChanges below.
            SetFullScreen(true);

            SaveController.LoadOptions();
            
            screenManager = new Screens.ScreenManager();
            screenManager.Initialize();
            // Commits the preferred back-buffer size and the fullscreen flag set above.
            graphics.ApplyChanges();
            Window.Title = "Siphon Spirit";
            SaveController.Initialize();

            // Created after ApplyChanges; its size is the game's logical resolution, independent
            // of the back buffer.
            rendertarget = new RenderTarget2D(GraphicsDevice, GlobalData.ScreenWidth, GlobalData.ScreenHeight);

            debugger = new Debugger();
            // The invariant culture makes number parsing and formatting on this thread independent
            // of the user's locale, for example Convert.ToInt32 in LoadLevelInfo and the
            // screenshot timestamp; LoadContent runs later, inside base.Initialize.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
            base.Initialize();
        }

        /// <summary>
        /// Only records the wanted mode and size on the device manager; nothing changes on screen
        /// until graphics.ApplyChanges is called, as Initialize and Update do.
        /// </summary>
        public void SetFullScreen(bool value)
        {
            graphics.IsFullScreen = value;
            if (graphics.IsFullScreen)
            {
                // Fullscreen uses the desktop's current resolution, and Draw then letterboxes the
                // 4:3 canvas inside it.
                graphics.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                graphics.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            }
            else
            {
                // Windowed mode matches the canvas exactly, so Draw uses scale 1.
                graphics.PreferredBackBufferWidth = GlobalData.ScreenWidth;
                graphics.PreferredBackBufferHeight = GlobalData.ScreenHeight;
            }
        }

        /// <summary>
        /// Loads on the main thread, in order, the level and map text, the save, particles, shader,
        /// audio and fonts, then the textures the first screens need, and only then hands the long
        /// texture list to a background thread.
        /// </summary>
        protected override void LoadContent()
        {
            // Load in the general content
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Strings.Culture = System.Globalization.CultureInfo.InstalledUICulture;  // the thread's own culture is invariant (Initialize)
           
            // Load in Level Info
            LoadLevelInfo();
            SaveController.LoadSave();


            TextureManager.LoadParticles();
            brightnessShader = Content.Load<Effect>("Brightness");
            // The shader's intensity starts from the brightness field as it stands at this point.
            brightnessShader.Parameters["intensity"].SetValue(brightness);
            Audio.Load();
            
            font = Content.Load<SpriteFont>("Times New Roman");
            fontSmall = Content.Load<SpriteFont>("Times New Roman Small");

            // Initialize the important publisher and loading screens
            InitializeCompanyScreen();
            // Builds ImagesToLoad, which must be complete before the thread below starts reading
            // it.
            InitializeLoadingScreen();
            Controls.mouseArt = new MouseArt();
            // Load in the rest of the textures in a new thread
            Thread LoadingThread = new Thread(new ThreadStart(LoadGlobalData));
            // A background thread does not keep the process alive if the game exits mid-load.
            LoadingThread.IsBackground = true;
            // Set just before starting the thread because InitializeCompanyScreen cleared it;
            // LoadGlobalData clears it again when finished.
            loadingTextures = true;
            LoadingThread.Start();
        }
        
       protected override void UnloadContent()
        {
            
       }
        
        /// <summary>
        /// Per-frame logic: samples the frame rate, ticks audio and the screenshot-message timer,
        /// reads the mouse and forces pause when the window loses focus. It then advances screens
        /// and achievements before handling the windowed toggle and PrintScreen.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            frameTime += gameTime.ElapsedGameTime;
            if (frameTime > TimeSpan.FromSeconds(1.0))
            {
                // Subtracting one second rather than zeroing keeps the overshoot; e.g. 1.016 s
                // accumulated leaves 0.016 s towards the next sample.
                frameTime -= TimeSpan.FromSeconds(1.0);
                currFrameRate = frameCount.ToString();
                frameCount = 0;
            }

            Audio.audioEngine.Update();
            if (screenshotTimer > -1)
            {
                // ElapsedGameTime.Milliseconds is only the milliseconds component, which equals
                // the whole step for any frame under a second.
                screenshotTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (screenshotTimer > 1000)
                    screenshotTimer = -1;
            }
            Controls.UpdateMouse();
            // Losing focus sets pause; nothing here clears it again when focus returns.
            if (!this.IsActive)
                GlobalData.paused = true;
            screenManager.Update(gameTime);
            Achievements.Update(gameTime.ElapsedGameTime.Milliseconds);

            // The toggle is applied at once, switching between the desktop resolution and the
            // canvas size.
            if (Controls.ToggleWindowed())
            {
                SetFullScreen(!graphics.IsFullScreen);
                graphics.ApplyChanges();
            }
            // Only raises a flag; the file is written in Draw after the canvas holds this frame.
            if (Controls.KeyPressed(Keys.PrintScreen))
            {
                takeScreenshot = true;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Loads Content/&lt;loc&gt;.png straight from the title container and returns a copy with
        /// premultiplied alpha, built in a render target by two sprite passes; it leaves the back
        /// buffer bound on return.
        /// </summary>
        private Texture2D LoadTextureStream(string loc)
        {
            Texture2D texture = null;
            RenderTarget2D AlphaThing = null;

            debugger.AddDebugMessage("Attempting to add " + loc + " as png", Debugger.DebugType.ImageLoading);
            using (Stream titleStream = TitleContainer.OpenStream("Content/" + loc + ".png"))
            {
                debugger.AddDebugMessage("stream opened", Debugger.DebugType.ImageLoading);

                texture = Texture2D.FromStream(GraphicsDevice, titleStream);
                debugger.AddDebugMessage("loaded", Debugger.DebugType.ImageLoading);

            }
            // Same size as the source; the returned texture is this render target.
            AlphaThing = new RenderTarget2D(GraphicsDevice, texture.Width, texture.Height);
            GraphicsDevice.SetRenderTarget(AlphaThing);
            GraphicsDevice.Clear(Color.Black);
            // The first pass writes only RGB, with each colour multiplied by the source alpha and
            // the destination discarded; e.g. a pixel (255, 0, 0, 128) becomes roughly (128, 0,
            // 0).
            BlendState blendColor = new BlendState();
            blendColor.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;
            blendColor.AlphaDestinationBlend = Blend.Zero;
            blendColor.ColorDestinationBlend = Blend.Zero;
            blendColor.AlphaSourceBlend = Blend.SourceAlpha;
            blendColor.ColorSourceBlend = Blend.SourceAlpha;
            SpriteBatch temp = new SpriteBatch(GraphicsDevice);
            temp.Begin(SpriteSortMode.Deferred, blendColor);
            temp.Draw(texture, texture.Bounds, Color.White);
            temp.End();
            // The second pass writes only the alpha channel, copied unchanged, so the same pixel
            // ends as (128, 0, 0, 128), the premultiplied form that AlphaBlend expects.
            BlendState blendAlpha = new BlendState();
            blendAlpha.ColorWriteChannels = ColorWriteChannels.Alpha;
            blendAlpha.AlphaDestinationBlend = Blend.Zero;
            blendAlpha.ColorDestinationBlend = Blend.Zero;
            blendAlpha.AlphaSourceBlend = Blend.One;
            blendAlpha.ColorSourceBlend = Blend.One;
            temp.Begin(SpriteSortMode.Deferred, blendAlpha);
            temp.Draw(texture, texture.Bounds, Color.White);
            temp.End();
            // Restores the back buffer as the target before the render target is handed back as a
            // texture.
            GraphicsDevice.SetRenderTarget(null);
            return AlphaThing;
        }
        /// <summary>
        /// Draws the scene at logical resolution into rendertarget, then presents it. In fullscreen
        /// it computes a centred 4:3 region, draws the side border art around it and stretches the
        /// canvas into it; windowed, it draws the canvas at scale 1. Both passes go through
        /// brightnessShader.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            frameCount++;
            // Failed PNG names are logged once; setting the list to null stops them from being
            // reported every frame.
            if (TextureManager.pngs != null && TextureManager.pngs.Count > 0)
            {
                debugger.AddDebugMessage("Can't load the following images", Debugger.DebugType.General);
                foreach (string error in TextureManager.pngs)
                {
                    debugger.AddDebugMessage("~" + error, Debugger.DebugType.General);
                }
                TextureManager.pngs = null;
            }
         
            // Everything in the first pass uses canvas coordinates, so (512, 753) below is a fixed
            // spot on the logical screen.
            GraphicsDevice.SetRenderTarget(rendertarget);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            screenManager.Draw(spriteBatch);
            Achievements.Draw(spriteBatch);
            if (screenshotTimer != -1)
                GlobalData.DrawCenteredTextSmall(screenshotMessage, new Vector2(512f, 753f));
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            if (graphics.IsFullScreen)
            {
                GraphicsDevice.Viewport = new Viewport
                {
                    X = 0,
                    Y = 0,
                    Width = GraphicsDevice.PresentationParameters.BackBufferWidth,
                    Height = GraphicsDevice.PresentationParameters.BackBufferHeight,
                    MinDepth = 0,
                    MaxDepth = 1
                };
                debugger.SpecialMessage = "BackBuffer: " + GraphicsDevice.PresentationParameters.BackBufferWidth + ", " + GraphicsDevice.PresentationParameters.BackBufferHeight;
                GraphicsDevice.Clear(Color.Black);
                fullWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
                // Fits the widest 4:3 box: it tries the full width, and if that height would not
                // fit, it takes the full height instead. E.g. at 1920x1080, 1920/1.3333 gives
                // 1440, taller than 1080, so the height is 1080 and the width 1440.
                fullHeight = (int)(fullWidth / targetAspectRatio + 0.5f);
                if (fullHeight > GraphicsDevice.PresentationParameters.BackBufferHeight)
                {
                    fullHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;
                    fullWidth = (int)(fullHeight * targetAspectRatio + 0.5f);
                }
                debugger.SpecialMessage +=  "\nfullWidth: " + fullWidth + ", fullHeight: " + fullHeight;
                // Centres the box; for 1920x1080 this gives fullX 240 and fullY 0, a 240-pixel bar
                // on each side.
                fullX = GraphicsDevice.PresentationParameters.BackBufferWidth / 2 - fullWidth / 2;
                fullY = GraphicsDevice.PresentationParameters.BackBufferHeight / 2 - fullHeight / 2;
                debugger.SpecialMessage += "\nfullX: " + fullX + ", fullY: " + fullY;
                debugger.SpecialMessage += "\nStylus is set: " + Controls.stylus;
                // Uniform factor that stretches the canvas to fullWidth pixels, also used
                // vertically for the border art.
                scale = (float)fullWidth / GlobalData.ScreenWidth;
                // Horizontal factor for the border art, proportional to the side-bar width; with
                // fullX 240 it is about 1.40.
                float scaleX = fullX / 171f;
                debugger.SpecialMessage += "\nscale: " + scale + ", scaleX: " + scaleX;
                // Border X in the scaled space, chosen so that rightPos * scaleX lands at
                // BackBufferWidth - fullX, the right edge of the box; for 1920x1080 it is about
                // 1197.
                float rightPos = (GraphicsDevice.PresentationParameters.BackBufferWidth - fullX) / scaleX;
                debugger.SpecialMessage += "\nRightPosh: " + rightPos;

                // This pass uses the full back-buffer viewport set above, before the viewport is
                // narrowed to the box.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, brightnessShader, Matrix.CreateScale(new Vector3(scaleX, scale, 1f)));
                spriteBatch.Draw(TextureManager.Texture("BorderArt_L").texture,new Vector2(0,0),Color.White);
               
                spriteBatch.Draw(TextureManager.Texture("BorderArt_R").texture,new Vector2(rightPos,0),Color.White);
                spriteBatch.End();
                // From here on drawing is clipped to the centred box, and the viewport origin is
                // its top-left corner, so the canvas drawn at Vector2.Zero lands between the bars.
                GraphicsDevice.Viewport = new Viewport
                {
                    X = fullX,
                    Y = fullY,
                    Width = fullWidth,
                    Height = fullHeight,
                    MinDepth = 0,
                    MaxDepth = 1
                    
                };
                
             }
            else
                scale = 1f;
            // The canvas is drawn once, scaled by scale; windowed it is 1:1.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, brightnessShader, Matrix.CreateScale(scale));
            spriteBatch.Draw(rendertarget, Vector2.Zero, Color.White);
            
            base.Draw(gameTime);
            if (takeScreenshot)
            {
                // Named from the local time on a 12-hour clock; AM/PM comes from the invariant
                // culture set in Initialize, and two shots in the same second get the same name.
                String screenshotpath = SaveController.ScreenshotLocation() + "Siphon Spirit " + string.Format("{0:yyyy MM dd, hh.mm.ss tt}", DateTime.Now) + ".png";
                using (Stream stream = new FileStream(screenshotpath, FileMode.OpenOrCreate))
                {
                    // Saves the unscaled canvas, so the image has no borders and is at the logical
                    // resolution.
                    rendertarget.SaveAsPng(stream, GlobalData.ScreenWidth, GlobalData.ScreenHeight);
                    screenshotMessage = "Screenshot saved: " + screenshotpath;
                    screenshotTimer = 0;
                }
                takeScreenshot = false;
            }
            spriteBatch.End();
        }
       

        /// <summary>
        /// Reads LevelInfo.xnb and WorldInfo.xnb from Content, relative to the working directory,
        /// as plain text with one record per line, replacing the previous contents of
        /// GlobalData.allLevelInfo and allMapInfo.
        /// </summary>
        public void LoadLevelInfo()
        {
            // LEVEL INFO LOADING
            TextReader textReader = new StreamReader("Content/LevelInfo.xnb");

            string temp = "";
            GlobalData.allLevelInfo.Clear();
            while ((temp = textReader.ReadLine()) != null)
            {
                // Each level line is keyed by its first comma-separated field and stored whole;
                // e.g. a line starting "12," is added under key 12. A non-numeric first field
                // makes Convert.ToInt32 throw.
                List<string> values = GlobalData.GetStringList(temp, ',');
                int levelord = Convert.ToInt32(values[0]);
                GlobalData.allLevelInfo.Add(levelord, temp);
            }
            textReader.Close();

            // WORLD INFO LOADING
            GlobalData.allMapInfo.Clear();
            textReader = new StreamReader("Content/WorldInfo.xnb");

            temp = "";
            while ((temp = textReader.ReadLine()) != null)
            {
                // World lines are kept verbatim, in file order.
                GlobalData.allMapInfo.Add(temp);
            }
            textReader.Close();

        }
        /// <summary>
        /// Returns assetName with a culture suffix if a matching .xnb exists under the content
        /// root, trying the full culture name first and then the two-letter language. E.g. "Title"
        /// under fr-FR tries Title.fr-FR, then Title.fr, else returns "Title". It reads
        /// CurrentCulture, which Initialize sets to invariant.
        /// </summary>
        private string GetLocalizedAssetName(string assetName)
        {
            foreach (string name in new string[] { CultureInfo.CurrentCulture.Name, CultureInfo.CurrentCulture.TwoLetterISOLanguageName })
            {
                var localizedAssetName = assetName + '.' + name;
                string testPath = Path.Combine(Content.RootDirectory, localizedAssetName + ".xnb");

                if (File.Exists(testPath))
                    return localizedAssetName;
            }


            return assetName;
        }

        /// <summary>
        /// Loads the logo and both border textures synchronously into their content managers; Draw
        /// needs the border art from the first fullscreen frame.
        /// </summary>
        private void InitializeCompanyScreen()
        {
            TextureManager.GetTexture(TextureManager.ContentManagers.CloseCutscene, "GarvetorGamesLogo1");
            TextureManager.GetTexture(TextureManager.ContentManagers.General, "BorderArt_L");
            TextureManager.GetTexture(TextureManager.ContentManagers.General, "BorderArt_R");
            Instance.loadingTextures = false;
        }

        /// <summary>
        /// Loads the loading-screen textures now, then only queues names; the queued images are
        /// loaded later by LoadGlobalData. Some names are queued twice, such as the rank and spirit
        /// images.
        /// </summary>
        private void InitializeLoadingScreen()
        {
            TextureManager.GetTexture(TextureManager.ContentManagers.General, "LoadingScreen");
            TextureManager.GetTexture(TextureManager.ContentManagers.General, "Halo");
            TextureManager.GetTexture(TextureManager.ContentManagers.General, "HaloGet");

            ImagesToLoad = new List<string>();

            #region Title,Load,Map Stuff
            // GENERAL
            ImagesToLoad.Add("achievementBackground");
            ImagesToLoad.Add("MouseHighlight");
            ImagesToLoad.Add("MouseCursor");
            
            // TITLE
            ImagesToLoad.Add("TitleArtDemo");

            // OPTIONS
            ImagesToLoad.Add("OptionsBack");

            ImagesToLoad.Add("Options_Cancel");
            ImagesToLoad.Add("Options_Change");
            ImagesToLoad.Add("Options_Save");

            ImagesToLoad.Add("Options_Tab");

            ImagesToLoad.Add("Options_FullScreen");
            ImagesToLoad.Add("Options_Windowed");

            ImagesToLoad.Add("Victory_HighScore");
            ImagesToLoad.Add("Victory_FreedSpirit");
            ImagesToLoad.Add("VictoryScreen");
            ImagesToLoad.Add("A-Rank");
            ImagesToLoad.Add("B-Rank");
            ImagesToLoad.Add("C-Rank");
            ImagesToLoad.Add("D-Rank");
            ImagesToLoad.Add("F-Rank");

            ImagesToLoad.Add("Spirit0");
            ImagesToLoad.Add("Spirit1");
            ImagesToLoad.Add("Spirit2");

            ImagesToLoad.Add("Speed_VeryFast");
            ImagesToLoad.Add("Speed_Fast");
            ImagesToLoad.Add("Speed_Slow");
            ImagesToLoad.Add("Speed_VerySlow");

            // CONFIRMATION
            ImagesToLoad.Add("YesButton");
            ImagesToLoad.Add("StartButton");
            ImagesToLoad.Add("EraseFileConfirm");
            ImagesToLoad.Add("EraseFileButton");
            ImagesToLoad.Add("Complete");

            // LOAD
            ImagesToLoad.Add("File1");
            ImagesToLoad.Add("File2");
            ImagesToLoad.Add("File3");
            ImagesToLoad.Add("TitleButton");
            ImagesToLoad.Add("NoButton");

            ImagesToLoad.Add("LoadScreen");
            ImagesToLoad.Add("File1_Delete");
            ImagesToLoad.Add("File1_Highlight");
            ImagesToLoad.Add("File1_New_Highlight");
            ImagesToLoad.Add("File2_Delete");
            ImagesToLoad.Add("File2_Highlight");
            ImagesToLoad.Add("File2_New_Highlight");
            ImagesToLoad.Add("File3_Delete");
            ImagesToLoad.Add("File3_Highlight");
            ImagesToLoad.Add("File3_New_Highlight");

            ImagesToLoad.Add("MapArrows_LeftH");
            ImagesToLoad.Add("MapArrows_Left");
            ImagesToLoad.Add("MapArrows_RightH");
            ImagesToLoad.Add("MapArrows_Right");

            ImagesToLoad.Add("MapScreen");
            ImagesToLoad.Add("X");

            ImagesToLoad.Add("Skeleton_LargeIcon");
            ImagesToLoad.Add("Demon_LargeIcon");
            ImagesToLoad.Add("Map1");
            ImagesToLoad.Add("Map2");
            ImagesToLoad.Add("Map3");
            // This adds the animations needed for the map idle animation
            for (int i = 1; i < 10; i++)
            {
                // Single digits are padded by hand: i=3 gives MapIcons_Skeleton1_03 and
                // enemyDieEffect0003; the next loop drops one zero, so i=12 gives _12 and
                // enemyDieEffect0012.
                ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Skeleton1_0"+i); 
                ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Demon1_0"+i); 
                ImagesToLoad.Add("Animations\\enemyDie\\enemyDieEffect000" + i);
            }
            for (int i = 10; i < 17; i++)
            {
                ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Skeleton1_" + i);
                ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Demon1_" + i);
                ImagesToLoad.Add("Animations\\enemyDie\\enemyDieEffect00" + i);
            }
            // The death effect continues to frame 29 while the map icons stop at 16; e.g. i=17
            // gives enemyDieEffect0017.
            for (int i = 17; i < 30; i++)
            {
                ImagesToLoad.Add("Animations\\enemyDie\\enemyDieEffect00" + i);
            }

            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Skeleton0");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Skeleton2");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Demon0"); 
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Demon2");


            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Cutscene");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Spirit");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Cutscene_Demon");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Spirit_Demon");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Lock");
            ImagesToLoad.Add("maptitle1");
            ImagesToLoad.Add("maptitle2");
            ImagesToLoad.Add("maptitle3");
            ImagesToLoad.Add("Animations\\MapAndUI\\MapIcons_Hidden");
            
            #endregion

            #region In Game Screen Stuff
            // IN GAME DISPLAY
            ImagesToLoad.Add("menuBtn");
            ImagesToLoad.Add("menuBtn_h");

            ImagesToLoad.Add("A-Rank");
            ImagesToLoad.Add("B-Rank");
            ImagesToLoad.Add("C-Rank");
            ImagesToLoad.Add("D-Rank");
            ImagesToLoad.Add("F-Rank");

            ImagesToLoad.Add("Spirit0");
            ImagesToLoad.Add("Spirit1");
            ImagesToLoad.Add("Spirit2");

            ImagesToLoad.Add("skipBtn");
            ImagesToLoad.Add("skipBtn_h");

            ImagesToLoad.Add("PauseOptions");
            ImagesToLoad.Add("ClickToStart");

            ImagesToLoad.Add("DefeatScreen");

            
            ImagesToLoad.Add("WhiteScreen");
            ImagesToLoad.Add("introEndings/WhiteScreen");
            ImagesToLoad.Add("BlastWarning");
            ImagesToLoad.Add("BlastFlash");
            ImagesToLoad.Add("HaloPurple");
            ImagesToLoad.Add("HaloGood");
            ImagesToLoad.Add("RedBorder");

            // BOSS SCREEN
            for (int i = 1; i <= 20; i++)
            {
                // Heart01 to Heart20: single digits get a leading zero.
                if (i < 10)
                    ImagesToLoad.Add("Heart0" + i);
                else
                    ImagesToLoad.Add("Heart" + i);
            }

            // Frames 01 to 04 for each of six idle sequences.
            for (int i = 1; i <= 4; i++)
            {
                ImagesToLoad.Add("Animations\\idle\\idleLeft1\\IdleLeft1_0" + i);
                ImagesToLoad.Add("Animations\\idle\\idleLeft2\\IdleLeft2_0" + i);
                ImagesToLoad.Add("Animations\\idle\\idleLeft3\\IdleLeft3_0" + i);
                ImagesToLoad.Add("Animations\\idle\\idleLeft4\\IdleLeft4_0" + i);
                ImagesToLoad.Add("Animations\\idle\\idleLeft5\\IdleLeft5_0" + i);
                ImagesToLoad.Add("Animations\\idle\\idleLeft6\\IdleLeft6_0" + i);
            }
            for (int i = 1; i <= 9; i++)
                ImagesToLoad.Add("Animations\\misc\\hurt_0" + i);


            for (int i = 1; i <= 4; i++)
            {
                ImagesToLoad.Add("Animations\\misc\\LoseEnergy_0" + i);
            }
            // Frames 01 to 17, padded to two digits.
            for (int i = 1; i <= 17; i++)
            {
                if (i < 10)
                {
                    ImagesToLoad.Add("Animations\\misc\\knockdown_0" + i);
                }
                else
                    ImagesToLoad.Add("Animations\\misc\\knockdown_" + i);
            }
            for (int i = 1; i <= 0; i++)
            {
                if (i < 10)
                {
                    ImagesToLoad.Add("Animations\\misc\\spellcast_0" + i);
                }
                else
                    ImagesToLoad.Add("Animations\\misc\\spellcast_" + i);
            }
            for (int i = 1; i <= 12; i++)
            {
                if (i < 10)
                {
                    ImagesToLoad.Add("Animations\\runLeft\\runLeft_0" + i);
                }
                else
                    ImagesToLoad.Add("Animations\\runLeft\\runLeft_" + i);
            }

            // CONCENTRATION
            ImagesToLoad.Add("PurpleConcentration");
            ImagesToLoad.Add("Reveal");
            ImagesToLoad.Add("WhiteScreen");
            ImagesToLoad.Add("RevealCastBackground");
            ImagesToLoad.Add("RevealCast");
            ImagesToLoad.Add("Leech1");
            ImagesToLoad.Add("Leech2");
            ImagesToLoad.Add("Leech3");

            // OTHER ORBS, SPELLS AND SHIELDS
            ImagesToLoad.Add("HealingConcentration");
            ImagesToLoad.Add("TurretConcentration");
            ImagesToLoad.Add("EmitterRune");
            ImagesToLoad.Add("EmitterAura");
            ImagesToLoad.Add("EmitterRuneBroken");
            ImagesToLoad.Add("Bomb");
            ImagesToLoad.Add("Shield");
            ImagesToLoad.Add("ShieldAbsorb");
            ImagesToLoad.Add("SummonSpirit");
            ImagesToLoad.Add("ShieldMirror");
            ImagesToLoad.Add("LeechDestroy");
            ImagesToLoad.Add("TimeStop");
            ImagesToLoad.Add("Conversion");
            ImagesToLoad.Add("ShieldBorder");
            ImagesToLoad.Add("AbsorbBorder");
            ImagesToLoad.Add("MirrorBorder");
            ImagesToLoad.Add("ShieldCastBackground");
            ImagesToLoad.Add("ShieldCast");
            ImagesToLoad.Add("ShieldAbsorbBackground");
            ImagesToLoad.Add("ShieldAbsorbCast");
            ImagesToLoad.Add("SummonSpiritBackground");
            ImagesToLoad.Add("SummonSpiritCast");
            ImagesToLoad.Add("ShieldMirrorBackground");
            ImagesToLoad.Add("ShieldMirrorCast");
            ImagesToLoad.Add("LeechDestroyBackground");
            ImagesToLoad.Add("LeechDestroyCast");
            ImagesToLoad.Add("TimeStopBackground");
            ImagesToLoad.Add("TimeStopCast");
            ImagesToLoad.Add("ConversionBackground");
            ImagesToLoad.Add("ConversionCast");
            #endregion
            #region Cutscene Stuff
            // CREDITS
            ImagesToLoad.Add("creditsPage");
            ImagesToLoad.Add("clickToGoOn1");
            ImagesToLoad.Add("clickToGoOn2");

            // EDITOR
            ImagesToLoad.Add("Editor/ControlBar");
            ImagesToLoad.Add("Editor/Mode_Active");
            ImagesToLoad.Add("Editor/Mode_Inactive");
            ImagesToLoad.Add("YellowConcentration");
            ImagesToLoad.Add("Editor/TextCursor");
            ImagesToLoad.Add("Editor/NumberBox");
            ImagesToLoad.Add("Editor/DefaultSizeTitle");
            ImagesToLoad.Add("Editor/EditorBack");
            ImagesToLoad.Add("Editor/HeaderArtActive");
            ImagesToLoad.Add("Editor/HeaderArtInactive");
            ImagesToLoad.Add("Editor/HeaderDisplayActive");
            ImagesToLoad.Add("Editor/HeaderDisplayInactive");
            ImagesToLoad.Add("Editor/HeaderLevelInfoActive");
            ImagesToLoad.Add("Editor/HeaderLevelInfoInactive");
            ImagesToLoad.Add("Editor/HeaderMirandaActive");
            ImagesToLoad.Add("Editor/HeaderMirandaInactive");
            ImagesToLoad.Add("Editor/HeaderMovementActive");
            ImagesToLoad.Add("Editor/HeaderMovementInactive");
            ImagesToLoad.Add("Editor/HeaderOrbsActive");
            ImagesToLoad.Add("Editor/HeaderOrbsInactive");
            ImagesToLoad.Add("Editor/NoBackground");
            ImagesToLoad.Add("Editor/OscNameActive");
            ImagesToLoad.Add("Editor/OscNameInactive");
            ImagesToLoad.Add("Editor/buttonAdd");
            ImagesToLoad.Add("Editor/buttonDelete");
            ImagesToLoad.Add("Editor/buttonSave");
            
            //buy screen stuff
            ImagesToLoad.Add("buyScreen");
            ImagesToLoad.Add("buyScreen_ExitButton");
            ImagesToLoad.Add("buyScreen_ExitButton_h");
            ImagesToLoad.Add("buyScreen_FullVersionButton");
            ImagesToLoad.Add("buyScreen_FullVersionButton_h");
            ImagesToLoad.Add("buyScreen_WebsiteButton");
            ImagesToLoad.Add("buyScreen_WebsiteButton_h");
            #endregion
        }

        // This loads the game's common data.
        private void LoadGlobalData()
        {
            // Runs on the background thread started in LoadContent, loading each ImagesToLoad
            // entry into the General content manager and publishing integer progress; with an
            // empty list the loop never runs, so nothing is divided by a total of 0.
            int total = ImagesToLoad.Count;
            int loaded = 0;
            foreach (string s in ImagesToLoad)
            {
                TextureManager.GetTexture(TextureManager.ContentManagers.General, s);
                loaded++;
                // Multiplying before dividing keeps precision in integer maths: 3 of 200 gives 300
                // / 200 = 1 percent, and the last image gives exactly 100.
                GlobalData.percentFinishedLoading = loaded * 100 / total;
            }
            loadingTextures = false;
        }

    }
}
