using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit.Screens
{
    /// <summary>
    /// Displays one of the modes in a level editor.
    /// </summary>
    class OrbDisplayer
    {
        /// <summary>
        /// Artwork at (5,5) filling the 90x90 block ends at (95,95), inside the 100x100 area the
        /// editor tests for mouse hover over each orb.
        /// </summary>
        static Vector2 orbArtOffset = new Vector2(5, 5); //The offset from the base position to draw the orb artwork at.
        /// <summary>
        /// X of 50 is the middle of that 100-pixel-wide area, since the name and shortcut are drawn
        /// centred on this point.
        /// </summary>
        static Vector2 nameOffset = new Vector2(50, 115); //The offset from the base position to draw the name at.
        static Vector2 shortcutOffset = new Vector2(50, 137); //The offset from the base position to draw the shortcut key at.
        private const String inactiveBack = "Editor/Mode_Inactive"; //The image of an inactive orb.
        private const String activeBack = "Editor/Mode_Active"; //The image of the selected orb.

        private PublicEditScreen.CreationMode myMode; //The mode that this orb selects.
        private String name; //The name of the mode.  Displayed under the orb.
        private String details; //Details for the orb.  Displayed when mouse hovers over it.
        /// <summary>
        /// Only drawn as a label. The keys that actually select modes are read by the editor
        /// screen.
        /// </summary>
        private String shortcut; //Keyboard shortcut that selects this orb.
        private String imageName; //The image drawn in the artwork position.
        private bool active; //Whether or not this is the currently selected mode.
        private Vector2 basePosition; //The position of the top left of this orb.
        /// <summary>
        /// Stays 1 when there is no artwork. Otherwise the constructor sets it to targetOrbSize
        /// over the larger of the source rectangle's Bottom and Right. A 180x120 rectangle at the
        /// origin gives 90 / 180 = 0.5 and draws as 90x60. A rectangle not starting at the origin
        /// is measured by its far edges, not its size. A zero maximum gives an infinite float scale
        /// rather than an exception.
        /// </summary>
        private float currentTextureScale = 1; //The scale factor of the orb artwork.
        private float targetOrbSize = 90; //The target size of the orb art.  We want all orb art in the editor to be in a 90x90 block.
        #region Accessors
        /// <summary>
        /// Must be refreshed through CheckActivity whenever the editor's mode changes, or the
        /// highlighted backing goes stale.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        public String Details
        {
            get { return details; }
        }
        public Vector2 BasePosition
        {
            get { return basePosition; }
        }
        public PublicEditScreen.CreationMode MyMode
        {
            get { return myMode; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a displayer for a certain mode.  Sets up all the visual data.
        /// </summary>
        /// <param name="createMode">The mode that this displayer represents.</param>
        /// <param name="x">The X position of this displayer.</param>
        /// <param name="y">The Y position of this displayer.</param>
        /// <param name="currentMode">Whether or not this is the currently selected displayer.</param>
        public OrbDisplayer(PublicEditScreen.CreationMode createMode, int x, int y,
            PublicEditScreen.CreationMode currentMode)
        {
            myMode = createMode;
            basePosition = new Vector2(x, y);
            active = (createMode == currentMode);

            // Every mode passed in needs a case here. An unhandled mode such as Art leaves
            // imageName null, and the Length check after the switch then throws. None uses an
            // empty name instead, so it still gets a backing and a label but no artwork.
            switch (createMode)
            {
                case PublicEditScreen.CreationMode.Player:
                    name = "Player";
                    details = "Miranda's Holy Orb.  Only one may be placed per level, and only at depth 0.";
                    shortcut = "P";
                    imageName = "Halo";
                    break;
                case PublicEditScreen.CreationMode.EnemyOrb:
                    name = "Demonic";
                    details = "A non-vital concentration of demonic energy.";
                    shortcut = "E";
                    imageName = "PurpleConcentration";
                    break;
                case PublicEditScreen.CreationMode.Heart:
                    name = "Heart";
                    details = "The core of a demon's power.  At least one must be included.\nA level ends when all hearts are destroyed.";
                    shortcut = "H";
                    imageName = "Heart01";
                    break;
                case PublicEditScreen.CreationMode.Free:
                    name = "Free";
                    details = "Energy not connected to anything.  Safe to touch.";
                    shortcut = "F"; 
                    imageName = "YellowConcentration";
                    break;
                case PublicEditScreen.CreationMode.HealingOrb:
                    name = "Growth";
                    details = "When damaged, they repair themselves.\nA fully drained Growth will give 3x the energy of a similar sized orb.";
                    shortcut = "G";
                    imageName = "HealingConcentration";
                    break;
                case PublicEditScreen.CreationMode.Bomb:
                    name = "Bomb";
                    details = "An orb that explodes after a set amount of time,\nhalving the size of the player orb if it is not shielded.";
                    shortcut = "B";
                    imageName = "Bomb";
                    break;
                case PublicEditScreen.CreationMode.Reveal:
                    name = "Reveal";
                    details = "A spell that shows you the secrets hidden beneath the surface.";
                    shortcut = "R";
                    // Reveal, Shield and Conversion reuse their display name as the texture name,
                    // so changing the label changes the texture looked up.
                    imageName = name;
                    break;
                case PublicEditScreen.CreationMode.ShieldSpell:
                    name = "Shield";
                    details = "A spell that protects Miranda from all damage.";
                    shortcut = "S";
                    imageName = name;
                    break;
                case PublicEditScreen.CreationMode.PurityShield:
                    name = "Purity";
                    details = "A stronger shield spell that also allows Miranda to absorb from larger orbs.";
                    shortcut = "P";
                    imageName = "ShieldAbsorb";
                    break;
                case PublicEditScreen.CreationMode.SummonSpirit:
                    name = "Summon";
                    details = "Summons a spirit to destroy the largest enemy orb.";
                    shortcut = "S";
                    imageName = "SummonSpirit";
                    break;
                case PublicEditScreen.CreationMode.MirrorShield:
                    name = "Reflection";
                    details = "Bounces energy blasts towards the largest enemy orb.";
                    shortcut = "M";
                    imageName = "ShieldMirror";
                    break;
                case PublicEditScreen.CreationMode.LeechDestroy:
                    name = "Release";
                    details = "Imbues your holy orb with the power to destroy voids.";
                    shortcut = "L";
                    imageName = "LeechDestroy";
                    break;
                case PublicEditScreen.CreationMode.TimeStop:
                    name = "B. Light";
                    details = "A flash of holy light blinds the enemies, stopping them in their tracks.";
                    shortcut = "Q";
                    imageName = "TimeStop";
                    break;
                case PublicEditScreen.CreationMode.Conversion:
                    name = "Conversion";
                    details = "A powerful spell that converts enemy orbs to free energy and demolishes voids.";
                    shortcut = "C";
                    imageName = name;
                    break;
                case PublicEditScreen.CreationMode.DemonicVoid:
                    name = "Void";
                    details = "Absorbs your energy and never releases it.";
                    shortcut = "V";
                    imageName = "Leech1";
                    break;
                case PublicEditScreen.CreationMode.RandomVoid:
                    name = "Random Void";
                    details = "Absorbs your energy and never releases it.  Wanders at random.";
                    shortcut = "L";
                    imageName = "Leech1";
                    break;
                case PublicEditScreen.CreationMode.ChaserVoid:
                    name = "Chaser Void";
                    details = "Absorbs your energy and never releases it.  Chases Miranda.";
                    shortcut = "C";
                    imageName = "Leech1";
                    break;
                case PublicEditScreen.CreationMode.Turret:
                    name = "Turret";
                    details = "Fires energy blasts at Miranda.";
                    shortcut = "T";
                    imageName = "TurretConcentration";
                    break;
                case PublicEditScreen.CreationMode.Emitter:
                    name = "Life Rune";
                    details = "An ancient rune that pours out energy.";
                    shortcut = "E";
                    imageName = "EmitterRune";
                    break;
                case PublicEditScreen.CreationMode.None:
                    name = "Nothing";
                    details = "If you don't want something to appear when you click, choose this.";
                    shortcut = "N";
                    imageName = "";
                    break;
            }

            //Scale the artwork to the targeted size.
            if (imageName.Length > 0)
                currentTextureScale = targetOrbSize / Math.Max(TextureManager.Texture(imageName).rectangle.Bottom,
                    TextureManager.Texture(imageName).rectangle.Right);
        }

        /// <summary>
        /// Updates whether or not this displayer is currently selected.
        /// </summary>
        /// <param name="currentMode">The mode that is currently selected in the editor.</param>
        public void CheckActivity(PublicEditScreen.CreationMode currentMode)
        {
            // Run on every displayer after a selection change, so at most one of them, the one
            // matching the editor's mode, shows the active backing.
            active = (myMode == currentMode);
        }

        /// <summary>
        /// Draws all graphics required on this mode.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            //This mode is currently selected.
            if (active)
            {
                // The backing is drawn before the artwork and labels so they sit on top of it. The
                // artwork uses its source rectangle, a zero origin and currentTextureScale, so it
                // grows right and down from basePosition plus orbArtOffset.
                sb.Draw(TextureManager.Texture(activeBack).texture,
                    basePosition, Color.White);
            }
            //This mode is not currently selected.
            else
            {
                sb.Draw(TextureManager.Texture(inactiveBack).texture,
                    basePosition, Color.White);
            }

            //Draw the artwork if needed.
            if (imageName.Length > 0)
            {
                //Draw the orb artwork.
                sb.Draw(TextureManager.Texture(imageName).texture,
                    basePosition + orbArtOffset, TextureManager.Texture(imageName).rectangle,
                    Color.White, 0f, Vector2.Zero, currentTextureScale, SpriteEffects.None, 0f);
            }

            //Draw the name of this mode.
            GlobalData.DrawCenteredText(name, basePosition + nameOffset, Color.White);
            //Draw the keyboard shortcut for this mode.
            GlobalData.DrawCenteredTextSmall(shortcut, basePosition + shortcutOffset, Color.White);
        }
        #endregion
    }
}
