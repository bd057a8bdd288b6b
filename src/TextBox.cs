/*
 * A mouse-and-keyboard entry box for an editor screen. It keeps typed characters in a
 * StringBuilder with a cursor index, and for the integer and decimal kinds it parses that text
 * into a clamped number. Each frame, Update uses a confirm click to decide whether the box is
 * active, turns pressed keys into edits through CheckKey and the small helpers, and reparses
 * through GetNewValue when any helper flagged a change. Draw renders the box, the cursor, the
 * right-aligned text and, when the parsed value differs from the text, the value actually used in
 * red. SetMinMax must be called before typing, because min and max start at zero and would clamp
 * every parsed number to zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
	public class TextBox
	{	
		StringBuilder myText;
		Vector2 position;
		/// <summary>
		/// Index into myText from 0 up to its length; typed characters are inserted before it and
		/// Draw measures from it.
		/// </summary>
		int cursorPosition;
		BoxType myBoxType;
		/// <summary>
		/// Set by the editing helpers and cleared by GetNewValue, while the public ValueChanged is
		/// true only during a frame in which Update reparsed.
		/// </summary>
		bool valueChanged;
		int intValue;
		float floatValue;
		float min, max;
		/// <summary>
		/// True when the number in use differs from the text: it was clamped, the text failed to
		/// parse, or a decimal box is empty.
		/// </summary>
		bool valueNotMatching;
		
		public bool Active { get { return active; } }
		public int IntValue { get { return intValue; } }
		public float FloatValue { get { return floatValue; } }
		public string StringValue { get { return myText.ToString(); } }
		
		bool active;
		public bool ValueChanged;
		public string myName = "";
		public enum BoxType
		{
			IsInt,
			IsDouble,
			FileLocation,
			RegularText
		}
		
		/// <summary>
		/// Reparses at once and puts the cursor at the end. maxWidth is not checked here, so text
		/// longer than the cap is kept and AddText refuses input until the text is shortened;
		/// ValueChanged is not raised.
		/// </summary>
		public void SetText(string myNewText)
		{
			myText.Clear();
			myText.Append(myNewText);
			GetNewValue();
			cursorPosition = myNewText.Length;
		}
		
		/// <summary>
		/// Character cap checked by AddText; the constructor always replaces the -1.
		/// </summary>
		int maxWidth = -1;
		
		/// <summary>
		/// Added below the text position so the red fallback value appears 30 pixels under the
		/// typed text.
		/// </summary>
		static Vector2 ActualValueOffset = new Vector2(0,30);
		
		static Vector2 TextOffset = new Vector2(43,7.5f);
		static Vector2 CursorBase = new Vector2(42,1);
		
		public TextBox(BoxType type, float X, float Y)
		{
			position = new Vector2(X,Y);
			myText = new StringBuilder();
			myBoxType = type;
			
			//Maximum amount of characters.
			if(type == BoxType.IsInt)
				maxWidth = 4;//-1000 -> 1000
			else if(type == BoxType.IsDouble)
				maxWidth = 6;//-100.00 -> 100.00;
			else
				maxWidth = int.MaxValue;
		}
		
		public void Activate()
		{
			active = true;
		}
		
		public void Inactivate()
		{
			active = false;
		}
		
		public void Update(GameTime gametime)
		{
			ValueChanged = false;
			// On a confirm input the box becomes active only if the mouse lies inside the
			// NumberBox texture's rectangle placed at position, so clicking elsewhere deactivates
			// it; without a confirm, active is unchanged.
			if(Controls.InputConfirm())
			{
				if(Controls.MouseWithin((int)position.X,
				                        (int)position.Y,
				                        (int)position.X + TextureManager.Texture("Editor/NumberBox").rectangle.Width,
				                        (int)position.Y + TextureManager.Texture("Editor/NumberBox").rectangle.Height))
				{
					active = true;
				}
				else
					active = false;
			}
			if(active)
			{
				//Letters and numbers
				List<Keys> pressed = Controls.GetPressedKeys();
				// Shift is read once per frame and applies to every letter pressed in that frame.
				bool shiftPressed = Controls.KeyDown(Keys.LeftShift) || Controls.KeyDown(Keys.RightShift);
				// Keys are handled in list order, and each insertion advances the cursor, so two
				// keys in one frame land in that order.
				for(int i = 0; i < pressed.Count; i++)
				{
					CheckKey(pressed[i], shiftPressed);
				}
				
				// Parsing happens once per frame, after all keys have been applied.
				if(valueChanged)
				{
					ValueChanged = true;
					GetNewValue();
				}
			}
			
		}
		/// <summary>
		/// Only the two numeric kinds are parsed; for text kinds IntValue and FloatValue keep
		/// whatever they held before.
		/// </summary>
		void GetNewValue()
		{
			valueChanged = false;
			valueNotMatching = false;
			switch(myBoxType)
			{
				case BoxType.IsInt:
					try
					{
						
						// Empty int text counts as 0 without a flag, although it is still clamped
						// afterwards.
						if(myText.Length == 0)
							intValue = 0;
						else
							intValue = Convert.ToInt32(myText.ToString());
						// min and max are truncated to ints, so with min 0 and max 10 the text
						// "25" becomes 10 and is flagged.
						if(intValue < (int)min)
						{
							intValue = (int)min;
							valueNotMatching = true;
						}
						else if(intValue > (int)max)
						{
							intValue = (int)max;
							valueNotMatching = true;
						}
					}
					catch
					{
						// The fallback of 50 is not clamped, so it can lie outside min and max.
						intValue = 50;
						valueNotMatching = true;
					}
					break;
				case BoxType.IsDouble:
					try
					{
						// Unlike the int case, an empty decimal box is flagged as well as set to
						// 0, and it is then still clamped (with min 1 it becomes 1).
						if(myText.Length == 0)
						{
							floatValue = 0;
							valueNotMatching = true;
						}
						else
							floatValue = (float)Convert.ToDouble(myText.ToString(), CultureInfo.InvariantCulture);
						if(floatValue < min)
						{
							floatValue = min;
							valueNotMatching = true;
						}
						else if(floatValue > max)
						{
							floatValue = max;
							valueNotMatching = true;
						}
					}
					catch
					{
						floatValue = 50;
						valueNotMatching = true;
					}
					break;
			}
		}
		/// <summary>
		/// Maps one key to an edit: digits and '-' are accepted for every kind, '.' for every kind
		/// except IsInt, and space and letters only for the two text kinds, with shift choosing
		/// upper case; unlisted keys are ignored.
		/// </summary>
		void CheckKey(Keys pressed, bool shiftPressed)
		{	
			switch(pressed)
			{
				case Keys.D1:
				case Keys.NumPad1:
					AddText("1");
					break;
				case Keys.D2:
				case Keys.NumPad2:
					AddText("2");
					break;
				case Keys.D3:
				case Keys.NumPad3:
					AddText("3");
					break;
				case Keys.D4:
				case Keys.NumPad4:
					AddText("4");
					break;
				case Keys.D5:
				case Keys.NumPad5:
					AddText("5");
					break;
				case Keys.D6:
				case Keys.NumPad6:
					AddText("6");
					break;
				case Keys.D7:
				case Keys.NumPad7:
					AddText("7");
					break;
				case Keys.D8:
				case Keys.NumPad8:
					AddText("8");
					break;
				case Keys.D9:
				case Keys.NumPad9:
					AddText("9");
					break;
				case Keys.D0:
				case Keys.NumPad0:
					AddText("0");
					break;
				case Keys.Back:
					BackSpace();
					break;
				case Keys.Delete:
					Delete();
					break;
				case Keys.Right:
					MoveRight();
					break;
				case Keys.Left:
					MoveLeft();
					break;
				case Keys.Decimal:
				case Keys.OemPeriod:
					if(myBoxType != BoxType.IsInt)
						AddText(".");
					break;
				case Keys.Subtract:
				// A minus sign may be inserted at any position; GetNewValue decides afterwards
				// whether the text parses.
				case Keys.OemMinus:
					AddText("-");	
					break;
				case Keys.Space:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
						AddText(" ");
					break;
				case Keys.A:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("A");
						else
							AddText("a");
					}
					break;
				case Keys.B:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("B");
						else
							AddText("b");
					}
					break;
				case Keys.C:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("C");
						else
							AddText("c");
					}
					break;
				case Keys.D:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("D");
						else
							AddText("d");
					}
					break;
				case Keys.E:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("E");
						else
							AddText("e");
					}
					break;
				case Keys.F:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("F");
						else
							AddText("f");
					}
					break;
				case Keys.G:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("G");
						else
							AddText("g");
					}
					break;
				case Keys.H:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("H");
						else
							AddText("h");
					}
					break;
				case Keys.I:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("I");
						else
							AddText("i");
					}
					break;
				case Keys.J:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("J");
						else
							AddText("j");
					}
					break;
				case Keys.K:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("K");
						else
							AddText("k");
					}
					break;
				case Keys.L:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("L");
						else
							AddText("l");
					}
					break;
				case Keys.M:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("M");
						else
							AddText("m");
					}
					break;
				case Keys.N:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("N");
						else
							AddText("n");
					}
					break;
				case Keys.O:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("O");
						else
							AddText("o");
					}
					break;
				case Keys.P:	
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("P");
						else
							AddText("p");
					}
					break;
				case Keys.Q:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("Q");
						else
							AddText("q");
					}
					break;
				case Keys.R:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("R");
						else
							AddText("r");
					}
					break;
				case Keys.S:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("S");
						else
							AddText("s");
					}
					break;
				case Keys.T:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("T");
						else
							AddText("t");
					}
					break;
				case Keys.U:	
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("U");
						else
							AddText("u");
					}
					break;
				case Keys.V:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("V");
						else
							AddText("v");
					}
					break;
				case Keys.W:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("W");
						else
							AddText("w");
					}
					break;
				case Keys.X:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("X");
						else
							AddText("x");
					}
					break;
				case Keys.Y:
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("Y");
						else
							AddText("y");
					}
					break;
				case Keys.Z:			
					if(myBoxType == BoxType.RegularText || myBoxType == BoxType.FileLocation)
					{
						if(shiftPressed)
							AddText("Z");
						else
							AddText("z");
					}
					break;
			}
		}
		
		/// <summary>
		/// Refuses input once the text has reached maxWidth. The cursor moves by one because every
		/// caller passes a single character.
		/// </summary>
		void AddText(string toAdd)
		{
			if(myText.Length >= maxWidth)
				return;
			
			myText.Insert(cursorPosition,toAdd);
			cursorPosition ++;
			valueChanged = true;
		}
		void MoveLeft()
		{
			if(cursorPosition > 0)
				cursorPosition --;
		}
		void MoveRight()
		{
			if(cursorPosition < myText.Length)
				cursorPosition++;
		}
		/// <summary>
		/// Removes the character left of the cursor. It marks a change even when the cursor is at 0
		/// and nothing was removed, which still triggers a reparse.
		/// </summary>
		void BackSpace()
		{
			if(cursorPosition > 0)
			{
				myText.Remove(cursorPosition-1,1);
				cursorPosition--;
				if(cursorPosition < 0)
					cursorPosition = 0;
			}
			valueChanged = true;
		}
		/// <summary>
		/// Bounds used by GetNewValue on the next reparse; text already present is not reparsed
		/// here.
		/// </summary>
		public void SetMinMax(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
		/// <summary>
		/// Removes the character right of the cursor, leaving the cursor where it is.
		/// </summary>
		void Delete()
		{
			if(cursorPosition < myText.Length)
				myText.Remove(cursorPosition,1);
			
			valueChanged = true;
		}
		public void Draw(SpriteBatch sb)
		{
			sb.Draw(TextureManager.Texture("Editor/NumberBox").texture,position,Color.White);
			if(active)
			{
				// The text is drawn right-aligned, so the cursor is placed by measuring the
				// characters to its right and shifting left by that width. With the cursor at the
				// end the substring is empty and the cursor sits at CursorBase.
				string cursorText = myText.ToString().Substring(cursorPosition);
				Vector2 cursorOffset = Game1.fontSmall.MeasureString(cursorText);
				// Only the horizontal shift is used; the cursor stays at CursorBase's height
				// whatever the text height.
				cursorOffset.Y = 0;
				sb.Draw(TextureManager.Texture("Editor/TextCursor").texture,position + CursorBase-cursorOffset,Color.White);
			}
			GlobalData.DrawRightText(myText.ToString(),position+TextOffset,Color.Black);
			
			// Shows the value actually in use, for the numeric kinds only, so the user can see a
			// clamp or a parse fallback.
			if(valueNotMatching)
			{
				if(myBoxType == BoxType.IsInt)
					GlobalData.DrawRightText(intValue.ToString(),position + TextOffset + ActualValueOffset,Color.Red);
				else if (myBoxType == BoxType.IsDouble)
					GlobalData.DrawRightText(floatValue.ToString(),position + TextOffset + ActualValueOffset,Color.Red);
			}
		}
	}
}
