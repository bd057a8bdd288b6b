/*
 * Lets the player pick one of three save slots, start it, or erase it. Initialize builds a summary
 * for each existing save, keyed by slot number: cleared levels, total high score, spirit count and
 * the art name of the furthest map. It also creates four selection orbs. Update is a small state
 * machine over SaveController.currentSave (0 for no slot, 1 to 3 for a slot) and eraseFileMode. It
 * reacts to mouse hover, which sets orbs absorbing, and to confirm clicks. Draw shows that same
 * state and turns on the cursor's canSelect over the regions Update treats as clickable. The hit
 * rectangles appear in both Update and Draw, so they must be changed together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Siphon_Spirit.Screens
{
    public class SaveFileScreen : Screen
    {
        /// <summary>
        /// Spirit total that earns the Complete badge; Draw compares it with equality.
        /// </summary>
        const int maxSpirits = 120;

        /// <summary>
        /// Orb 0 sits on the left button, 1 (red) and 2 share the right button, and 3 (red) sits on
        /// the erase button; eraseFileMode decides which right-hand orb reacts.
        /// </summary>
        public List<Orb> selections = new List<Orb>();
        /// <summary>
        /// Has entries only for slots 1 to 3 that have a save on disk; this presence decides
        /// whether a slot draws as existing or new and whether erasing is offered.
        /// </summary>
        private Dictionary<int, SaveFileDetails> saveFileDetails = new Dictionary<int, SaveFileDetails>();

        /// <summary>
        /// While true, the right button confirms deletion of the selected slot and the left button
        /// cancels.
        /// </summary>
        private bool eraseFileMode = false;


        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.SaveFile;
            eraseFileMode = false;
            // No slot is selected when the screen opens.
            SaveController.currentSave = 0;
            saveFileDetails.Clear();
            selections.Add(new Orb(new Vector2(80, 697), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(778, 697), OrbType.Selection, 0));
            selections[1].SetParticleColor(Color.Red);
            selections.Add(new Orb(new Vector2(778, 697), OrbType.Selection, 0));
            selections.Add(new Orb(new Vector2(354, 697), OrbType.Selection, 0));
            selections[3].SetParticleColor(Color.Red);

            // Build the save file data screens
            for (int i = 1; i <= 3; ++i)
            {
                // Empty slots get no summary entry, so they draw as new files.
                if (SaveController.SaveExists(i))
                {
                    saveFileDetails.Add(i, new SaveFileDetails());
                    SaveFile currentFile = SaveController.GetSpecificFile(i);

                    int totalMaps = 0;
                    int totalScore = 0;
                    int totalClearLevels = 0;
                    int totalSpirits = 0;

                    // The number of maps in the save indexes allMapInfo to choose the furthest
                    // map's art, so allMapInfo needs more entries than that number.
                    totalMaps = currentFile.MapSaveData.Count;
                    foreach (int levelKey in currentFile.LevelSaveData.Keys)
                    {
                        // Only levels with a positive high score count as cleared; a cleared level
                        // adds one spirit when its best art is one of the three spirit arts.
                        if (currentFile.LevelSaveData[levelKey].highScore > 0)
                        {
                            totalScore += currentFile.LevelSaveData[levelKey].highScore;
                            totalClearLevels += 1;
                            if (currentFile.LevelSaveData[levelKey].highArt == SaveData.HighScoreArts.Spirit0
                                 || currentFile.LevelSaveData[levelKey].highArt == SaveData.HighScoreArts.Spirit1
                                 || currentFile.LevelSaveData[levelKey].highArt == SaveData.HighScoreArts.Spirit2)
                            {
                                totalSpirits += 1;
                            }
                        }
                    }
                    // Takes the third comma-separated field of the map info and swaps "Title" for
                    // "Name" to get the texture drawn on the slot.
                    List<string> tempMapInfo = GlobalData.GetStringList(GlobalData.allMapInfo[totalMaps], ',');
                    saveFileDetails[i].totalClearLevels = totalClearLevels;
                    saveFileDetails[i].totalScore = totalScore;
                    saveFileDetails[i].totalSpirits = totalSpirits;
                    saveFileDetails[i].topMapName = tempMapInfo[2].Replace("Title", "Name");
                }
            }

            GlobalData.percentFinishedLoading = 100;

            MyMusicName = "Menu_Main";
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // There is no return after this, so the rest of this update still runs.
            if (Controls.InputBack())
            {
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
            }

            // Hover feedback: the start orb absorbs only when a slot is selected, and the erase
            // orb only when the selected slot has a save and erasing is not active.
            if (Controls.MouseWithin(122, 666, 219, 725))
            {
                selections[0].Absorbing = true;
            }
            else if (Controls.MouseWithin(817, 666, 931, 725))
            {
                if (eraseFileMode)
                {
                    selections[1].Absorbing = true;
                }
                else if (SaveController.CurrentSaveIndexIsSet())
                {
                    selections[2].Absorbing = true;
                }
            }
            else if (Controls.MouseWithin(332, 666, 698, 725))
            {
                if (SaveController.CurrentSaveIndexIsSet() && !eraseFileMode && saveFileDetails.ContainsKey(SaveController.currentSave))
                {
                    selections[3].Absorbing = true;
                }
            }
            if (Controls.InputConfirm())
            {
                // The left button leaves erase mode if it is on; otherwise it goes back to Intro
                // and clears the selection.
                if (Controls.MouseWithin(122, 666, 219, 725))
                {
                    if (eraseFileMode)
                    {
                        eraseFileMode = false;
                    }
                    else
                    {
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
                        SaveController.currentSave = 0;
                    }
                    return;
                }
                else if (Controls.MouseWithin(817, 666, 931, 725)) // Yes, delete it or start, go to map screen
                {
                    // The summary is removed before the save is deleted, so the slot draws as new
                    // from the next frame.
                    if (eraseFileMode)
                    {
                        saveFileDetails.Remove(SaveController.currentSave);
                        SaveController.DeleteCurrentSave();
                        eraseFileMode = false;
                    }
                    else if (SaveController.currentSave >= 1 && SaveController.currentSave <= 3)
                    {
                        SaveController.LoadSave();
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
                        return;
                    }
                }
                else if (Controls.MouseWithin(0, 151, GlobalData.ScreenWidth, 304))
                {
                    // Clicking the slot that is already selected loads it; clicking a different
                    // slot selects it and leaves erase mode, while clicking the same slot during
                    // erase mode keeps erase mode on. Example: currentSave 0, click row 1 gives
                    // currentSave 1, and a second click loads it.
                    if (SaveController.currentSave == 1 && !eraseFileMode)
                    {
                        SaveController.LoadSave();
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
                        return;
                    }
                    else
                    {
                        if (eraseFileMode && SaveController.currentSave != 1)
                        {
                            eraseFileMode = false;
                        }
                        SaveController.currentSave = 1;
                    }
                }
                else if (Controls.MouseWithin(0, 316, GlobalData.ScreenWidth, 469))
                {
                    if (SaveController.currentSave == 2 && !eraseFileMode)
                    {
                        SaveController.LoadSave();
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
                        return;
                    }
                    else
                    {
                        if (eraseFileMode && SaveController.currentSave != 2)
                        {
                            eraseFileMode = false;
                        }
                        SaveController.currentSave = 2;
                    }
                }
                else if (Controls.MouseWithin(0, 482, GlobalData.ScreenWidth, 635))
                {
                    if (SaveController.currentSave == 3 && !eraseFileMode)
                    {
                        SaveController.LoadSave();
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Map);
                        return;
                    }
                    else
                    {
                        if (eraseFileMode && SaveController.currentSave != 3)
                        {
                            eraseFileMode = false;
                        }
                        SaveController.currentSave = 3;
                    }
                }
                else if (saveFileDetails.ContainsKey(SaveController.currentSave) && Controls.MouseWithin(332, 666, 698, 725))
                {
                    eraseFileMode = true;
                }
                else
                {
                    // A click anywhere else clears the selection.
                    SaveController.currentSave = 0;
                }
            }

            // All four orbs animate every frame, whether or not they were hovered.
            selections[0].Update(gameTime);
            selections[1].Update(gameTime);
            selections[2].Update(gameTime);
            selections[3].Update(gameTime);

            base.Update(gameTime);
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            // canSelect is reset each frame and set again below only while the mouse is over a
            // clickable region.
            Controls.mouseArt.canSelect = false;
            spriteBatch.Draw(TextureManager.Texture("LoadScreen").texture, Vector2.Zero, Color.White);

            // The left button art follows erase mode, matching its cancel or return action in
            // Update.
            if (eraseFileMode)
            {
                spriteBatch.Draw(TextureManager.Texture("NoButton").texture, new Vector2(122, 666), Color.White);
            }
            else
            {
                spriteBatch.Draw(TextureManager.Texture("TitleButton").texture, new Vector2(122, 666), Color.White);
            }

            // Base art for each existing slot; the highlight for the selected slot is drawn over
            // it next.
            if (saveFileDetails.ContainsKey(1))
            {
                spriteBatch.Draw(TextureManager.Texture("File1").texture, new Vector2(0f, 151f), Color.White);

            }
            if (saveFileDetails.ContainsKey(2))
            {
                spriteBatch.Draw(TextureManager.Texture("File2").texture, new Vector2(0f, 316f), Color.White);

            }
            if (saveFileDetails.ContainsKey(3))
            {
                spriteBatch.Draw(TextureManager.Texture("File3").texture, new Vector2(0f, 482f), Color.White);
            }

            // The overlay is delete art during erase mode, highlight art otherwise, and a "New"
            // highlight when the selected slot has no save.
            switch (SaveController.currentSave)
            {
                case 1:
                    if (saveFileDetails.ContainsKey(1))
                    {
                        if (eraseFileMode)
                        {
                            spriteBatch.Draw(TextureManager.Texture("File1_Delete").texture, new Vector2(0f, 151f), Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(TextureManager.Texture("File1_Highlight").texture, new Vector2(0f, 151f), Color.White);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(TextureManager.Texture("File1_New_Highlight").texture, new Vector2(0f, 151f), Color.White);
                    }
                    break;


                case 2:
                    if (saveFileDetails.ContainsKey(2))
                    {
                        if (eraseFileMode)
                        {
                            spriteBatch.Draw(TextureManager.Texture("File2_Delete").texture, new Vector2(0f, 316f), Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(TextureManager.Texture("File2_Highlight").texture, new Vector2(0f, 316f), Color.White);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(TextureManager.Texture("File2_New_Highlight").texture, new Vector2(0f, 316f), Color.White);
                    }
                    break;


                case 3:
                    if (saveFileDetails.ContainsKey(3))
                    {
                        if (eraseFileMode)
                        {
                            spriteBatch.Draw(TextureManager.Texture("File3_Delete").texture, new Vector2(0f, 482f), Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(TextureManager.Texture("File3_Highlight").texture, new Vector2(0f, 482f), Color.White);
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(TextureManager.Texture("File3_New_Highlight").texture, new Vector2(0f, 482f), Color.White);
                    }
                    break;


                default:
                    break;
            }



            // Per-slot summary: spirit count, cleared levels and total score, plus the Complete
            // badge when the spirits reach exactly maxSpirits.
            if (saveFileDetails.ContainsKey(1))
            {
                spriteBatch.Draw(TextureManager.Texture(saveFileDetails[1].topMapName).texture, new Vector2(40f, 231f), Color.White);
                GlobalData.DrawCenteredText(saveFileDetails[1].totalSpirits, new Vector2(931f, 228f));
                GlobalData.DrawCenteredText(saveFileDetails[1].totalClearLevels, new Vector2(338.0f, 247.0f));
                GlobalData.DrawCenteredText(saveFileDetails[1].totalScore, new Vector2(590.0f, 247.0f));
                if (saveFileDetails[1].totalSpirits == maxSpirits)
                {
                    spriteBatch.Draw(TextureManager.Texture("Complete").texture, new Vector2(871, 253), Color.White);
                }
            }

            if (saveFileDetails.ContainsKey(2))
            {
                spriteBatch.Draw(TextureManager.Texture(saveFileDetails[2].topMapName).texture, new Vector2(40f, 396f), Color.White);
                GlobalData.DrawCenteredText(saveFileDetails[2].totalSpirits, new Vector2(931f, 388f));
                GlobalData.DrawCenteredText(saveFileDetails[2].totalClearLevels, new Vector2(338.0f, 406.0f));
                GlobalData.DrawCenteredText(saveFileDetails[2].totalScore, new Vector2(590.0f, 406.0f));
                if (saveFileDetails[2].totalSpirits == maxSpirits)
                {
                    spriteBatch.Draw(TextureManager.Texture("Complete").texture, new Vector2(871, 418), Color.White);
                }
            }

            if (saveFileDetails.ContainsKey(3))
            {
                spriteBatch.Draw(TextureManager.Texture(saveFileDetails[3].topMapName).texture, new Vector2(40f, 562f), Color.White);
                GlobalData.DrawCenteredText(saveFileDetails[3].totalSpirits, new Vector2(931f, 554f));
                GlobalData.DrawCenteredText(saveFileDetails[3].totalClearLevels, new Vector2(338.0f, 573.0f));
                GlobalData.DrawCenteredText(saveFileDetails[3].totalScore, new Vector2(590.0f, 573.0f));
                if (saveFileDetails[3].totalSpirits == maxSpirits)
                {
                    spriteBatch.Draw(TextureManager.Texture("Complete").texture, new Vector2(871, 584), Color.White);
                }
            }

            // The right and middle buttons show only while a slot is selected; the middle shows
            // confirm art during erase mode and the erase button only when the slot has a save.
            if (SaveController.CurrentSaveIndexIsSet())
            {
                if (eraseFileMode)
                {
                    spriteBatch.Draw(TextureManager.Texture("YesButton").texture, new Vector2(817f, 666f), Color.White);
                }
                else
                {
                    spriteBatch.Draw(TextureManager.Texture("StartButton").texture, new Vector2(817f, 666f), Color.White);
                }

                if (eraseFileMode)
                {
                    spriteBatch.Draw(TextureManager.Texture("EraseFileConfirm").texture, new Vector2(332f, 666f), Color.White);
                }
                else if (saveFileDetails.ContainsKey(SaveController.currentSave))
                {
                    spriteBatch.Draw(TextureManager.Texture("EraseFileButton").texture, new Vector2(332f, 666f), Color.White);
                }
            }

            selections[0].Draw(spriteBatch);
            selections[1].Draw(spriteBatch);
            selections[2].Draw(spriteBatch);
            selections[3].Draw(spriteBatch);


            // These rectangles match the button regions Update checks; the erase button counts as
            // selectable only outside erase mode.
            if (Controls.MouseWithin(122, 666, 219, 725))
            {
                Controls.mouseArt.canSelect = true;
            }
            else if (Controls.MouseWithin(817, 666, 931, 725))
            {
                Controls.mouseArt.canSelect = true;
            }
            else if (saveFileDetails.ContainsKey(SaveController.currentSave) && Controls.MouseWithin(332, 666, 698, 725))
            {
                if (!eraseFileMode)
                {
                    Controls.mouseArt.canSelect = true;
                }
            }
            // This is a separate chain, so a slot row turns on canSelect whatever the button
            // checks above found.
            if (Controls.MouseWithin(0, 151, GlobalData.ScreenWidth, 304))
            {
                Controls.mouseArt.canSelect = true;
            }
            else if (Controls.MouseWithin(0, 316, GlobalData.ScreenWidth, 469))
            {
                Controls.mouseArt.canSelect = true;
            }
            else if (Controls.MouseWithin(0, 482, GlobalData.ScreenWidth, 635))
            {
                Controls.mouseArt.canSelect = true;
            }


            // The cursor is drawn last, so it appears over everything else.
            Controls.mouseArt.Draw(spriteBatch);
        }
    }
}
