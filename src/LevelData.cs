/*
 * Holds level layout data: a LevelData is a list of LD_Osc records, each a plain set of public
 * fields that the constructor fills.
 */
using System.Collections.Generic;

namespace Siphon_Spirit
{
    public class LevelData
    {
        public List<LD_Osc> myLD_Oscs = new List<LD_Osc>();

        public LevelData(){}
    }

    public class LD_Osc
    {        
        public string name;
        public float speedX;
        public float speedY;

        public float startX;
        public float startY;

        public int sizeX;
        public int sizeY;

        public int posX;
        public int posY;

        /// <summary>
        /// The parameters come in a different order from the fields: speeds, sizes, starts, then
        /// name, then position.
        /// </summary>
        public LD_Osc(float speedX, float speedY, int sizeX, int sizeY, float startX, float startY, string name, int posX, int posY)
        {
            this.speedX = speedX;
            this.speedY = speedY;

            this.sizeX = sizeX;
            this.sizeY = sizeY;

            this.startX = startX;
            this.startY = startY;

            this.name = name;

            this.posX = posX;
            this.posY = posY;
        }
    }


}
