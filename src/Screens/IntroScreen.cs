/*
 * Shows the title menu as four selection orbs over the title art, each tied to a screen rectangle.
 * Every Update fades one audio variable toward zero and marks the orb under the mouse as
 * absorbing. It then updates all four orbs and, on a confirm input, switches to the screen whose
 * rectangle holds the mouse. Draw paints the art, the orbs and the cursor, in that order.
 * Initialize blocks until start-up texture loading finishes before handing control to the base
 * screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit.Screens
{
    public class IntroScreen : Screen
    {
        private const string titleArt = "TitleArtDemo";
        public List<Orb> selections = new List<Orb>();

        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Intro;
            
            // The orb order matters: index 0 is the save-file choice, 1 the demo, 2 options and 3
            // credits, matching the rectangles checked in Update.
            selections.Add(new Orb(new Vector2(253, 677), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(616, 677), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(425, 640), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(425, 695), OrbType.Selection, 0));

            GlobalData.testMode = false;
            GlobalData.gameplayActive = false;
            MyMusicName = "Menu_Main";
            // the title art comes with the start-up textures: wait for them behind the loading screen
            while (Game1.Instance.loadingTextures) { System.Threading.Thread.Sleep(10); }
            // Reports loading as complete once the textures are in, just before the base screen
            // starts.
            GlobalData.percentFinishedLoading = 100;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Lowers the enemy-absorb volume by 0.01 per frame, so 0.05 takes five updates to
            // reach zero. The value is clamped so the audio engine never receives a negative
            // number.
            if (Audio.enemyAbsorbVol >= 0)
            {
                Audio.enemyAbsorbVol -= 0.01f;
                if (Audio.enemyAbsorbVol < 0)
                {
                    Audio.enemyAbsorbVol = 0;
                }
                Audio.audioEngine.SetGlobalVariable("lev_dyn_siphon_bad_vol", Audio.enemyAbsorbVol);    
            }
            
            // The else-if chain marks at most one orb per frame. Absorbing is never reset here, so
            // any reset has to happen in the orb itself.
            if (Controls.MouseWithin(262, 633, 403, 721)) { selections[0].Absorbing = true; }
            else if (Controls.MouseWithin(616, 633, 772, 721)) { selections[1].Absorbing = true; }
            else if (Controls.MouseWithin(450, 615, 550, 665)) { selections[2].Absorbing = true; }
            else if (Controls.MouseWithin(450, 670, 550, 725)) { selections[3].Absorbing = true; }
            selections[0].Update(gameTime);
            selections[1].Update(gameTime);
            selections[2].Update(gameTime);
            selections[3].Update(gameTime);

            // The save-file choice is ignored while a screen change is already in progress; the
            // other three choices call ChangeScreen directly.
            if (Controls.InputConfirm())
            {
              if (Controls.MouseWithin(262, 633, 403, 721))
                { if (!ScreenManager.ChangingScreens) { ScreenManager.ChangeScreen(ScreenManager.ScreenType.SaveFile); Audio.sfxSoundBank.GetCue("Menu_Select").Play(); } }
              else if (Controls.MouseWithin(616, 633, 772, 721))
                { Audio.sfxSoundBank.GetCue("Menu_Select").Play(); ScreenManager.ChangeScreen(ScreenManager.ScreenType.DemoScreen); }  
              else if (Controls.MouseWithin(450, 615, 550, 665))
                { ScreenManager.ChangeScreen(ScreenManager.ScreenType.Options); Audio.sfxSoundBank.GetCue("Menu_Select").Play(); }
              else if (Controls.MouseWithin(450, 670, 550, 725))
                { ScreenManager.ChangeScreen(ScreenManager.ScreenType.Credits); Audio.sfxSoundBank.GetCue("Menu_Select").Play(); }
            }
            // E opens PublicEdit without needing a mouse position or a confirm input.
            if (Controls.KeyPressed(Keys.E)) { ScreenManager.ChangeScreen(ScreenManager.ScreenType.PublicEdit); }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The cursor highlight is reset every frame and set again only over the save-file and
            // demo rectangles, so options and credits show the plain cursor.
            Controls.mouseArt.canSelect = false;
            spriteBatch.Draw(TextureManager.Texture(titleArt).texture, Vector2.Zero, Color.White);
            selections[0].Draw(spriteBatch);
            selections[1].Draw(spriteBatch);
            selections[2].Draw(spriteBatch);
            selections[3].Draw(spriteBatch);
            if (Controls.MouseWithin(262, 633, 403, 721)) { Controls.mouseArt.canSelect = true; }
            else if (Controls.MouseWithin(616, 633, 772, 721)) { Controls.mouseArt.canSelect = true; }
            // Drawn after the orbs, so the cursor sits on top of them.
            Controls.mouseArt.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }
    }
}
