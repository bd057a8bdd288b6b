using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit.Screens
{
    /// <summary>
    /// Works like the main menu
    /// </summary>
    public class OptionsScreen : Screen
    {
        #region Vars

        const float brightnessMin = .75f; // must be less than 1 (default)
        const float brightnessMax = 2.5f;
        /// <summary>
        /// Values captured on entry. CancelOut restores all four.
        /// </summary>
        float startingMusicVol;
        float startingSoundVol;
        float startingBrightness;
        bool startingFullScreen;

        int soundPos;
        int musicPos;
        int brightnessPos;
        /// <summary>
        /// Vertical centres of the three bars. Hit tests extend half the bar or tab height above
        /// and below.
        /// </summary>
        int musicBarY = 150;
        int soundBarY = 300;
        int brightnessBarY = 450;
        int volumeBarWidth;
        int volumeBarHeight;
        int volumeBarStart; // the left side of the bar, as measured from the left screen
        int center = 512; // fixed because all buttons must be within it - a few buttons sharing the same spot get too confusing
        int tabWidth;
        int tabHeight; // of both tabs

        bool musicTabHeld;
        bool soundTabHeld;
        bool brightnessTabHeld;

        #endregion

        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Options;

            startingMusicVol = Audio.musicVolume;
            startingSoundVol = Audio.sfxVolume;
            startingFullScreen = Game1.Instance.graphics.IsFullScreen;
            startingBrightness = Game1.Instance.brightness;

            volumeBarWidth = 600;
            volumeBarHeight = 20;
            tabWidth = TextureManager.Texture("Options_Tab").texture.Width;
            tabHeight = TextureManager.Texture("Options_Tab").texture.Height;

            // get tab positions from starting sound and music volumes
            volumeBarStart = center - (volumeBarWidth / 2);
            // Tab x = volume × 600 + 212. For example, volume 0.5 gives 512, the centre. The bar
            // spans 212..812.
            soundPos = (int)(Audio.sfxVolume * volumeBarWidth) + center - (volumeBarWidth / 2);
            musicPos = (int)(Audio.musicVolume * volumeBarWidth) + center - (volumeBarWidth / 2);
            // Brightness 1 gives a percent of about 0.143, so x ≈ 297. Brightness outside
            // 0.75..2.5 puts the tab past the bar ends until it is dragged.
            brightnessPos = (int)(BrightnessPercent() * volumeBarWidth) + center - (volumeBarWidth / 2);

            GlobalData.percentFinishedLoading = 100;
            base.Initialize();

            // play main menu music in main menu
            if (!GlobalData.gameplayActive)
                MyMusicName = "Menu_Main";
        }

        public override void Update(GameTime gameTime)
        {
            Controls.mouseArt.canSelect = false;

            // hitting escape will act as cancel
            if (Controls.KeyDown(Keys.Escape))
                CancelOut();

            // fullscreen widget click button
            if (Controls.MouseWithin(574, 525, 874, 575))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    // The change is applied at once. Cancel re-applies the starting mode only if
                    // it differs.
                    Game1.Instance.SetFullScreen(!Game1.Instance.graphics.IsFullScreen);
                    Game1.Instance.graphics.ApplyChanges();
                }
            }
            // cancel button
            else if (Controls.MouseWithin(674, 650, 974, 700))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    CancelOut();
                }
            }
            // save button
            else if (Controls.MouseWithin(50, 650, 350, 700))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    // temporarily change default and save
                    SaveController.SaveOptions();

                    // back to Game Paused screen if we couldve entered through there
                    if(GlobalData.gameplayActive)
                        ScreenManager.RemovePopup();

                    // back to Intro if we couldve entered through there
                    else
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
                }
            }


            // drag behaviour - MUSIC
            if (musicTabHeld)
            {
                // take away old tab and place new tab at mouse position
                musicPos = (int)Controls.currentMousePosition.X;

                // now establish max locations so tab slider can't go off the end of the bar
                if (musicPos < volumeBarStart)
                    musicPos = volumeBarStart;
                else if (musicPos > volumeBarStart + volumeBarWidth)
                    musicPos = volumeBarStart + volumeBarWidth;

                // set music volume based on new tab position
                Audio.musicVolume = (float)(musicPos - center + (volumeBarWidth / 2)) / volumeBarWidth;
                // The clamp keeps the volume within 0..1: x 212 gives 0, 362 gives 0.25, 812 gives
                // 1. Music is applied live on every update of the drag.
                Audio.SetVolume(Audio.musicVolume);


                // stop tab slider, and make actual music dial changes
                if (Controls.currentMouseState.LeftButton == ButtonState.Released)
                    musicTabHeld = false;
            }

            // drag behaviour - SOUND
            else if (soundTabHeld)
            {
                // take away old tab and place new tab at mouse position
                soundPos = (int)Controls.currentMousePosition.X;

                // now establish max locations so tab slider can't go off the end of the bar
                if (soundPos < volumeBarStart)
                    soundPos = volumeBarStart;
                else if (soundPos > volumeBarStart + volumeBarWidth)
                    soundPos = volumeBarStart + volumeBarWidth;

                // stop tab slider, and make actual sound dial changes
                if (Controls.currentMouseState.LeftButton == ButtonState.Released) // tell cue to also set volume
                {
                    // Sound volume changes only on release, followed by a sample cue at the new
                    // level.
                    soundTabHeld = false;

                    Audio.sfxVolume = (float)(soundPos - center + (volumeBarWidth / 2)) / volumeBarWidth;
                    Audio.staticSFXCategory.SetVolume(Audio.sfxVolume);
                    Audio.sfxSoundBank.GetCue("Menu_Select").Play();
                }
            }

            // drag behaviour - BRIGHTNESS
            else if (brightnessTabHeld)
            {
                // take away old tab and place new tab at mouse position
                brightnessPos = (int)Controls.currentMousePosition.X;

                // now establish max locations so tab slider can't go off the end of the bar
                if (brightnessPos < volumeBarStart)
                    brightnessPos = volumeBarStart;
                else if (brightnessPos > volumeBarStart + volumeBarWidth)
                    brightnessPos = volumeBarStart + volumeBarWidth;

                // stop tab slider
                if (Controls.currentMouseState.LeftButton == ButtonState.Released)
                {
                    // The release update still falls through, so the final tab position is
                    // applied.
                    brightnessTabHeld = false;
                }

                // manipulate brightness value
                float percentage = (float)(brightnessPos - center + (volumeBarWidth / 2)) / volumeBarWidth;

                // brightness range is .75 (dark) to 2.5 (bright), 1 being default this works
                Game1.Instance.brightness = (percentage * (brightnessMax - brightnessMin)) + brightnessMin;
                // Maps 0..1 onto 0.75..2.5. For example, 0.5 gives 1.625. The brightness is
                // applied live during the drag.
                Game1.Instance.brightnessShader.Parameters["intensity"].SetValue(Game1.Instance.brightness);
            }
            // music widget drag button
            else if (Controls.MouseWithin(center - (volumeBarWidth / 2), musicBarY - (volumeBarHeight / 2), center + (volumeBarWidth / 2), musicBarY + (volumeBarHeight / 2))
                || Controls.MouseWithin(musicPos - tabWidth / 2, musicBarY - (tabHeight / 2), musicPos + (tabWidth / 2), musicBarY + (tabHeight / 2)))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    // The held flag lasts until the left button is released, even if the cursor
                    // leaves the bar. An active drag blocks all other hit tests, so only one
                    // slider moves at a time. Music is tested first when areas overlap.
                    musicTabHeld = true;
                }
            }
            // sound slider drag button
            else if (Controls.MouseWithin(center - (volumeBarWidth / 2), soundBarY - (volumeBarHeight / 2), center + (volumeBarWidth / 2), soundBarY + (volumeBarHeight / 2))
                || Controls.MouseWithin(soundPos - tabWidth / 2, soundBarY - (tabHeight / 2), soundPos + (tabWidth / 2), soundBarY + (tabHeight / 2)))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    soundTabHeld = true;
                }
            }
            // brightness slider drag button
            else if (Controls.MouseWithin(center - (volumeBarWidth / 2), brightnessBarY - (volumeBarHeight / 2), center + (volumeBarWidth / 2), brightnessBarY + (volumeBarHeight / 2))
                || Controls.MouseWithin(brightnessPos - tabWidth / 2, brightnessBarY - (tabHeight / 2), brightnessPos + (tabWidth / 2), brightnessBarY + (tabHeight / 2)))
            {
                Controls.mouseArt.canSelect = true;

                if (Controls.InputConfirm())
                {
                    brightnessTabHeld = true;
                }
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // draw background
            sb.Draw(TextureManager.Texture("OptionsBack").texture, Vector2.Zero, Color.White);

            // draw sliders - centered about center
            sb.Draw(TextureManager.Texture("Options_Tab").texture, new Vector2(musicPos, musicBarY), TextureManager.Texture("Options_Tab").rectangle, Color.White, 0, TextureManager.Texture("Options_Tab").origin, 1, SpriteEffects.None, 0);
            sb.Draw(TextureManager.Texture("Options_Tab").texture, new Vector2(soundPos, soundBarY), TextureManager.Texture("Options_Tab").rectangle, Color.White, 0, TextureManager.Texture("Options_Tab").origin, 1, SpriteEffects.None, 0);
            sb.Draw(TextureManager.Texture("Options_Tab").texture, new Vector2(brightnessPos, brightnessBarY), TextureManager.Texture("Options_Tab").rectangle, Color.White, 0, TextureManager.Texture("Options_Tab").origin, 1, SpriteEffects.None, 0);

            // draw buttons
            sb.Draw(TextureManager.Texture("Options_Cancel").texture, new Vector2(824, 675), TextureManager.Texture("Options_Cancel").rectangle, Color.White, 0, TextureManager.Texture("Options_Cancel").origin, 1, SpriteEffects.None, 0);
            sb.Draw(TextureManager.Texture("Options_Save").texture, new Vector2(200, 675), TextureManager.Texture("Options_Save").rectangle, Color.White, 0, TextureManager.Texture("Options_Save").origin, 1, SpriteEffects.None, 0);
            sb.Draw(TextureManager.Texture("Options_Change").texture, new Vector2(724, 550), TextureManager.Texture("Options_Change").rectangle, Color.White, 0, TextureManager.Texture("Options_Change").origin, 1, SpriteEffects.None, 0);

            // draw fullscreen option - current method not pretty but is functional
            if (Game1.Instance.graphics.IsFullScreen)
                sb.Draw(TextureManager.Texture("Options_FullScreen").texture, new Vector2(300, 550), TextureManager.Texture("Options_FullScreen").rectangle, Color.White, 0, TextureManager.Texture("Options_FullScreen").origin, 1, SpriteEffects.None, 0);
            else
                sb.Draw(TextureManager.Texture("Options_Windowed").texture, new Vector2(300, 550), TextureManager.Texture("Options_Windowed").rectangle, Color.White, 0, TextureManager.Texture("Options_Windowed").origin, 1, SpriteEffects.None, 0);

            Controls.mouseArt.Draw(sb);
        }

        #region Click Behaviours

        /// <summary>
        /// Restores the volumes and brightness captured in Initialize. Fullscreen is re-applied
        /// only if it changed. It then returns to the pause popup during gameplay, otherwise to the
        /// title screen.
        /// </summary>
        private void CancelOut()
        {
            // undo my test button clicks
            Audio.sfxVolume = startingSoundVol;
            Audio.staticSFXCategory.SetVolume(Audio.sfxVolume);
            Audio.musicVolume = startingMusicVol;
            Audio.SetVolume(Audio.musicVolume);

            // undo brightness test
            Game1.Instance.brightness = startingBrightness;
            Game1.Instance.brightnessShader.Parameters["intensity"].SetValue(Game1.Instance.brightness);

            // redo fullscreen
            if (Game1.Instance.graphics.IsFullScreen != startingFullScreen)
            {
                Game1.Instance.SetFullScreen(startingFullScreen);

                Game1.Instance.graphics.ApplyChanges();
            }

            // back to paused menu from gameplay
            if (GlobalData.gameplayActive)
                ScreenManager.RemovePopup();

            // back to Intro if we couldve entered through there
            else
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
        }
        #endregion

        /// <summary>
        /// Calculates the brightness of the brightness slider (percentage based on minimum, 1 and maximum brightness)
        /// </summary>
        private float BrightnessPercent()
        {
            // Inverse of the mapping used while dragging. For example, (1 - 0.75) / 1.75 ≈ 0.143.
            return (Game1.Instance.brightness - brightnessMin) / (brightnessMax - brightnessMin);
        }
    }
}
