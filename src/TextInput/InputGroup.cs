/*
 * Runs a one-line text field on a MonoGame/XNA screen: a prompt, an arrow while the field is
 * active, and the typed answer beside it. The owner calls Update each frame. Update polls the held
 * keys through Controls.GetDownKeys, compares them with the previous frame's set, and passes only
 * newly pressed keys to UseKey. UseKey appends a mapped character, or removes the last one on
 * Backspace. The two key maps are static and shared by every instance, and the first constructor
 * call builds them. GetAnswer returns the text typed so far.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Siphon_Spirit.TextInput
{
    public class InputGroup
    {
        public static int height = 30;
        public static int width = 350;


        /// <summary>
        /// Horizontal offsets, in unscaled pixels from topLeft, where Draw places the arrow and the
        /// typed text; the prompt starts at topLeft itself.
        /// </summary>
        private static int arrowX = 150;
        private static int inputX = 175;
        
        private bool isActive;
        private bool shiftActive;
        
        /// <summary>
        /// When false, Update ignores keys even while the field is active. The key snapshots then
        /// stay frozen, so the first Update after re-enabling compares against the set captured
        /// before the pause.
        /// </summary>
        public bool AllowInput = true;

        private string message;
        private string input;

        /// <summary>
        /// Stays false until the first Update that reads keys. That call only records the held
        /// keys, so a key already down when the field became active is not typed.
        /// </summary>
        private bool started;
        
        
        /// <summary>
        /// Both maps are built together by InitializeKeymap, so the constructors test only keyMap
        /// for null.
        /// </summary>
        private static Dictionary<Keys, string> keyMap = null;
        private static Dictionary<Keys, string> keyMapShift = null;
        

        /// <summary>
        /// Snapshots of the held keys from the previous and the current Update. currKeys starts as
        /// a one-element array holding Keys.None, so the first comparison has something to iterate.
        /// </summary>
        private Keys[] lastKeys;
        private Keys[] currKeys;
        private Vector2 topLeft = new Vector2();
     
        /// <summary>
        /// Starts with an empty answer.
        /// </summary>
        public InputGroup(string message, Vector2 topLeft)
        {
            this.message = message;
            if (keyMap == null)
            {
                InitializeKeymap();
            }
            this.input = "";

            this.topLeft = topLeft;

            currKeys = new Keys[1];
        }

        /// <summary>
        /// Starts with the given text as the answer; Backspace can edit it like typed text.
        /// </summary>
        public InputGroup(string message, string input, Vector2 topLeft)
        {
            this.message = message;

            if (keyMap == null)
            {
                InitializeKeymap();
            }

            this.topLeft = topLeft;
            currKeys = new Keys[1];

            this.input = input;
        }

        public void Inactivate()
        {
            isActive = false;
        }

        public void Activate()
        {
            isActive = true;
        }

        /// <summary>
        /// Only edge-triggered presses are typed. If A was held last frame and A and B are held
        /// now, only B reaches UseKey. Holding a key gives a single character, with no auto-repeat.
        /// </summary>
        public void Update()
        {
            if (isActive && AllowInput)
            {
                lastKeys = currKeys;
                currKeys = Controls.GetDownKeys();
                if (!started)
                {
                    started = true;
                    return;
                }

                bool kFound = false;

                // Shift is worked out from the whole current set before any key is used. So Shift
                // and A pressed in the same frame still give "A".
                shiftActive = false;
                foreach (Keys key in currKeys)
                {
                    if (key == Keys.LeftShift || key == Keys.RightShift)
                    {
                        shiftActive = true;
                    }
                }

                // The Shift keys themselves also reach UseKey but are in neither map, so they add
                // nothing. When several keys are new in one frame, they are applied in the order
                // GetDownKeys returns them.
                foreach (Keys key in currKeys)
                {
                    kFound = false;
                    foreach (Keys key2 in lastKeys)
                    {
                        if (key == key2)
                        {
                            kFound = true;
                        }
                    }

                    if (!kFound)
                    {
                        UseKey(key);
                    }
                }
            }
        }

        private void UseKey(Keys key)
        {
            // Only keyMap is checked. keyMapShift holds exactly the same keys, so indexing it here
            // cannot miss.
            if (keyMap.ContainsKey(key))
            {
                
                if (shiftActive)
                {
                    input += keyMapShift[key];
                }
                else
                {
                    input += keyMap[key];
                }
            }
            else if (key == Keys.Back)
            {
                // Backspace on empty text does nothing. No maximum length is enforced when
                // appending.
                if (input.Length > 0)
                {
                    input = input.Substring(0, input.Length - 1);
                }
            }
        }

        /// <summary>
        /// All three strings are drawn in black at 0.33 scale on the row at topLeft.Y. The arrow
        /// appears only while the field is active.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            sb.DrawString(Game1.font, message, topLeft, Color.Black, 0f, Vector2.Zero, 0.33f, SpriteEffects.None, 0f);
            if (isActive)
            {
                sb.DrawString(Game1.font, "--->", new Vector2(topLeft.X + arrowX, topLeft.Y), Color.Black, 0f, Vector2.Zero, 0.33f, SpriteEffects.None, 0f);
            }
            sb.DrawString(Game1.font, input, new Vector2(topLeft.X + inputX, topLeft.Y), Color.Black, 0f, Vector2.Zero, 0.33f, SpriteEffects.None, 0f);
        }

        public bool IsActive()
        {
            return isActive;
        }

        public string GetAnswer()
        {
            return input;
        }

        /// <summary>
        /// Both maps hold the same 53 keys. Shift gives upper-case letters and the symbols above
        /// the top-row digits and punctuation keys on a US layout. Numpad digits, Space and Decimal
        /// are the same in both maps.
        /// </summary>
        private void InitializeKeymap()
        {
            keyMap = new Dictionary<Keys, string>();
            keyMap.Add(Keys.A, "a");
            keyMap.Add(Keys.B, "b");
            keyMap.Add(Keys.C, "c");
            keyMap.Add(Keys.D, "d");
            keyMap.Add(Keys.E, "e");
            keyMap.Add(Keys.F, "f");
            keyMap.Add(Keys.G, "g");
            keyMap.Add(Keys.H, "h");
            keyMap.Add(Keys.I, "i");
            keyMap.Add(Keys.J, "j");
            keyMap.Add(Keys.K, "k");
            keyMap.Add(Keys.L, "l");
            keyMap.Add(Keys.M, "m");
            keyMap.Add(Keys.N, "n");
            keyMap.Add(Keys.O, "o");
            keyMap.Add(Keys.P, "p");
            keyMap.Add(Keys.Q, "q");
            keyMap.Add(Keys.R, "r");
            keyMap.Add(Keys.S, "s");
            keyMap.Add(Keys.T, "t");
            keyMap.Add(Keys.U, "u");
            keyMap.Add(Keys.V, "v");
            keyMap.Add(Keys.W, "w");
            keyMap.Add(Keys.X, "x");
            keyMap.Add(Keys.Y, "y");
            keyMap.Add(Keys.Z, "z");
            keyMap.Add(Keys.NumPad0, "0");
            keyMap.Add(Keys.NumPad1, "1");
            keyMap.Add(Keys.NumPad2, "2");
            keyMap.Add(Keys.NumPad3, "3");
            keyMap.Add(Keys.NumPad4, "4");
            keyMap.Add(Keys.NumPad5, "5");
            keyMap.Add(Keys.NumPad6, "6");
            keyMap.Add(Keys.NumPad7, "7");
            keyMap.Add(Keys.NumPad8, "8");
            keyMap.Add(Keys.NumPad9, "9");
            keyMap.Add(Keys.D0, "0");
            keyMap.Add(Keys.D1, "1");
            keyMap.Add(Keys.D2, "2");
            keyMap.Add(Keys.D3, "3");
            keyMap.Add(Keys.D4, "4");
            keyMap.Add(Keys.D5, "5");
            keyMap.Add(Keys.D6, "6");
            keyMap.Add(Keys.D7, "7");
            keyMap.Add(Keys.D8, "8");
            keyMap.Add(Keys.D9, "9");
            keyMap.Add(Keys.Space, " ");
            keyMap.Add(Keys.OemMinus, "-");
            keyMap.Add(Keys.Decimal, ".");
            keyMap.Add(Keys.OemPeriod, ".");
            keyMap.Add(Keys.OemQuestion, "/");
            keyMap.Add(Keys.OemComma, ",");
            keyMap.Add(Keys.OemPlus, "=");

            keyMapShift = new Dictionary<Keys, string>();
            keyMapShift.Add(Keys.A, "A");
            keyMapShift.Add(Keys.B, "B");
            keyMapShift.Add(Keys.C, "C");
            keyMapShift.Add(Keys.D, "D");
            keyMapShift.Add(Keys.E, "E");
            keyMapShift.Add(Keys.F, "F");
            keyMapShift.Add(Keys.G, "G");
            keyMapShift.Add(Keys.H, "H");
            keyMapShift.Add(Keys.I, "I");
            keyMapShift.Add(Keys.J, "J");
            keyMapShift.Add(Keys.K, "K");
            keyMapShift.Add(Keys.L, "L");
            keyMapShift.Add(Keys.M, "M");
            keyMapShift.Add(Keys.N, "N");
            keyMapShift.Add(Keys.O, "O");
            keyMapShift.Add(Keys.P, "P");
            keyMapShift.Add(Keys.Q, "Q");
            keyMapShift.Add(Keys.R, "R");
            keyMapShift.Add(Keys.S, "S");
            keyMapShift.Add(Keys.T, "T");
            keyMapShift.Add(Keys.U, "U");
            keyMapShift.Add(Keys.V, "V");
            keyMapShift.Add(Keys.W, "W");
            keyMapShift.Add(Keys.X, "X");
            keyMapShift.Add(Keys.Y, "Y");
            keyMapShift.Add(Keys.Z, "Z");
            keyMapShift.Add(Keys.NumPad0, "0");
            keyMapShift.Add(Keys.NumPad1, "1");
            keyMapShift.Add(Keys.NumPad2, "2");
            keyMapShift.Add(Keys.NumPad3, "3");
            keyMapShift.Add(Keys.NumPad4, "4");
            keyMapShift.Add(Keys.NumPad5, "5");
            keyMapShift.Add(Keys.NumPad6, "6");
            keyMapShift.Add(Keys.NumPad7, "7");
            keyMapShift.Add(Keys.NumPad8, "8");
            keyMapShift.Add(Keys.NumPad9, "9");
            keyMapShift.Add(Keys.D0, ")");
            keyMapShift.Add(Keys.D1, "!");
            keyMapShift.Add(Keys.D2, "@");
            keyMapShift.Add(Keys.D3, "#");
            keyMapShift.Add(Keys.D4, "$");
            keyMapShift.Add(Keys.D5, "%");
            keyMapShift.Add(Keys.D6, "^");
            keyMapShift.Add(Keys.D7, "&");
            keyMapShift.Add(Keys.D8, "*");
            keyMapShift.Add(Keys.D9, "(");
            keyMapShift.Add(Keys.Space, " ");
            keyMapShift.Add(Keys.OemMinus, "_");
            keyMapShift.Add(Keys.Decimal, ".");
            keyMapShift.Add(Keys.OemPeriod, ">");
            keyMapShift.Add(Keys.OemComma, "<");
            keyMapShift.Add(Keys.OemQuestion, "?");
            keyMapShift.Add(Keys.OemPlus, "+");
        }
    }
}
