/*
 * Runs an in-game level editor screen with two sides: a placement view, where confirm clicks drop
 * orbs, leeches, spells, bombs and emitters at the cursor, and a row of header tabs for choosing
 * what gets placed and at what size, and for authoring named oscillations. Update and Draw both
 * dispatch on myEditMode. Every mode change goes through ChangeEditMode, which clears the old
 * tab's widgets before building the new tab's, so textBoxes and orbDisplayers hold the widgets of
 * the view being shown. The Tab key toggles between placement and the last visited tab, and
 * clicking a header switches tabs directly. The chosen creation mode and default size reach
 * placement through creationMode, createSize and the control bar. Oscillations live in two places:
 * a live preview in GlobalData.oscillations and stored entries in levelData.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Siphon_Spirit.Screens
{
    /// <summary>
    /// Each frame runs only one view, the placement view or one tab. Placed objects persist across
    /// tab switches because ClearData only empties tab widgets and never touches the object
    /// dictionaries.
    /// </summary>
    public class PublicEditScreen : Screen
    {
        #region enums
        /// <summary>
        /// Kind of object CreateObject places on a confirm click in the placement view. It is set
        /// by the hotkeys in CheckForChangeModeUpdates or by clicking a tile on the orb selection
        /// tab. None has no case in CreateObject and Art's case does nothing, so both place
        /// nothing.
        /// </summary>
        public enum CreationMode
        {
            None,
            EnemyOrb,
            HealingOrb,
            Turret,
            Emitter,
            Player,
            Heart,
            Reveal,
            DemonicVoid,
            RandomVoid,
            ChaserVoid,
            ShieldSpell,
            PurityShield,
            SummonSpirit,
            MirrorShield,
            LeechDestroy,
            TimeStop,
            Conversion,
            Bomb,
            Art,
            Free
            

        }
        /// <summary>
        /// Which view Update and Draw run. gameplay is the placement view and the rest are header
        /// tabs. oscillation opens from the Movement header and orbselect from the Orbs header.
        /// </summary>
        enum EditMode
        {
            gameplay,
            orbselect,
            oscillation,
            art,
            display,
            levelInfo,
            miranda
        }
        #endregion

        #region Fields
        #region header stuff
        /// <summary>
        /// Last tab visited. ChangeEditMode never sets it to gameplay, so Tab always returns to a
        /// tab. It starts at orbselect, so the first Tab press opens the orb selection tab.
        /// </summary>
        private EditMode currentTab = EditMode.orbselect;
        /// <summary>
        /// Hit box of each header button in UpdateTabBackground, measured from that header's
        /// top-left position: 121 pixels wide and 46 pixels high.
        /// </summary>
        private const int headerWidth = 121;
        private const int headerHeight = 46;
        #endregion

        //universal
        private List<TextBox> textBoxes = new List<TextBox>();

        /// <summary>
        /// Collects the stored oscillation entries written by the Add, Save and Delete buttons.
        /// Initialize replaces it with a fresh instance.
        /// </summary>
        private LevelData levelData;

        /// <summary>
        /// Placed objects, one dictionary per family. All of them are keyed from the single shared
        /// counter index, so a key is unique across every dictionary and can also key revealStarts
        /// and leechArt.
        /// </summary>
        private Dictionary<int, Orb> orbs = new Dictionary<int, Orb>();
        private Dictionary<int, Leech> leeches = new Dictionary<int, Leech>();
        private Dictionary<int, Spell> spells = new Dictionary<int, Spell>();
        private Dictionary<int, EnergyEmitter> emitters = new Dictionary<int, EnergyEmitter>();
        private Dictionary<int, Bomb> bombs = new Dictionary<int, Bomb>();
        private Dictionary<int, Displays> paperDolls = new Dictionary<int, Displays>();

        /// <summary>
        /// Art name of each placed leech, keyed by the same index as the leech's entry in leeches.
        /// </summary>
        private Dictionary<int, string> leechArt = new Dictionary<int, string>();
        private Dictionary<int, string> artNames = new Dictionary<int, string>();

        /// <summary>
        /// Reveal stage recorded for each placed object when it was created (the value of
        /// currReveal then), keyed by the object's index.
        /// </summary>
        private Dictionary<int, int> revealStarts = new Dictionary<int, int>();
        private Dictionary<string, List<int>> binds = new Dictionary<string, List<int>>();
        private Dictionary<string, List<int>> oscs = new Dictionary<string, List<int>>();

        /// <summary>
        /// Size passed to every constructor in CreateObject. ClearData reads it back from the orb
        /// selection tab's size box when that tab is left; that box's limits are set to 1 and 1000.
        /// </summary>
        private int createSize = 25;
        /// <summary>
        /// True while a header tab is shown and false in the placement view. Only SwitchTab flips
        /// it, so clicking headers inside the tabs leaves it true.
        /// </summary>
        private bool tabMode;
        /// <summary>
        /// Next key for a placed object. CreateObject post-increments it after each insertion, so
        /// keys run 0, 1, 2 and so on and never repeat.
        /// </summary>
        private int index;
        private int currReveal;

        //oscillation
        private int oscBackgroundOffsetX=500, oscBackgroundOffsetY=380;
        /// <summary>
        /// Preview orb for the oscillation tab, drawn over the preview background at the offset
        /// above. Osc_UpdateValues moves its base whenever a box changes.
        /// </summary>
        private Orb oscOrb;
        /// <summary>
        /// Names of the oscillations stored in levelData, kept sorted by Osc_UpdateValues. It
        /// decides whether the name box offers Add or Save and Delete, and it supplies the list
        /// drawn at the left of the tab.
        /// </summary>
        private List<string> oscNames = new List<string>();
        /// <summary>
        /// Add and Save share one position. Their visibility flags are never both true, so at most
        /// one of the two is drawn or clickable in a frame.
        /// </summary>
        private Vector2 oscBtnAddPos, oscBtnDelPos, oscBtnSavPos;
        private bool osc_AddVisible = false, osc_SaveVisisble = false;

        //header variables and state
        private EditMode myEditMode = EditMode.oscillation;
        /// <summary>
        /// Top-left corners of the six header buttons, set 150 pixels apart in Initialize. With the
        /// 121-pixel width, their hit boxes never overlap.
        /// </summary>
        private Vector2 hArtPos, hDisplayPos, hLevelInfoPos,
            hMovementPos, hOrbsPos, hMirandaPos;
        //controlBar
        private ControlBar controlBar;
        /// <summary>
        /// Mode that CreateObject uses. ChangeMode and clicks on the orb selection tab set it, and
        /// LoadData pushes it to the control bar on return to placement.
        /// </summary>
        private CreationMode creationMode;
        /// <summary>
        /// Description of the tile under the cursor on the orb selection tab. It is reset to empty
        /// each frame, so it clears as soon as the cursor leaves every tile.
        /// </summary>
        private string detailsString = "";
        
        #endregion

        #region Initialization

        public override void Initialize()
        {
            // Created here, before any LoadData call can add tiles to it.
            orbDisplayers = new List<OrbDisplayer>();
            MyScreenType = ScreenManager.ScreenType.PublicEdit;
            // All six headers share this height and are spaced 150 pixels apart horizontally, from
            // x 100 to x 850.
            float headerY = 40;
            levelData = new LevelData();

            hOrbsPos = new Vector2(100, headerY);
            hLevelInfoPos = new Vector2(250, headerY);
            hMovementPos = new Vector2(400, headerY);
            hMirandaPos = new Vector2(550, headerY);
            hArtPos = new Vector2(700, headerY);
            hDisplayPos = new Vector2(850, headerY);

            // Empties the shared oscillation table, so the preview's "temp" key starts unset for
            // Osc_UpdateValues.
            GlobalData.oscillations.Clear();
            // Preview orb starts at (256 + 500, 192 + 380) = (756, 572). This is the same spot
            // Osc_UpdateValues gives it for the default base values 512 and 384, halved and
            // offset.
            oscOrb = new Orb(new Vector2(256 + oscBackgroundOffsetX, 192 + oscBackgroundOffsetY), OrbType.Enemy, 50);
            // Lists "temp" on the preview orb; that is the key Osc_UpdateValues removes and
            // re-adds on every edit.
            oscOrb.oscNames.Add("temp");

            // The control bar starts with the current default size and reveal depth 0. Later size
            // changes reach it only through LoadData(gameplay).
            controlBar = new ControlBar();
            controlBar.DefaultSize = createSize;
            controlBar.RevealDepth = 0;

            // Nothing is loaded progressively here, so loading is reported as finished straight
            // away.
            GlobalData.percentFinishedLoading = 100;
            // Set directly rather than through ChangeEditMode, so no ClearData or LoadData runs
            // for this first view and the control bar keeps what was set just above.
            myEditMode = EditMode.gameplay;
            base.Initialize();
        }



        #endregion

        #region update
        public override void Update(GameTime gameTime)
        {

            switch (myEditMode)
            {
                case EditMode.gameplay:
                    UpdateGameplay(gameTime);
                    break;
                case EditMode.orbselect:
                    UpdateOrbSelect(gameTime);
                    break;
                case EditMode.oscillation:
                    UpdateOscillation(gameTime);
                    break;
                case EditMode.art:
                    UpdateArt(gameTime);
                    break;
                case EditMode.display:
                    UpdateDisplay(gameTime);
                    break;
                case EditMode.levelInfo:
                    UpdateLevelInfo(gameTime);
                    break;
                case EditMode.miranda:
                    UpdateMiranda(gameTime);
                    break;
            }
            // Checked after the current view's update. A tab switch therefore affects drawing this
            // frame, and the new view's update first runs on the next frame.
            if (Controls.KeyPressed(Keys.Tab))
            {

                SwitchTab();
            }
        }
        
        public void UpdateGameplay(GameTime gameTime)
        {
            // Leaves for the intro screen. The rest of this update still runs this frame.
            if (Controls.KeyPressed(Keys.Escape))
            {
                ScreenManager.ChangeScreen(ScreenManager.ScreenType.Intro);
            }

            // Hotkeys are read with KeyDown, so holding a key reselects the mode every frame it
            // stays down.
            CheckForChangeModeUpdates();

            // Placement uses this frame's confirm input and the current cursor position.
            // CreateObject ignores cursors outside the screen.
            if (Controls.InputConfirm())
            {
                CreateObject();
            }

            // Only placed orbs, leeches and spells are advanced here.
            foreach (Orb orb in orbs.Values)
            {
                orb.Update(gameTime);
                orb.ReadyToShoot(); // restarts the blast warning as in play
            }
            foreach (Leech l in leeches.Values)
            {
                l.Update(gameTime);
            }
            foreach (Spell sp in spells.Values)
            {
                sp.Update(gameTime);
            }

            // The control bar follows the mouse even when no object is placed.
            controlBar.Update(Controls.currentMousePosition);
          
            
        }
        public void UpdateOrbSelect(GameTime gameTime)
        {
            // Runs first and may switch tabs. If it leaves this tab, ClearData empties
            // orbDisplayers and textBoxes, and the loops below then work on the new tab's widgets:
            // none, or the nine oscillation boxes.
            UpdateTabBackground();
            bool modeChanged = CheckForChangeModeUpdates();
            bool confirmed = Controls.InputConfirm();
            bool selectionChange = false;
            // Cleared each frame so that only a tile hovered this frame shows its details.
            detailsString = "";

            for (int i = 0; i < orbDisplayers.Count;i++ )
            {
                // A hotkey changed the mode, so each tile refreshes its active look as the loop
                // passes it.
                if (modeChanged)
                {
                    orbDisplayers[i].CheckActivity(creationMode);
                }
                // Each tile's hit box is 100 by 100 pixels, measured from its base position.
                if (Controls.MouseWithin((int)orbDisplayers[i].BasePosition.X, (int)orbDisplayers[i].BasePosition.Y, (int)orbDisplayers[i].BasePosition.X + 100, (int)orbDisplayers[i].BasePosition.Y + 100))
                {
                    detailsString = orbDisplayers[i].Details;
                    // Clicking the tile that is already selected changes nothing.
                    if (confirmed && orbDisplayers[i].MyMode != creationMode)
                    {
                        creationMode = orbDisplayers[i].MyMode;
                        selectionChange = true;
                    }
                }
            }
            // Refreshed after the loop so that tiles the loop passed before the clicked one also
            // see the new mode.
            if (selectionChange)
            {
                for (int i = 0; i < orbDisplayers.Count; i++)
                {
                    orbDisplayers[i].CheckActivity(creationMode);
                }
            }
            // On this tab the only box is the default-size box that LoadData creates.
            for (int i = 0; i < textBoxes.Count; i++)
            {
                textBoxes[i].Update(gameTime);
            }

        }
   
        private void OscSave()
        {                                                                                       //textBoxes index
            textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 300, 400));             //0
            textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 350, 400));             //1
            textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 300, 440));                //2
            textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 350, 440));                //3
            textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 300, 480));             //4
            textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 350, 480));             //5
            textBoxes.Add(new TextBox(TextBox.BoxType.RegularText, 300, 360));          //6
            textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 300, 560));                //7
            textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 350, 560));
            if (!oscNames.Contains(textBoxes[6].StringValue))
            {
                for (int i = 0; i < levelData.myLD_Oscs.Count; i++)
                {
                    if (textBoxes[6].StringValue.Equals(levelData.myLD_Oscs[i].name))
                    {
                        levelData.myLD_Oscs[i] = new LD_Osc(textBoxes[0].FloatValue ,// speedX
                           textBoxes[1].FloatValue,             //speedY
                           textBoxes[2].IntValue,               //sizeX
                           textBoxes[3].IntValue,               //sizeY
                           textBoxes[4].FloatValue,             //x
                           textBoxes[5].FloatValue,             //y
                           textBoxes[6].StringValue,//name
                           textBoxes[7].IntValue,               //baseX
                           textBoxes[8].IntValue);              //baseY
                        break;
                    }
                }
                return;
            }
            levelData.myLD_Oscs.Add(new LD_Osc(textBoxes[0].FloatValue,
                           textBoxes[1].FloatValue,
                           textBoxes[2].IntValue,
                           textBoxes[3].IntValue,
                           textBoxes[4].FloatValue,
                           textBoxes[5].FloatValue,
                           textBoxes[6].StringValue,
                           textBoxes[7].IntValue,
                           textBoxes[8].IntValue));


        }

        public void UpdateOscillation(GameTime gameTime)
        {
            UpdateTabBackground();

            // Each box that reports a change rebuilds the preview and the button state at once, so
            // edits to several boxes in one frame each trigger a rebuild.
            for (int i = 0; i < textBoxes.Count; i++)
            {
                textBoxes[i].Update(gameTime);
                if (textBoxes[i].ValueChanged)
                {
                    Osc_UpdateValues();
                }
            }
            // Advances every oscillation in the shared table, including the "temp" preview entry.
            foreach (Oscillation o in GlobalData.oscillations.Values)
            {
                o.Update(gameTime);
            }
            oscOrb.Update(gameTime);

            // The Add hit area is tested with the Add button texture's rectangle at the Add
            // position, and only while Add is visible.
            if (Controls.InputConfirm() && osc_AddVisible == true)
            {
                if (Controls.MouseWithin(oscBtnAddPos, TextureManager.Texture("Editor/buttonAdd").rectangle))
                {
                    Osc_AddOsc();
                }
            }
            // Add flips the flags before this check. If the confirm input is still reported, the
            // same click lands on Save at the shared position and rewrites the new entry with the
            // same values.
            if (Controls.InputConfirm() && osc_SaveVisisble == true)
            {
                if (Controls.MouseWithin(oscBtnSavPos, TextureManager.Texture("Editor/buttonSave").rectangle))
                {
                    Osc_SaveOsc();
                }
                else if (Controls.MouseWithin(oscBtnDelPos, TextureManager.Texture("Editor/buttonDelete").rectangle))
                {
                    Osc_DeleteOsc();
                }
            }
        }
        /// <summary>
        /// This tab, like display, levelInfo and miranda below, only handles header hover and
        /// clicks; LoadData builds no widgets for it.
        /// </summary>
        public void UpdateArt(GameTime gameTime)
        {
            UpdateTabBackground();
        }
        public void UpdateDisplay(GameTime gameTime)
        {
            UpdateTabBackground();
        }
        public void UpdateLevelInfo(GameTime gameTime)
        {
            UpdateTabBackground();
        }
        public void UpdateMiranda(GameTime gameTime)
        {
            UpdateTabBackground();
        }



        #endregion



        #region Oscillation Tab

        public void Osc_UpdateValues()
        {
            // Only the oscillation layout has nine boxes; the orb selection tab has one. This
            // guard keeps the index reads below in range.
            if (textBoxes.Count != 9)
                return;
            // Dictionary.Add throws on an existing key, so the old preview entry is removed first.
            if (GlobalData.oscillations.ContainsKey("temp"))
            {
                GlobalData.oscillations.Remove("temp");
            }
            // Sizes are halved, and start values, limited to 0..2, are multiplied by π. For
            // example, SizeX 400 and StartX 0.5 give 200 and about 1.571 (π/2). Stored LD_Osc
            // entries keep the raw box values instead.
            GlobalData.oscillations.Add("temp", new Oscillation(textBoxes[0].FloatValue,
                                                        textBoxes[1].FloatValue,
                                                        textBoxes[2].IntValue / 2,
                                                        textBoxes[3].IntValue / 2,
                                                        (float)(textBoxes[4].FloatValue * Math.PI),
                                                        (float)(textBoxes[5].FloatValue * Math.PI)));
            // The base is halved and then shifted by the preview offset. The defaults 512 and 384
            // give (256 + 500, 192 + 380) = (756, 572).
            oscOrb.SetBasePosition(textBoxes[7].IntValue / 2 + oscBackgroundOffsetX, textBoxes[8].IntValue / 2 + oscBackgroundOffsetY);
            // Empty name shows no button. A name already in oscNames shows Save and Delete. Any
            // other name shows Add.
            if (textBoxes[6].StringValue.Length != 0)
            {
                if (oscNames.Contains(textBoxes[6].StringValue))
                {
                    osc_SaveVisisble = true;
                    osc_AddVisible = false;
                }
                else
                {
                    osc_AddVisible = true;
                    osc_SaveVisisble = false;
                }
            }
            else
            {
                osc_AddVisible = false;
                osc_SaveVisisble = false;
            }
            // Keeps the drawn list alphabetical after Osc_AddOsc appends a name.
            oscNames.Sort();
        }


        /// <summary>
        /// Reached only through the Add button, which shows only for a non-empty name not yet in
        /// oscNames, so stored names stay unique.
        /// </summary>
        public void Osc_AddOsc()
        {
            oscNames.Add(textBoxes[6].StringValue);
            levelData.myLD_Oscs.Add(new LD_Osc(textBoxes[0].FloatValue,// speedX
                           textBoxes[1].FloatValue,             //speedY
                           textBoxes[2].IntValue,               //sizeX
                           textBoxes[3].IntValue,               //sizeY
                           textBoxes[4].FloatValue,             //x
                           textBoxes[5].FloatValue,             //y
                           textBoxes[6].StringValue,            //name
                           textBoxes[7].IntValue,               //baseX
                           textBoxes[8].IntValue));             //baseY
            // Re-evaluates the buttons. Because the name is now known, they switch to Save and
            // Delete.
            Osc_UpdateValues();
        }
        /// <summary>
        /// Replaces the first stored entry whose name equals the name box with the current raw box
        /// values. If nothing matches, nothing changes.
        /// </summary>
        public void Osc_SaveOsc()
        {
            for (int i = 0; i < levelData.myLD_Oscs.Count; i++)
            {
                if (textBoxes[6].StringValue.Equals(levelData.myLD_Oscs[i].name))
                {
                    levelData.myLD_Oscs[i] = new LD_Osc(textBoxes[0].FloatValue ,// speedX
                       textBoxes[1].FloatValue,             //speedY
                       textBoxes[2].IntValue,               //sizeX
                       textBoxes[3].IntValue,               //sizeY
                       textBoxes[4].FloatValue,             //x
                       textBoxes[5].FloatValue,             //y
                       textBoxes[6].StringValue,            //name
                       textBoxes[7].IntValue,               //baseX
                       textBoxes[8].IntValue);              //baseY
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the name and the first stored entry with that name. The closing re-evaluation
        /// then offers Add again for the name still in the box.
        /// </summary>
        public void Osc_DeleteOsc()
        {
            oscNames.Remove(textBoxes[6].StringValue);
            for (int i = 0; i < levelData.myLD_Oscs.Count; i++)
            {
                if (levelData.myLD_Oscs[i].name.Equals(textBoxes[6].StringValue))
                {
                    levelData.myLD_Oscs.RemoveAt(i);
                    break;
                }
            }
            Osc_UpdateValues();
        }
        #endregion Oscillation Tab

        /// <summary>
        /// From placement, Tab opens currentTab; from any tab it returns to placement. Header
        /// clicks don't flip tabMode, so after one the next Tab still goes back to placement.
        /// </summary>
        private void SwitchTab()
        {
            tabMode = !tabMode;
            if (tabMode)
            {
                ChangeEditMode(currentTab);
            }
            else
            {
                ChangeEditMode(EditMode.gameplay);
            }
        }
        private void ChangeEditMode(EditMode newMode)
        {
            // gameplay is never stored, so currentTab keeps the last real tab for SwitchTab to
            // reopen.
            if (newMode != EditMode.gameplay)
            {
                currentTab = newMode;
            }
            // Old widgets are cleared before new ones load. ClearData on orbselect reads
            // textBoxes[0] as the size, which holds only while the list still belongs to that tab.
            // Example: type 40 in the size box and press Tab; createSize becomes 40, and
            // LoadData(gameplay) passes it to the control bar.
            ClearData(myEditMode);
            myEditMode = newMode;
            LoadData(myEditMode);
        }
        #region LoadingandClearing

        /// <summary>
        /// Selectable tiles of the orb selection tab. LoadData fills it and ClearData empties it.
        /// </summary>
        List<OrbDisplayer> orbDisplayers;
        private void LoadData(EditMode mode)
        {
            switch (mode)
            {
                // Tiles sit in three rows at y 100, 300 and 500, with columns from x 87 in
                // 150-pixel steps (87, 237, 387, 537, 687, 837). The third row has five tiles, so
                // its sixth column, x 837, takes the size box at y 550 under the title drawn at
                // (837, 500). Turret, RandomVoid and ChaserVoid have no tile and are chosen only
                // with keys T, L and C.
                case EditMode.orbselect:
                    int x, y;
                    x = 87;
                    y = 100;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Player, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.EnemyOrb, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Heart, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Free, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.HealingOrb, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Reveal, x, y, creationMode));
                    x = 87;
                    y = 300;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.ShieldSpell, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.PurityShield, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.SummonSpirit, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.MirrorShield, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.LeechDestroy, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.TimeStop, x, y, creationMode));
                    x = 87;
                    y = 500;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Conversion, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.DemonicVoid, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Bomb, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.Emitter, x, y, creationMode));
                    x += 150;
                    orbDisplayers.Add(new OrbDisplayer(CreationMode.None, x, y, creationMode));
                    x += 150;
                    // This must be textBoxes[0], because ClearData reads createSize back from that
                    // index. It is prefilled with the current size and activated.
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, x, y+50));
                    textBoxes[0].SetMinMax(1, 1000);
                    textBoxes[0].SetText(createSize.ToString());
                    textBoxes[0].Activate();
                    break;
                case EditMode.oscillation:

                    // Box indexes 0..8 are fixed, because Osc_UpdateValues, the Osc_ buttons and
                    // DrawOscillation read boxes by position. Index 6 is the name, and 7 and 8 are
                    // base X and base Y.
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 300, 400));             //0
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 350, 400));             //1
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 300, 440));                //2
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 350, 440));                //3
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 300, 480));             //4
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsDouble, 350, 480));             //5
                    textBoxes.Add(new TextBox(TextBox.BoxType.RegularText, 300, 360));          //6
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 300, 560));                //7
                    textBoxes.Add(new TextBox(TextBox.BoxType.IsInt, 350, 560));                //8

                    textBoxes[0].SetMinMax(-50, 50);
                    textBoxes[1].SetMinMax(-50, 50);
                    textBoxes[2].SetMinMax(-5000, 5000);
                    textBoxes[3].SetMinMax(-5000, 5000);
                    // Start values in 0..2 become 0..2π in Osc_UpdateValues.
                    textBoxes[4].SetMinMax(0, 2);
                    textBoxes[5].SetMinMax(0, 2);
                    textBoxes[7].SetMinMax(-2000, 2000);
                    textBoxes[8].SetMinMax(-2000, 2000);

                    textBoxes[0].myName = "SpeedX";
                    textBoxes[1].myName = "SpeedY";
                    textBoxes[2].myName = "SizeX";
                    textBoxes[3].myName = "SizeY";
                    textBoxes[4].myName = "StartX";
                    textBoxes[5].myName = "StartY";
                    // Default base of 512 and 384 puts the preview orb at its Initialize position.
                    textBoxes[7].SetText("512");
                    textBoxes[8].SetText("384");


                    oscBtnAddPos = new Vector2(300, 600);
                    oscBtnDelPos = new Vector2(300, 630);
                    // Save shares Add's position. Only one of the two is visible at a time, and
                    // Delete sits 30 pixels below.
                    oscBtnSavPos = new Vector2(300, 600);

                    // Builds the initial preview entry and button state from the fresh boxes.
                    Osc_UpdateValues();
                    break;
                // On return to placement, pushes the size and mode chosen on the selection tab to
                // the control bar.
                case EditMode.gameplay:
                    controlBar.DefaultSize = createSize;
                    controlBar.SetCreationMode(creationMode, "");
                    break;
            }
        }
        private void ClearData(EditMode mode)
        {
            switch (mode)
            {
                case EditMode.orbselect:
                    orbDisplayers.Clear();
                    // Precondition: textBoxes[0] is the size box, so it is read before the list is
                    // cleared.
                    createSize = textBoxes[0].IntValue;
                    textBoxes.Clear();
                    break;
                case EditMode.oscillation:
                    // No other view's data is cleared here, so placed objects survive every
                    // switch.
                    textBoxes.Clear();
                    break;
            }
        }
        #endregion

        #region creating
        private void CreateObject()
        {
            // Clicks outside 0..ScreenWidth by 0..ScreenHeight place nothing. Positions exactly on
            // an edge are still accepted.
            if (Controls.currentMousePosition.X < 0 || Controls.currentMousePosition.X > GlobalData.ScreenWidth || Controls.currentMousePosition.Y < 0 || Controls.currentMousePosition.Y > GlobalData.ScreenHeight)
            {
                return;
            }
            // Each case preloads the object's textures, builds it at the cursor with createSize,
            // and sets revealStageRemove to 1000. It then records currReveal in revealStarts under
            // index and stores the object under index, incrementing last so both entries share one
            // key. Modes with no case, such as None, place nothing.
            switch (creationMode)
            {
                case CreationMode.EnemyOrb:
                    #region enemy orb
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "PurpleConcentration");
                    Orb enemyOrb = new Orb(Controls.currentMousePosition, OrbType.Enemy, createSize);
                    

                        SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                        enemyOrb.revealStageRemove = 1000;
                        revealStarts.Add(index, currReveal);
                        orbs.Add(index++, enemyOrb);
                    break;
                    #endregion orb
                case CreationMode.Player:
                    #region player

                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Halo");
                    Orb player = new Orb(Controls.currentMousePosition, OrbType.Player, createSize);
                        SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                        player.revealStageRemove = 1000;
                        revealStarts.Add(index, currReveal);
                        orbs.Add(index++, player);
                    break;
                    #endregion player
                case CreationMode.Free:
                    #region free
                    Orb freeEnergy = new Orb(Controls.currentMousePosition, OrbType.FreeEnergy, createSize);
                        SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                        freeEnergy.revealStageRemove = 1000;
                        // Free energy is the only orb given a speed here.
                        freeEnergy.Speed = 4;
                        revealStarts.Add(index, currReveal);
                        orbs.Add(index++, freeEnergy);
                    break;
                #endregion
                case CreationMode.Heart:
                    #region orb
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "BlastWarning");
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Heart01");
                    Orb heart = new Orb(Controls.currentMousePosition, OrbType.Heart, createSize);
                        SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                        heart.revealStageRemove = 1000;
                        // Hearts and turrets share TimeToShoot 3000 and differ only in blastSpeed:
                        // 10 here, 8 for turrets.
                        heart.TimeToShoot = 3000;
                        heart.blastSpeed = 10;
                        revealStarts.Add(index, currReveal);
                        orbs.Add(index++, heart);
                    break;
                #endregion orb
                case CreationMode.HealingOrb:
                #region healingorb
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "HealingConcentration");
                    Orb healingOrb = new Orb(Controls.currentMousePosition, OrbType.HealingOrb, createSize);
                    healingOrb.timeToHeal = 5;
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    healingOrb.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    orbs.Add(index++, healingOrb);
                    break;

                #endregion healingorb
                case CreationMode.Turret:
                    #region turret
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "TurretConcentration");
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "BlastWarning");
                    Orb turret = new Orb(Controls.currentMousePosition, OrbType.Turret, createSize);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    turret.revealStageRemove = 1000;
                    turret.TimeToShoot = 3000;
                    turret.blastSpeed = 8;
                    revealStarts.Add(index, currReveal);
                    orbs.Add(index++, turret);
                    break;
                #endregion turret
                case CreationMode.DemonicVoid:
                    #region miasma
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Leech1");
                    Leech demonicVoid = new Leech("Leech1", Controls.currentMousePosition, createSize, LeechType.Miasma, 0);
                    // The art name is stored under the key before index increments, so it matches
                    // the leech's entry.
                    leechArt.Add(index, "Leech1");
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    demonicVoid.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    leeches.Add(index++, demonicVoid);
                    break;
                #endregion miasma
                #region chaser
                case CreationMode.ChaserVoid:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Leech1");
                    // Chaser and random leeches differ from the demonic void only in LeechType and
                    // in passing 4 instead of 0 as the last argument.
                    Leech chaserVoid = new Leech("Leech1", Controls.currentMousePosition, createSize, LeechType.Chaser, 4);
                    leechArt.Add(index, "Leech1");
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    chaserVoid.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    leeches.Add(index++, chaserVoid);
                    break;
                #endregion chaser
                case CreationMode.RandomVoid:
                    #region Random
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Leech1");
                    Leech randomVoid = new Leech("Leech1", Controls.currentMousePosition, createSize, LeechType.Random, 4);
                    leechArt.Add(index, "Leech1");
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    randomVoid.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    leeches.Add(index++, randomVoid);
                    break;
                #endregion Random
                case CreationMode.Bomb:
                    #region bomb
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Bomb");
                    // Each bomb starts with its own empty list.
                    Bomb bomb = new Bomb(Controls.currentMousePosition, createSize, 20, new List<int>());
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    bomb.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    bombs.Add(index++, bomb);
                    break;
                #endregion bomb
                #region emitter
                case CreationMode.Emitter:
                    
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "EmitterRune");
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "EmitterAura");
                    EnergyEmitter emitter = new EnergyEmitter(3000, 5, createSize, 4, Controls.currentMousePosition);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    emitter.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    emitters.Add(index++, emitter);
                    break;
                #endregion emitter
                #region Lights
                case CreationMode.ShieldSpell:
                TextureManager.GetTexture(TextureManager.ContentManagers.General, "Shield");
                Spell shield = new Spell(SpellType.Shield, Controls.currentMousePosition,createSize ,false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    shield.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, shield);
                    break;
                case CreationMode.Reveal:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Reveal");
                    Spell reveal = new Spell(SpellType.Reveal, Controls.currentMousePosition, createSize,false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    reveal.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, reveal);
                    break;
                case CreationMode.PurityShield:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "ShieldAbsorb");
                    Spell purityShield = new Spell(SpellType.ShieldAbsorb, Controls.currentMousePosition, createSize,false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    purityShield.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, purityShield);
                    break;
                case CreationMode.SummonSpirit:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "SummonSpirit");
                    Spell summonSpirit = new Spell(SpellType.SummonSpirit, Controls.currentMousePosition, createSize,false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    summonSpirit.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, summonSpirit);
                    break;
                case CreationMode.MirrorShield:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "ShieldMirror");
                    Spell mirrorShield = new Spell(SpellType.ShieldMirror, Controls.currentMousePosition, createSize,false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    mirrorShield.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, mirrorShield);
                    break;
                case CreationMode.LeechDestroy:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "LeechDestroy");
                    Spell leechDestroy = new Spell(SpellType.LeechDestroy, Controls.currentMousePosition, createSize, false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    leechDestroy.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, leechDestroy);
                    break;
                case CreationMode.TimeStop:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "TimeStop");
                    Spell timeStop = new Spell(SpellType.TimeStop, Controls.currentMousePosition, createSize, false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    timeStop.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, timeStop);
                    break;
                case CreationMode.Conversion:
                    TextureManager.GetTexture(TextureManager.ContentManagers.General, "Conversion");
                    Spell conversion = new Spell(SpellType.Conversion, Controls.currentMousePosition, createSize, false);
                    SetIndex(index, (int)Controls.currentMousePosition.X, (int)Controls.currentMousePosition.Y);
                    conversion.revealStageRemove = 1000;
                    revealStarts.Add(index, currReveal);
                    spells.Add(index++, conversion);
                    break;
                 #endregion Lights
                // Selecting Art places nothing.
                case CreationMode.Art:
                    break;
            }
        }
        private void SetIndex(int newIndex, int newX, int newY)
        {
        }
        #endregion


        #region Draw
        public override void Draw(SpriteBatch sb)
        {

            switch (myEditMode)
            {

                case EditMode.gameplay:
                    DrawEditGameplay(sb);
                    break;
                case EditMode.orbselect:
                    DrawOrbSelect(sb);
                    break;
                case EditMode.oscillation:
                    DrawOscillation(sb);
                    break;
                case EditMode.art:
                    DrawArt(sb);
                    break;
                case EditMode.display:
                    DrawDisplay(sb);
                    break;
                case EditMode.levelInfo:
                    DrawLevelInfo(sb);
                    break;
                case EditMode.miranda:
                    DrawMiranda(sb);
                    break;
            }
            // Cursor art is drawn last, so it sits above every view.
            Controls.mouseArt.Draw(sb);
        }


        /// <summary>
        /// Later calls draw on top, in this order: orbs, leeches, spells, bombs, emitters, then the
        /// control bar.
        /// </summary>
        public void DrawEditGameplay(SpriteBatch sb)
        {
            foreach (Orb orb in orbs.Values)
            {
                orb.Draw(sb);
            }
            foreach (Leech l in leeches.Values)
            {
                l.Draw(sb);
            }
            foreach (Spell sp in spells.Values)
            {
                sp.Draw(sb);
            }
            foreach (Bomb b in bombs.Values)
            {
                b.Draw(sb);
            }
            foreach (EnergyEmitter em in emitters.Values)
            {
                em.Draw(sb);
            }
            controlBar.Draw(sb);
        }
        public void UpdateTabBackground()
        {
            // canSelect starts false each frame and turns true only while the cursor is over the
            // header of a tab that isn't already shown.
            Controls.mouseArt.canSelect = false;
            // Else-if chain over the six headers. With headers 150 apart and 121-pixel hit boxes,
            // at most one matches. A click here calls ChangeEditMode in the middle of the calling
            // tab's update.
            if (Controls.MouseWithin((int)hOrbsPos.X, (int)hOrbsPos.Y, (int)hOrbsPos.X + headerWidth, (int)hOrbsPos.Y + headerHeight))
            {
                if (myEditMode != EditMode.orbselect)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.orbselect);
                    }
                }
            }
            else if (Controls.MouseWithin((int)hArtPos.X, (int)hArtPos.Y, (int)hArtPos.X + headerWidth, (int)hArtPos.Y + headerHeight))
            {
                if (myEditMode != EditMode.art)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.art);
                    }
                }
            }

            else if (Controls.MouseWithin((int)hDisplayPos.X, (int)hDisplayPos.Y, (int)hDisplayPos.X + headerWidth, (int)hDisplayPos.Y + headerHeight))
            {
                if (myEditMode != EditMode.display)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.display);
                    }
                }
            }
            else if (Controls.MouseWithin((int)hLevelInfoPos.X, (int)hLevelInfoPos.Y, (int)hLevelInfoPos.X + headerWidth, (int)hLevelInfoPos.Y + headerHeight))
            {
                if (myEditMode != EditMode.levelInfo)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.levelInfo);
                    }
                }
            }
            else if (Controls.MouseWithin((int)hMirandaPos.X, (int)hMirandaPos.Y, (int)hMirandaPos.X + headerWidth, (int)hMirandaPos.Y + headerHeight))
            {
                if (myEditMode != EditMode.miranda)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.miranda);
                    }
                }
            }
            else if (Controls.MouseWithin((int)hMovementPos.X, (int)hMovementPos.Y, (int)hMovementPos.X + headerWidth, (int)hMovementPos.Y + headerHeight))
            {
                // The Movement header opens the oscillation tab.
                if (myEditMode != EditMode.oscillation)
                {
                    Controls.mouseArt.canSelect = true;
                    if (Controls.InputConfirm())
                    {
                        ChangeEditMode(EditMode.oscillation);
                    }
                }
            }
        }
        public void DrawTabBackground(SpriteBatch sb)
        {
            // Background goes first at the origin. Each header is then drawn in its active or
            // inactive texture by comparing its mode with myEditMode.
            sb.Draw(TextureManager.Texture("Editor/EditorBack").texture, Vector2.Zero, Color.White);
            if (myEditMode == EditMode.orbselect)
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderOrbsActive").texture, hOrbsPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderOrbsInactive").texture, hOrbsPos, Color.White);
            }
            if (myEditMode == EditMode.art)
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderArtActive").texture, hArtPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderArtInactive").texture, hArtPos, Color.White);
            }
            if (myEditMode == EditMode.levelInfo)
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderLevelInfoActive").texture, hLevelInfoPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderLevelInfoInactive").texture, hLevelInfoPos, Color.White);
            }
            if (myEditMode == EditMode.display)
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderDisplayActive").texture, hDisplayPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderDisplayInactive").texture, hDisplayPos, Color.White);
            }
            if (myEditMode == EditMode.miranda)
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderMirandaActive").texture, hMirandaPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderMirandaInactive").texture, hMirandaPos, Color.White);
            }
            if (myEditMode == EditMode.oscillation)
            {
                
                sb.Draw(TextureManager.Texture("Editor/HeaderMovementActive").texture, hMovementPos, Color.White);
            }
            else
            {
                sb.Draw(TextureManager.Texture("Editor/HeaderMovementInactive").texture, hMovementPos, Color.White);
            }
        }
        public void DrawOrbSelect(SpriteBatch sb)
        {
            DrawTabBackground(sb);
            for (int i = 0; i < orbDisplayers.Count; i++)
            {
                orbDisplayers[i].Draw(sb);
            }
            for (int i = 0; i < textBoxes.Count; i++)
            {
                textBoxes[i].Draw(sb);
            }
            sb.Draw(TextureManager.Texture("Editor/DefaultSizeTitle").texture, new Vector2(837, 500), Color.White);
            // Details of the tile under the cursor, or empty when no tile is hovered.
            GlobalData.DrawCenteredText(detailsString, new Vector2(512, 705));

        }
        public void DrawOscillation(SpriteBatch sb)
        {

            DrawTabBackground(sb);

            // Preview background drawn at the same offset that Osc_UpdateValues adds to the orb's
            // base.
            sb.Draw(TextureManager.Texture("Editor/NoBackground").texture, new Vector2(oscBackgroundOffsetX, oscBackgroundOffsetY), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            for (int i = 0; i < textBoxes.Count; i++)
            {
                textBoxes[i].Draw(sb);
            }

            if (osc_SaveVisisble)
            {
                // Delete and Save appear together, only for a name already stored.
                sb.Draw(TextureManager.Texture("Editor/buttonDelete").texture, oscBtnDelPos, Color.White);
                sb.Draw(TextureManager.Texture("Editor/buttonSave").texture, oscBtnSavPos, Color.White);
            }
            if (osc_AddVisible)
            {
                sb.Draw(TextureManager.Texture("Editor/buttonAdd").texture, oscBtnAddPos, Color.White);
            }
            // Names stack 30 pixels apart from y 100 at x 40; for example, the third name sits at
            // (40, 160). Text is drawn 4 pixels right and 3 pixels down inside its box.
            for (int i = 0; i < oscNames.Count; i++)
            {
                string rectNam = "Editor/OscNameInactive";
                // Highlights the stored name equal to the name box. This relies on the oscillation
                // layout, where index 6 is the name box.
                if (oscNames[i].Equals(textBoxes[6].StringValue))
                {
                    rectNam = "Editor/OscNameActive";
                }
                Vector2 pos = new Vector2(40, i * 30 + 100);
                sb.Draw(TextureManager.Texture(rectNam).texture, pos, Color.White);
                pos.X += 4;
                pos.Y += 3;
                sb.DrawString(Game1.fontSmall, oscNames[i], pos, Color.Black);
            }
            // Drawn last, so the preview orb sits above the background, boxes and name list.
            oscOrb.Draw(sb);
        }
        public void DrawArt(SpriteBatch sb)
        {
            DrawTabBackground(sb);
        }
        public void DrawDisplay(SpriteBatch sb)
        {
            DrawTabBackground(sb);
        }
        public void DrawLevelInfo(SpriteBatch sb)
        {
            DrawTabBackground(sb);
        }
        public void DrawMiranda(SpriteBatch sb)
        {
            DrawTabBackground(sb);
        }
        #endregion


        #region changing modes
        /// <summary>
        /// Returns true on every frame one of these keys is held. When several are held, the first
        /// in this order wins. Keys not listed leave the mode unchanged and return false.
        /// </summary>
        private bool CheckForChangeModeUpdates()
        {
            if (Controls.KeyDown(Keys.O))
            {
                ChangeMode(CreationMode.EnemyOrb);
                return true;
            }
            else if (Controls.KeyDown(Keys.H))
            {
                ChangeMode(CreationMode.Heart);
                return true;
            }
            else if (Controls.KeyDown(Keys.B))
            {
                ChangeMode(CreationMode.Bomb);
                return true;
            }
            else if (Controls.KeyDown(Keys.G))
            {
                ChangeMode(CreationMode.HealingOrb);
                return true;
            }
            else if (Controls.KeyDown(Keys.T))
            {
                ChangeMode(CreationMode.Turret);
                return true;
            }
            else if (Controls.KeyDown(Keys.E))
            {
                ChangeMode(CreationMode.Emitter);
                return true;
            }
            else if (Controls.KeyDown(Keys.P))
            {
                ChangeMode(CreationMode.Player);
                return true;
            }
            else if (Controls.KeyDown(Keys.R))
            {
                ChangeMode(CreationMode.Reveal);
                return true;
            }
            else if (Controls.KeyDown(Keys.S))
            {
                ChangeMode(CreationMode.ShieldSpell);
                return true;
            }
            else if (Controls.KeyDown(Keys.M))
            {
                ChangeMode(CreationMode.MirrorShield);
                return true;
            }
            else if (Controls.KeyDown(Keys.Q))
            {
                ChangeMode(CreationMode.TimeStop);
                return true;
            }
            else if (Controls.KeyDown(Keys.F))
            {
                ChangeMode(CreationMode.Free);
                return true;
            }
            else if (Controls.KeyDown(Keys.A))
            {
                ChangeMode(CreationMode.PurityShield);
                return true;
            }
            else if (Controls.KeyDown(Keys.V))
            {
                ChangeMode(CreationMode.DemonicVoid);
                return true;
            }
            
            else if (Controls.KeyDown(Keys.L))
            {
                ChangeMode(CreationMode.RandomVoid);
                return true;
            }
            else if (Controls.KeyDown(Keys.C))
            {
                ChangeMode(CreationMode.ChaserVoid);
                return true;
            }
            else if (Controls.KeyDown(Keys.W))
            {
                ChangeMode(CreationMode.SummonSpirit);
                return true;
            }
            else if (Controls.KeyDown(Keys.X))
            {
                ChangeMode(CreationMode.LeechDestroy);
                return true;
            }
            else if (Controls.KeyDown(Keys.U))
            {
                ChangeMode(CreationMode.Conversion);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps creationMode and the control bar in step, passing an empty string as the control
        /// bar's second argument.
        /// </summary>
        private void ChangeMode(CreationMode mode)
        {
            creationMode = mode;
            controlBar.SetCreationMode(mode, "");
        }
       
        #endregion

    }
}
