/*
 * Runs the level-select map. Initialize turns each comma-separated level entry into a MapObject
 * whose icon, lock and progress flags come from the save data. Update handles map paging, the back
 * button and hover selection of level icons, and Draw renders the current map, the icons with
 * their overlays and the hovered level's details. The highlight flags, the animation frame suffix
 * and mapScreenSelection are set by Update and read by Draw. Confirming a hovered unlocked icon
 * stores its level number in GlobalData.level and switches to gameplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Siphon_Spirit.Screens
{
    public class MapScreen : Screen
    {
        /// <summary>
        /// Two-digit frame number appended to animating icon names, cycling "01" to "16".
        /// </summary>
        private string mapscreen_suffix = "01";
		private const int backButtonX = 23;
		private const int backButtonY = 712;
		private int mapscreen_animCount = 0;
		private int mapscreen_animTimer = 0;
		/// <summary>
		/// Level number of the hovered icon, or -1 when none; it persists between frames until
		/// Update clears it.
		/// </summary>
		private int mapScreenSelection = -1;
		
		// Left and Right buttons
		private int map = 1;
		/// <summary>
		/// Highlight flags are reset and recomputed on every Update and read by Draw to pick
		/// highlighted button art.
		/// </summary>
		private bool backButtonHighlighted = false;
		private bool prevMapHighlighted = false;
		private bool nextMapHighlighted = false;
		
		/// <summary>
		/// One entry per level in GlobalData.allLevelInfo, rebuilt on each Initialize.
		/// </summary>
		private List<MapObject> mapObjects;
        			
        public override void Initialize()
        {
            MyScreenType = ScreenManager.ScreenType.Map;
            // Restarts the icon animation at frame 1 and clears any selection each time the screen
            // is entered.
            mapscreen_animCount = 1;
			mapscreen_animTimer = 0;
			mapscreen_suffix = "01";
            mapScreenSelection = -1;
			
			
			// Populate Map Object List
			mapObjects = new List<MapObject>();
			
			// Levels outside Game1.demoLevels are shown locked with demoLocked set; only demo
			// levels consult the save data to become unlocked.
			foreach(int key in GlobalData.allLevelInfo.Keys)
			{
				if(!Game1.demoLevels.Contains(key))
				{
					// Each level entry is a comma-separated string indexed by
					// GlobalData.LevelIndex; Convert.ToInt32 throws on a non-numeric ID or
					// coordinate, aborting Initialize.
					List<string> values = GlobalData.GetStringList(GlobalData.allLevelInfo[key], ',');
					MapObject mObj = new MapObject();

					// Populate each property of the new MapObject
					int objNo = Convert.ToInt32(values[(int)GlobalData.LevelIndex.ID]);
					string color = values[(int)GlobalData.LevelIndex.Color];
					
					mObj.number = objNo;
					// A color starting with "h" in any case marks a hidden level and the prefix is
					// removed; a remainder starting with "d" marks a demon level, so a value
					// beginning "hd" is both.
					bool hidden = color.ToLower().StartsWith("h");
					if(hidden)
						color = color.Substring(1);
					if(color.ToLower().StartsWith("d"))
					{
						mObj.isDemon = true;
					}
					// Locked icons show the hidden art or the color name with suffix 0.
					if(hidden)
						mObj.image = "Animations\\MapAndUI\\MapIcons_Hidden";
					else
						mObj.image = "Animations\\MapAndUI\\MapIcons_" + color + "0";
					mObj.unlocked = false;
					mObj.x = Convert.ToInt32(values[(int)GlobalData.LevelIndex.MapX]);
					mObj.y = Convert.ToInt32(values[(int)GlobalData.LevelIndex.MapY]);
					mObj.mapNo = Convert.ToInt32(values[(int)GlobalData.LevelIndex.Map]);
					mObj.demoLocked = true;

					mapObjects.Add(mObj);

					// Integer percentage of levels processed so far: with 3 of 8 done it is 300 /
					// 8 = 37, and it reaches 100 once every key is handled, since both branches
					// update it.
					GlobalData.percentFinishedLoading = (mapObjects.Count * 100) / GlobalData.allLevelInfo.Keys.Count;
				}
				else
				{
					List<string> values = GlobalData.GetStringList(GlobalData.allLevelInfo[key], ',');
					MapObject mObj = new MapObject();

					// Populate each property of the new MapObject
					int objNo = Convert.ToInt32(values[(int)GlobalData.LevelIndex.ID]);
					string color = values[(int)GlobalData.LevelIndex.Color];
					
					mObj.number = objNo;
					bool hidden = color.ToLower().StartsWith("h");
					if(hidden)
						color = color.Substring(1);
					if(color.ToLower().StartsWith("d"))
					{
						mObj.isDemon = true;
					}
					// A demo level is unlocked only if the current save has it; a high score above
					// 0 gives the static icon with suffix 2, otherwise the icon animates using the
					// "1_" name plus the frame suffix.
					if(SaveController.CurrentSaveHasLevel(objNo))
					{
						if(SaveController.GetLevelHighScore(objNo) > 0)
						{
							mObj.image = "Animations\\MapAndUI\\MapIcons_" + color + "2";
						}
						else
						{
							mObj.animating = true;
							mObj.image = "Animations\\MapAndUI\\MapIcons_" + color + "1_";
						}
						mObj.hasSpirit = SaveController.LevelHasSpirit(objNo);
						// Compared case-insensitively with "true".
						mObj.hasCutscene = values[(int)GlobalData.LevelIndex.CutsceneComplete].ToLower().Equals("true");
						mObj.unlocked = true;
					}
					else
					{
						if(hidden)
							mObj.image = "Animations\\MapAndUI\\MapIcons_Hidden";
						else
							mObj.image = "Animations\\MapAndUI\\MapIcons_" + color + "0";
						mObj.unlocked = false;
					}
					mObj.x = Convert.ToInt32(values[(int)GlobalData.LevelIndex.MapX]);
					mObj.y = Convert.ToInt32(values[(int)GlobalData.LevelIndex.MapY]);
					mObj.mapNo = Convert.ToInt32(values[(int)GlobalData.LevelIndex.Map]);
		
					mapObjects.Add(mObj);

					GlobalData.percentFinishedLoading = (mapObjects.Count * 100) / GlobalData.allLevelInfo.Keys.Count;
				}				
			}

			// The music name is set before base.Initialize, which marks the screen ready to
			// display.
			MyMusicName = "Menu_Main";
            base.Initialize();
        }
                
        public override void Update(GameTime gameTime)
        {
			// Cleared first so a control stays highlighted only while the mouse is over it this
			// frame.
			prevMapHighlighted = false;
			nextMapHighlighted = false;
			backButtonHighlighted = false;
			
			if(Controls.InputBack())
			{
				ScreenManager.ChangeScreen(ScreenManager.ScreenType.SaveFile);
			}
			
			// Every 100 ms the frame advances; 17 wraps to 1, so the cycle is 1.6 s, and frames
			// below 10 are zero-padded, e.g. 5 becomes "05".
			mapscreen_animTimer += gameTime.ElapsedGameTime.Milliseconds;
			if(mapscreen_animTimer >= 100)
			{
				mapscreen_animTimer -= 100;
				mapscreen_animCount++;
				if(mapscreen_animCount == 17)
					mapscreen_animCount = 1;

				if(mapscreen_animCount < 10)
				{
					mapscreen_suffix = "0" + mapscreen_animCount;
				}
				else
				{
					mapscreen_suffix = mapscreen_animCount + "";
				}
			}

            // canSelect starts false and is set by any hovered arrow, back button or level icon;
            // it gates confirmation and, if still false at the end, clears the selection.
            Controls.mouseArt.canSelect = false;
			
			// Map Traversal Buttons
			if(map > 1 && Controls.MouseWithin(279, 2, 515, 100) && Controls.mouseOverVisible(new Vector2(279, 2), TextureManager.Texture("MapArrows_Left").texture, 20))
			{
				prevMapHighlighted = true;
				Controls.mouseArt.canSelect = true;
				if(Controls.InputConfirm())
				{
					map--;
					// Paging resets the selection so a level from the previous map can't be
					// confirmed.
					mapScreenSelection = -1;
					Audio.sfxSoundBank.GetCue("Menu_Select").Play();
				}
			}
			
			// The right arrow is usable only while map + 1 is below the map count: with three map
			// entries it works on map 1 but not map 2. Both arrows need the mouse in their box and
			// over a visible pixel of the arrow art.
			if((map + 1 < GlobalData.allMapInfo.Count) && Controls.MouseWithin(731, 2, 969, 100) && Controls.mouseOverVisible(new Vector2(731, 2), TextureManager.Texture("MapArrows_Right").texture, 20))
            {
				nextMapHighlighted = true;
				Controls.mouseArt.canSelect = true;
				if (Controls.InputConfirm())
                {
					map++;
					mapScreenSelection = -1;
					Audio.sfxSoundBank.GetCue("Menu_Select").Play();
				}
			}
			
			// Back Button
			if (Controls.MouseWithin(backButtonX, backButtonY, 251, 766) && Controls.mouseOverVisible(new Vector2(backButtonX, backButtonY), TextureManager.Texture("menuBtn").texture, 20))
			{
				Controls.mouseArt.canSelect = true;
				backButtonHighlighted = true;
                if (Controls.InputConfirm())
				{
					Audio.sfxSoundBank.GetCue("Menu_Select").Play();
					ScreenManager.ChangeScreen(ScreenManager.ScreenType.SaveFile);
					
				}
			}

            // Icons on a locked map are neither drawn nor selectable.
            if (SaveController.MapUnlocked(map))
            {
                foreach (MapObject obj in mapObjects)
                {
                    if (obj.mapNo == map)
                    {
                        if (obj.unlocked)
                        {
                            string name = obj.image;
                            if (obj.animating)
                                name += mapscreen_suffix;

                            // The texture is fetched only for its size, which bounds the icon's
                            // hit box.
                            Texture2D Tex = TextureManager.Texture(name).texture;

                            if (Controls.MouseWithin(obj.x, obj.y, obj.x + Tex.Width, obj.y + Tex.Height))
                            {
                                // Selection needs the mouse within 17 pixels of the icon center:
                                // an icon at (100, 200) sized 40 x 40 has center (120, 220), and a
                                // mouse at (130, 230) is about 14.1 away, so it selects; the first
                                // match ends the search.
                                Vector2 Origin = new Vector2(obj.x + (Tex.Width / 2), obj.y + (Tex.Height / 2));
                                float d = Vector2.Distance(Controls.currentMousePosition, Origin);
                                if (d <= 17f)
                                {
                                    Controls.mouseArt.canSelect = true;
                                    mapScreenSelection = obj.number;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // A level launches only when no screen change is under way, something selectable is
            // hovered and a level number is selected.
            if (!ScreenManager.ChangingScreens && Controls.mouseArt.canSelect)
            {
                if (Controls.InputConfirm())
                {
                    if (mapScreenSelection != -1)
                    {
                        Audio.sfxSoundBank.GetCue("Menu_Select").Play();
                        GlobalData.level = mapScreenSelection;
                        ScreenManager.ChangeScreen(ScreenManager.ScreenType.Gameplay);
                    }
                }
            }
            
			// Clearing here hides the level info panel in Draw once nothing selectable is under
			// the mouse.
			if(!Controls.mouseArt.canSelect)
			{
				mapScreenSelection = -1;
			}
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
			// Field 1 of the map entry names the canvas texture and field 2 the item texture; the
			// canvas is drawn before the map frame so the frame sits on top.
			List<string> mapInfo = GlobalData.GetStringList(GlobalData.allMapInfo[map], ',');

			// Draw Puzzle Canvas
			spriteBatch.Draw(TextureManager.Texture(mapInfo[1]).texture, new Vector2(275, 53), Color.White);

			// Draw Map On Top
			spriteBatch.Draw(TextureManager.Texture("MapScreen").texture, new Vector2(0, 0), Color.White);

			// Draw Item
			spriteBatch.Draw(TextureManager.Texture(mapInfo[2]).texture, new Vector2(518, 8), Color.White);
			
			// Draw Left And Right Buttons
			if(map > 1)
			{
				// Shown under the same test Update uses; the H texture is the highlighted art.
				if(prevMapHighlighted)
				{
					spriteBatch.Draw(TextureManager.Texture("MapArrows_LeftH").texture, new Vector2(279, 2), Color.White);
				}
				else
				{
					spriteBatch.Draw(TextureManager.Texture("MapArrows_Left").texture, new Vector2(279, 2), Color.White);
				}
			}
			
			if((map + 1 < GlobalData.allMapInfo.Count))
			{
				if(nextMapHighlighted)
				{
					spriteBatch.Draw(TextureManager.Texture("MapArrows_RightH").texture, new Vector2(731, 2), Color.White);
				}
				else
				{
					spriteBatch.Draw(TextureManager.Texture("MapArrows_Right").texture, new Vector2(731, 2), Color.White);
				}
			}
			
            if (SaveController.MapUnlocked(map))
            {
                // Every icon on the current map is drawn, locked or not, with optional lock,
                // spirit and cutscene overlays at the same position; demon levels use their own
                // overlay variants.
                foreach (MapObject obj in mapObjects)
                {
                    if (obj.mapNo == map)
                    {
                        if (obj.animating)
                        {
                            spriteBatch.Draw(TextureManager.Texture(obj.image + mapscreen_suffix).texture, new Vector2(obj.x, obj.y), Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(TextureManager.Texture(obj.image).texture, new Vector2(obj.x, obj.y), Color.White);
                        }
                        if (obj.demoLocked)
                        {
							spriteBatch.Draw(TextureManager.Texture("Animations\\MapAndUI\\MapIcons_Lock").texture, new Vector2(obj.x, obj.y), Color.White);
                        }

                        if (obj.hasSpirit)
                        {
                            if (obj.isDemon)
                            {
                                spriteBatch.Draw(TextureManager.Texture("Animations\\MapAndUI\\MapIcons_Spirit_Demon").texture, new Vector2(obj.x, obj.y), Color.White);
                            }
                            else
                            {
                                spriteBatch.Draw(TextureManager.Texture("Animations\\MapAndUI\\MapIcons_Spirit").texture, new Vector2(obj.x, obj.y), Color.White);
                            }
                        }
                        if (obj.hasCutscene)
                        {
                            if (obj.isDemon)
                            {
                                spriteBatch.Draw(TextureManager.Texture("Animations\\MapAndUI\\MapIcons_Cutscene_Demon").texture, new Vector2(obj.x, obj.y), Color.White);
                            }
                            else
                            {
                                spriteBatch.Draw(TextureManager.Texture("Animations\\MapAndUI\\MapIcons_Cutscene").texture, new Vector2(obj.x, obj.y), Color.White);
                            }
                        }
                    }
                }
            }
			
			// Draw Level Info
			
            if (mapScreenSelection != -1)
            {
                // The info panel reads the hovered level's entry for its difficulty and icon
                // color.
                List<string> levelValues = GlobalData.GetStringList(GlobalData.allLevelInfo[mapScreenSelection], ',');

				GlobalData.DrawCenteredText(levelValues[(int)GlobalData.LevelIndex.PuzzleDifficulty], new Vector2(134.5f, 242.5f));
				
				string textToWrite = "---";
				// A high score of -1 or lower shows "---".
				if(SaveController.GetLevelHighScore(mapScreenSelection) > -1)
				{
					textToWrite = SaveController.GetLevelHighScore(mapScreenSelection) + "";
				}
				GlobalData.DrawCenteredText(textToWrite, new Vector2(134.5f, 397));

				// Saved high-score art is used when its name is non-empty; otherwise the level's
				// large color icon is shown, with only a lowercase "h" prefix stripped here.
				if (SaveController.GetLevelHighScoreArt(mapScreenSelection).Length > 0)
                {
                    spriteBatch.Draw(TextureManager.Texture(SaveController.GetLevelHighScoreArt(mapScreenSelection)).texture, new Vector2(52, 529), Color.White);
                }
                else
                {
					string iconName = levelValues[(int)GlobalData.LevelIndex.Color] + "_LargeIcon";
					if(iconName.StartsWith("h"))
					{
						iconName = iconName.Substring(1);
					}
                    spriteBatch.Draw(TextureManager.Texture(iconName).texture, new Vector2(52, 529), Color.White);
                }
            }
		
			if(backButtonHighlighted)
			{
				spriteBatch.Draw(TextureManager.Texture("menuBtn_h").texture, new Vector2(backButtonX, backButtonY), Color.White);
			}
			else
			{
				spriteBatch.Draw(TextureManager.Texture("menuBtn").texture, new Vector2(backButtonX, backButtonY), Color.White);
			}
			
            // The cursor art is drawn last so it stays above everything else.
            Controls.mouseArt.Draw(spriteBatch);
            
            base.Draw(spriteBatch);
        }
    }
}
