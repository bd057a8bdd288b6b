using System.Globalization;

namespace Siphon_Spirit
{
    // The game's string resources: only the culture is set (Game1.LoadContent).
    public static class Strings
    {
        /// <summary>
        /// Static and shared, so setting it affects every reader.
        /// </summary>
        public static CultureInfo Culture { get; set; }
    }
}
