/*
 * Polls keyboard, mouse and the first gamepad and answers input queries from stored previous and
 * current states. UpdateMouse must run once per frame before any query: it moves current states
 * into the previous slots and reads new ones, which is what lets edge checks such as KeyPressed
 * and InputConfirm fire only on the frame a button goes down. The cursor lives in
 * currentMousePosition, read from the mouse or moved by the sticks depending on
 * currentControlType, and every hit test uses it. The Input* queries return false while the window
 * is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit {
    public class Controls {
        /// <summary>
        /// XInput_DualStick and XInput_Triggers move the cursor from gamepad input in UpdateMouse;
        /// any other non-Mouse value leaves the cursor and the gamepad state untouched.
        /// </summary>
        public enum ControlTypes { Mouse, XInput_DualStick, XInput_Triggers, XInput_Dodger };
        //prev and current keyboard and mouse states
        private static KeyboardState prevKeyboard, currKeyboard;
        public static MouseArt mouseArt;
        public static MouseState previousMouseState = new MouseState();
        public static MouseState currentMouseState = new MouseState();
        public static Vector2 currentMousePosition, previousMousePosition;
        public static GamePadState previousGamePadState, currentGamePadState;
        /// <summary>
        /// With fullscreen on, this switches SetMouse and UpdateMouse to map between back-buffer
        /// pixels and logical screen coordinates.
        /// </summary>
        public static bool stylus = false;
        public static ControlTypes currentControlType = ControlTypes.Mouse;

        /// <summary>
        /// The mouse state is refreshed only in Mouse mode, so in the gamepad modes both mouse
        /// states are equal and only the A button can confirm.
        /// </summary>
        public static bool InputConfirm() {
            bool isPressed = false;
            bool gamePadPressed = false;
            if(currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released) isPressed = true;
            if (currentGamePadState.IsConnected) {
                if(currentGamePadState.IsButtonDown(Buttons.A) && previousGamePadState.IsButtonUp(Buttons.A)) gamePadPressed = true;
            }
            if (Game1.Instance.IsActive) {
                return isPressed || gamePadPressed;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Escape here also satisfies InputPause on the same frame, so a screen that checks both
        /// sees both.
        /// </summary>
        public static bool InputBack() {
            bool isPressed = false;
            bool gamePadPressed = false;
            if (currKeyboard.IsKeyDown(Keys.Escape) && prevKeyboard.IsKeyUp(Keys.Escape)) isPressed = true;
            if (currentGamePadState.IsConnected) {
                if (currentGamePadState.IsButtonDown(Buttons.B) && previousGamePadState.IsButtonUp(Buttons.B)) gamePadPressed = true;
            }
            if (Game1.Instance.IsActive) {
                return isPressed || gamePadPressed;
            } else {
                return false;
            }
        }

        public static bool InputPause() {
            bool isPressed = false;
            bool gamePadPressed = false;
            if (KeyPressed(Keys.Escape)) isPressed = true;
            if (currentGamePadState.IsConnected) {
                if (currentGamePadState.IsButtonDown(Buttons.Start) && previousGamePadState.IsButtonUp(Buttons.Start)) gamePadPressed = true;
            }
            if (Game1.Instance.IsActive) {
                return isPressed || gamePadPressed;
            } else {
                return false;
            }
        }

        /// <summary>
        /// True only on the one update where k went from up to down; holding the key does not
        /// repeat it.
        /// </summary>
        public static bool KeyPressed(Keys k) {
            return currKeyboard.IsKeyDown(k) && prevKeyboard.IsKeyUp(k);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is Alt held with Enter newly pressed, or Enter
        /// held with an Alt newly pressed; either key order toggles once, on the frame the second
        /// key goes down.
        /// </summary>
        public static bool ToggleWindowed() {
            return (KeyDown(Keys.LeftAlt) || KeyDown(Keys.RightAlt)) && KeyPressed(Keys.Enter) || KeyDown(Keys.Enter) && (KeyPressed(Keys.LeftAlt) || KeyPressed(Keys.RightAlt));
        }

        public static bool KeyDown(Keys k) {
            return currKeyboard.IsKeyDown(k);
        }

        public static bool InputReset() {
            bool isPressed = false;
            bool isGamePadPressed = false;
            if (KeyPressed(Keys.Space) || KeyPressed(Keys.R)) isPressed = true;
            if (currentGamePadState.IsConnected) {
                if (currentGamePadState.IsButtonDown(Buttons.Y) && previousGamePadState.IsButtonUp(Buttons.Y)) isGamePadPressed = true;
            }
            if (Game1.Instance.IsActive) {
                return isPressed || isGamePadPressed;
            } else {
                return false;
            }
        }

        /// <summary>
        /// In fullscreen stylus mode, logical coordinates are mapped to back-buffer pixels, the
        /// inverse of UpdateMouse's mapping: with scale 2 and a back buffer 1920 wide, x = 612
        /// becomes (612 - 512) * 2 + 960 = 1160.
        /// </summary>
        public static void SetMouse(int x, int y) {
            if (Game1.Instance.graphics.IsFullScreen && Controls.stylus) {
                float scale = (float)Game1.Instance.fullWidth / GlobalData.ScreenWidth;
                x = (int)((x - 512) * scale + (Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth / 2));
                y = (int)((y - 384) * scale + (Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight / 2));
            }
            Mouse.SetPosition(x,y);
        }

        public static Keys[] GetDownKeys() {
            return currKeyboard.GetPressedKeys();
        }

        /// <summary>
        /// Only keys that went down since the previous update, in the order GetPressedKeys lists
        /// them; the list is empty when nothing new went down.
        /// </summary>
        public static List<Keys> GetPressedKeys() {
            Keys[] prev = prevKeyboard.GetPressedKeys();
            Keys[] curr = currKeyboard.GetPressedKeys();
            List<Keys> downkeys = new List<Keys>();
            for(int i = 0; i < curr.Length; i++) {
                if(!prev.Contains(curr[i])) downkeys.Add(curr[i]);
            }
            return downkeys;
        }

        /// <summary>
        /// The copies must be taken before the new reads, or every edge check would compare a state
        /// with itself. The keyboard is read in every mode, the mouse only in Mouse mode and the
        /// gamepad only in the two XInput cases, so an unread device keeps its last state.
        /// </summary>
        public static void UpdateMouse() {
            previousMouseState = currentMouseState;
            previousGamePadState = currentGamePadState;
            prevKeyboard = currKeyboard;
            previousMousePosition = currentMousePosition;
            currKeyboard = Keyboard.GetState();
            if(currentControlType == ControlTypes.Mouse) {
                currentMouseState = Mouse.GetState();
                currentMousePosition.X = currentMouseState.X;
                currentMousePosition.Y = currentMouseState.Y;
                // Maps back-buffer pixels to logical coordinates and clamps them to the screen;
                // continuing the SetMouse example, x = 1160 gives 512 + (1160 - 960) / 2 = 612.
                if(Game1.Instance.graphics.IsFullScreen && Controls.stylus && Game1.Instance.IsActive) {
                    float scale = (float)Game1.Instance.fullWidth / GlobalData.ScreenWidth;
                    int newX = (int)MathHelper.Clamp((512 + (int)((currentMousePosition.X - (Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth / 2)) / scale)), 0, GlobalData.ScreenWidth);
                    int newY = (int)MathHelper.Clamp((384 + (int)((currentMousePosition.Y - (Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight / 2)) / scale)), 0, GlobalData.ScreenHeight);
                    currentMousePosition.X = newX;
                    currentMousePosition.Y = newY;
                }
            } else {
                switch(currentControlType) {
                    case (ControlTypes.XInput_DualStick):
                        //Assign Variables
                        currentGamePadState = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular);
                        // Position is built from last frame's value, so a disconnected pad simply
                        // freezes it. Full deflection moves 75 / 4 = 18.75 units per update on the
                        // left stick and about 5.77 on the right; Y is subtracted because stick up
                        // is positive.
                        if (currentGamePadState.IsConnected) {
                            currentMousePosition.X = previousMousePosition.X;
                            currentMousePosition.Y = previousMousePosition.Y;
                            currentMousePosition.X += currentGamePadState.ThumbSticks.Left.X * 75f / 4; //It's a magic number, DO NOT CHANGE
                            currentMousePosition.X += currentGamePadState.ThumbSticks.Right.X * 75f / 13; //Same here
                            currentMousePosition.Y -= currentGamePadState.ThumbSticks.Left.Y * 75f / 4;
                            currentMousePosition.Y -= currentGamePadState.ThumbSticks.Right.Y * 75f / 13;
                            currentMousePosition.X = MathHelper.Clamp(currentMousePosition.X, 0, GlobalData.ScreenWidth);
                            currentMousePosition.Y = MathHelper.Clamp(currentMousePosition.Y, 0, GlobalData.ScreenHeight);
                        }
                        break;
                    case (ControlTypes.XInput_Triggers):
                        //Assign Variables
                        currentGamePadState = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular);
                        if (currentGamePadState.IsConnected) {
                            currentMousePosition.X = previousMousePosition.X;
                            currentMousePosition.Y = previousMousePosition.Y;
                            currentMousePosition.X += CalculateXBoxMovement(currentGamePadState.ThumbSticks.Left.X, currentGamePadState.Triggers.Left, currentGamePadState.Triggers.Right);
                            currentMousePosition.Y -= CalculateXBoxMovement(currentGamePadState.ThumbSticks.Left.Y, currentGamePadState.Triggers.Left, currentGamePadState.Triggers.Right);
                            currentMousePosition.X = MathHelper.Clamp(currentMousePosition.X, 0, GlobalData.ScreenWidth);
                            currentMousePosition.Y = MathHelper.Clamp(currentMousePosition.Y, 0, GlobalData.ScreenHeight);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <param name="thumbstick">Input thumbstick.X or thumbstick.Y</param>
        /// <param name="fastTrigger">Pass opposite trigger of the speed you want</param>
        /// <param name="slowTrigger">Pass slow trigger for slowdown (even if there is none)</param>
        /// <returns>Returns float (positive and negative) to be added to x or y or what have you</returns>
        private static float CalculateXBoxMovement(float thumbstick, float fastTrigger, float slowTrigger) {
            // The divisor is 4 - 3 * fastTrigger + 11 * slowTrigger with triggers from 0 to 1, so
            // it stays between 1 and 15. At full stick this gives 18.75 with no trigger, 75 with
            // the fast trigger held, 5 with the slow one and 6.25 with both.
            float rangeChunk = 4;
            rangeChunk -= (fastTrigger * 3); //Speed up
            rangeChunk += (slowTrigger * 11); //Slow down
            return (thumbstick * 75f / rangeChunk);
        }
        /// <summary>
        /// Cubes the magnitude and keeps the sign: 0.5 gives 0.125, -0.5 gives -0.125, 1 stays 1.
        /// </summary>
        private static float XBoxPowerCurve(float value) {
            float power = 3;
            return ((float)Math.Pow(Math.Abs(value), power)) * Math.Sign(value);
        }

        /// <summary>
        /// Reads the single texel under the cursor, taking position as the texture's top-left on
        /// screen, and compares its top byte, the alpha, strictly against minAlphaValue. An offset
        /// outside the texture makes GetData throw, which is caught and yields false.
        /// </summary>
        public static bool mouseOverVisible(Vector2 position, Texture2D image, int minAlphaValue) {
            if(!Game1.Instance.IsActive) return false;
            Vector2 difference = currentMousePosition - position;
            uint[] data = new uint[1];
            try {
                image.GetData<uint>(0, new Rectangle((int)difference.X, (int)difference.Y, 1, 1), data, 0, 1);
                return ((data[0] & (0xFF000000)) >> 24) > minAlphaValue;
            } catch (Exception) {
                //index out of bounds
            }
            return false;
        }

        /// <summary>
        /// The box is half-open: the minimum edges are inside and the maximum edges outside.
        /// </summary>
        public static bool MouseWithin(int xMin, int yMin, int xMax, int yMax) {
            return Game1.Instance.IsActive && currentMousePosition.X >= xMin && currentMousePosition.X < xMax && currentMousePosition.Y >= yMin && currentMousePosition.Y < yMax;
        }

        public static bool MouseWithin(Vector2 topLeft, Rectangle rect) {
            return Game1.Instance.IsActive && currentMousePosition.X >= topLeft.X && currentMousePosition.X < (topLeft.X + rect.Width) && currentMousePosition.Y >= topLeft.Y && currentMousePosition.Y < (topLeft.Y + rect.Height);
        }

        /// <summary>
        /// Half sizes use integer division: width 5 around x = 10 gives 8 to 12, and with the
        /// exclusive upper bound 8 through 11 match.
        /// </summary>
        public static bool MouseWithinCentered(int width, int height, Vector2 center) {
            int xMin = (int)center.X - width / 2;
            int xMax = (int)center.X + width / 2;
            int yMin = (int)center.Y - height / 2;
            int yMax = (int)center.Y + height / 2;
            return MouseWithin(xMin, yMin, xMax, yMax);
        }

        /// <summary>
        /// Compares logical positions, so cursor movement driven by the sticks also counts.
        /// </summary>
        public static bool MouseMoved() {
            return previousMousePosition.X != currentMousePosition.X || previousMousePosition.Y != currentMousePosition.Y;
        }
    }
}
