/*
 * Keeps static state shared across the game: screen size, level, pause and loss flags, scores,
 * timers, loaded map and level text, and named oscillations that orbs read each update. The
 * drawing helpers write through Game1's shared spriteBatch and fonts, so they can only be called
 * while that batch is between Begin and End. Each helper splits text at the two-character sequence
 * backslash-n and stacks the lines so the whole block is centered vertically on pos.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class GlobalData
    {
        #region Global Data

        // Columns of a LevelInfo line read through their names
        public enum LevelIndex { ID = 0, Map = 12, MapX = 13, MapY = 14, Color = 15, PuzzleDifficulty = 18, CutsceneComplete = 19 }

        public const int ScreenWidth = 1024;
        public const int ScreenHeight = 768;

        // Debug Data
        public static bool testMode = false;

        // Game Data
        public static int level = 1;
        /// <summary>
        /// One shared generator; orb particle layout, shot timing and FreeEnergy headings all draw
        /// from it.
        /// </summary>
        public static Random rand = new Random();
        /// <summary>
        /// Multiplier on orb timers and FreeEnergy movement in Orb.Update; 1 is normal speed.
        /// </summary>
        public static float SpeedMod = 1f;
        public static bool paused = false;
        public static bool levelLost = false;
        public static bool gameplayActive = false;

        // Scoring
        public static int particleScore = 0;
        public static double multiplier = 0.0;
        public static string multiplierScore = "";
        public static int totalScore = 0;

        public static int totalTime = 0;

        public static int percentFinishedLoading = 0;

        public static List<string> allMapInfo = new List<string>();
        public static Dictionary<int, string> allLevelInfo = new Dictionary<int, string>();


        /// <summary>
        /// Keyed by name; Orb.Update adds the offset of every name an orb lists to its base center
        /// and sets beingUsed.
        /// </summary>
        public static Dictionary<String, Oscillation> oscillations = new Dictionary<String, Oscillation>();

        public static int LeechDestroyTimer = 0;
        public static bool LeechScared = false;

        public static SaveData.HighScoreArts ranking;
        public static string speedArt;
        public static bool newHighScore;
        public static bool spiritFreed;

        public static int TimeStopTimer = 0;

        #endregion

        #region Functions

        /// <summary>
        /// string.Split keeps empty entries, so "a,,b" with ',' gives three items, the middle one
        /// empty.
        /// </summary>
        public static List<string> GetStringList(string line, char delimiter)
        {
            String[] output = line.Split(delimiter);
            return output.ToList<String>();
        }

        public static void DrawCenteredText(string text, Vector2 pos)
        {
            DrawCenteredText(text, pos, Color.White);
        }
        public static void DrawCenteredText(string text, Vector2 pos, Color color)
        {
            List<string> lines = new List<string>();
            // "\\n" is a backslash followed by n, not a newline character, so only that literal
            // pair in the text starts a new line.
            while (text.Contains("\\n"))
            {
                lines.Add(text.Substring(0, text.IndexOf("\\n")));
                text = text.Substring(text.IndexOf("\\n") + ("\\n").Length);
            }
            lines.Add(text);
            for (int i = 0; i < lines.Count; i++)
            {
                Vector2 size = Game1.font.MeasureString(lines[i]);
                float yPos = pos.Y + (i * size.Y) - ((lines.Count - 1) * (size.Y / 2));
                Game1.Instance.spriteBatch.DrawString(Game1.font, lines[i], new Vector2(pos.X, yPos), color, 0, new Vector2(size.X / 2, size.Y / 2), 1, SpriteEffects.None, 0);
            }
        }

        public static void DrawRightText(string text, Vector2 pos, Color myColor)
        {
            List<string> lines = new List<string>();
            while (text.Contains("\\n"))
            {
                lines.Add(text.Substring(0, text.IndexOf("\\n")));
                text = text.Substring(text.IndexOf("\\n") + ("\\n").Length);
            }
            lines.Add(text);
            for (int i = 0; i < lines.Count; i++)
            {
                Vector2 size = Game1.fontSmall.MeasureString(lines[i]);
                float yPos = pos.Y + (i * size.Y) - ((lines.Count - 1) * (size.Y / 2));
                // The origin's x is the full width, so each line's right edge sits at pos.X.
                Game1.Instance.spriteBatch.DrawString(Game1.fontSmall, lines[i], new Vector2(pos.X, yPos), myColor, 0, new Vector2(size.X, size.Y / 2), 1, SpriteEffects.None, 0);
            }
        }

        public static void DrawCenteredTextSmall(string text, Vector2 pos)
        {
            DrawCenteredTextSmall(text, pos, Color.White);
        }

        public static void DrawCenteredTextSmall(string text, Vector2 pos, Color color)
        {
            List<string> lines = new List<string>();
            while (text.Contains("\\n"))
            {
                lines.Add(text.Substring(0, text.IndexOf("\\n")));
                text = text.Substring(text.IndexOf("\\n") + ("\\n").Length);
            }
            lines.Add(text);
            for (int i = 0; i < lines.Count; i++)
            {
                Vector2 size = Game1.fontSmall.MeasureString(lines[i]);
                float yPos = pos.Y + (i * size.Y) - ((lines.Count - 1) * (size.Y / 2));
                Game1.Instance.spriteBatch.DrawString(Game1.fontSmall, lines[i], new Vector2(pos.X, yPos), color, 0, new Vector2(size.X / 2, size.Y / 2), 1, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Inserts thousands separators before drawing: 1234567 gives "567", then "234", then "1",
        /// producing "1,234,567", and 1005 gives "1,005" because each group is padded to three
        /// digits. Values under 1000, negatives included, skip the loop and are drawn as they are.
        /// </summary>
        public static void DrawCenteredText(int textInt, Vector2 pos)
        {
            string text = "";
            while (textInt >= 1000)
            {
                string textPiece = (textInt % 1000).ToString();
                while (textPiece.Length < 3)
                {
                    textPiece = "0" + textPiece;
                }
                text = "," + textPiece + text;
                textInt /= 1000;
            }
            text = textInt + text;
            DrawCenteredText(text, pos);
        }

        #endregion
    }
}
