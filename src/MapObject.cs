/*
 * Plain data record with no behaviour: a map number, x and y coordinates, an ordinal, six state
 * flags and an image name that starts empty.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Siphon_Spirit
{
    public class MapObject
    {
        public int mapNo;
        public int x;
        public int y;
        public int number;
        public bool hasSpirit;
        public bool hasCutscene;
        public bool isDemon;
        public bool animating;
        public bool unlocked;
        public bool demoLocked;
        public String image = "";
    }
}
