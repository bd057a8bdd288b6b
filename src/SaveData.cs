using System;

namespace Siphon_Spirit
{
    // The saved record of one level or map.
    [Serializable]
    public class SaveData
    {
        /// <summary>
        /// HighScoreKeys is indexed by this enum's value, so a new member needs a matching key at
        /// the same position.
        /// </summary>
        public enum HighScoreArts { None, Spirit0, Spirit1, Spirit2, A, B, C, D, F }

        // Texture of each HighScoreArts, in the same order
        public static string[] HighScoreKeys = { "", "Spirit0", "Spirit1", "Spirit2", "A-Rank", "B-Rank", "C-Rank", "D-Rank", "F-Rank" };

        public int number;
        public int highScore = -1;     // -1 until the level is won
        public HighScoreArts highArt = HighScoreArts.None;

        public SaveData(int number, bool isLevel)
        {
            this.number = number;
        }
    }
}
