/*
 * Parses a text description of a trigger into a condition and re-checks that condition against the
 * live game state. The constructor reads a name prefix, an optional comparison operator, an
 * integer threshold and an optional trailing key, and stores the condition kind and operator in
 * private enums. Each Update call compares one value with the threshold and writes the result to
 * the public ready flag. That value is the player's particle count, the heart orb size, a count of
 * enemy, turret or free-energy orbs, or the elapsed time passed in. Invalid flags a string that
 * matched no known prefix, and ZeroTimeCheck can mark a zero-delay time trigger ready before any
 * Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit
{
    class IGDTrigger
    {
        /// <summary>
        /// Left at its default, NoTrigger (the first enum member), when the constructor matches no
        /// prefix; Invalid relies on that default.
        /// </summary>
        TriggerType type;
        /// <summary>
        /// Defaults to gt, the first enum member, so a missing or unrecognised operator behaves
        /// like "&gt;". Time triggers never set it.
        /// </summary>
        ComparisonType comp;
        /// <summary>
        /// variable holds the integer threshold parsed from the string; for Time triggers it is
        /// compared against the totalTime passed to Update.
        /// </summary>
        int timer, variable;
        /// <summary>
        /// Recomputed on every Update rather than latched, so it can go back to false if the
        /// compared value stops meeting the condition.
        /// </summary>
        public bool ready;

        /// <summary>
        /// Stays null unless the description has a field after the threshold; it is stored as-is
        /// and not used inside this class.
        /// </summary>
        public string requiredKey;

        public bool Invalid { get { return type == TriggerType.NoTrigger; } }
        /// <summary>
        /// The expected shape is Name(op/value[/key]), or Time(value[/key]) with no operator.
        /// Example: "PlayerSize(&gt;=/10/abc" becomes "&gt;=/10/abc" after the "(" cut, giving gte,
        /// then "10/abc", giving variable 10 and requiredKey "abc". Matching uses StartsWith in
        /// this order, and a string with no matching prefix leaves every field at its default.
        /// </summary>
        public IGDTrigger(string triggerInfo)
        {
            if (triggerInfo.StartsWith("PlayerSize"))
            {
                type = TriggerType.PlayerSize;
                // IndexOf returns -1 when there is no "(", so the +1 keeps the whole string;
                // everything up to and including the first "(" is dropped.
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                // The operator is the text before the first "/", so the description must contain a
                // slash here or Substring throws.
                GetComp(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                // A second slash means a key follows the threshold. Without one, the whole
                // remainder must be a plain integer for Convert.ToInt32.
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    // Everything after the second slash goes into the key unchanged, including any
                    // further slashes.
                    requiredKey = triggerInfo;
                }
                else
                {
                    // No key case: the remaining text is the threshold, so "PlayerSize(</5" yields
                    // lt with variable 5.
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("Time"))
            {
                // Time has no operator field. The first field after "(" is the threshold, and
                // Update always tests totalTime >= variable.
                type = TriggerType.Time;
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    requiredKey = triggerInfo;
                }
                else
                {
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("HeartSize"))
            {
                // The text prefix "HeartSize" maps to the CurrentHeartSize kind, which Update
                // checks through OrbSize(OrbType.Heart).
                type = TriggerType.CurrentHeartSize;
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                GetComp(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    requiredKey = triggerInfo;
                }
                else
                {
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("PurpleCount"))
            {
                // The text prefix "PurpleCount" is checked in Update against
                // OrbCount(OrbType.Enemy).
                type = TriggerType.PurpleCount;
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                GetComp(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    requiredKey = triggerInfo;
                }
                else
                {
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("TurretCount"))
            {
                // TurretCount and FreeEnergyCount parse exactly like PlayerSize; only the game
                // quantity read in Update differs.
                type = TriggerType.TurretCount;
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                GetComp(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    requiredKey = triggerInfo;
                }
                else
                {
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("FreeEnergyCount"))
            {
                type = TriggerType.FreeEnergyCount;
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("(") + 1);
                GetComp(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                if (triggerInfo.Contains("/"))
                {
                    variable = Convert.ToInt32(triggerInfo.Substring(0, triggerInfo.IndexOf("/")));
                    triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("/") + 1);
                    requiredKey = triggerInfo;
                }
                else
                {
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
        }
        /// <summary>
        /// Translates the operator text into the comparison enum. Only the five exact strings below
        /// are recognised; any other text, such as "==", leaves comp unchanged.
        /// </summary>
        void GetComp(string input)
        {
            switch(input)
            {
                case ">":
                    comp = ComparisonType.gt;
                    break;
                case ">=":
                    comp = ComparisonType.gte;
                    break;
                case "=":
                    comp = ComparisonType.e;
                    break;
                case "<=":
                    comp = ComparisonType.lte;
                    break;
                case "<":
                    comp = ComparisonType.lt;
                    break;
            }
        }
        /// <summary>
        /// Lets a Time trigger with threshold 0 become ready immediately, without waiting for an
        /// Update call. Other kinds and non-zero times are untouched.
        /// </summary>
        public void ZeroTimeCheck()
        {
            if (type == TriggerType.Time)
            {
                if (variable == 0) ready = true;
            }
        }
        /// <summary>
        /// totalTime is used only by Time triggers; the other kinds read GameplayScreen.player or
        /// GameplayScreen.Instance, so those must be set before this runs. A NoTrigger instance has
        /// no case here and its ready value never changes.
        /// </summary>
        public void Update(int totalTime)
        {
            switch(type)
            {
                //PlayerSize
                case TriggerType.PlayerSize:
                    switch(comp)
                    {
                        //==
                        case ComparisonType.e:
                            // With comp e and variable 10, ready is true only while Particles is
                            // exactly 10, and false again at 11.
                            ready = GameplayScreen.player.Particles == variable;
                            break;
                        //>
                        case ComparisonType.gt:
                            ready = GameplayScreen.player.Particles > variable;
                            break;
                        //>=
                        case ComparisonType.gte:
                            ready = GameplayScreen.player.Particles >= variable;
                            break;
                        //<
                        case ComparisonType.lt:
                            ready = GameplayScreen.player.Particles < variable;
                            break;
                        //<=
                        case ComparisonType.lte:
                            ready = GameplayScreen.player.Particles <= variable;
                            break;
                    }
                    break;
                //Time
                case TriggerType.Time:
                    // Example: a threshold of 3000 gives false for totalTime 2999 and true from
                    // 3000 on.
                    ready = totalTime >= variable;
                    break;
                //CurrentHeartSize
                case TriggerType.CurrentHeartSize:
                    switch(comp)
                    {
                        //==
                        case ComparisonType.e:
                            // The heart orb's size, not a count, is compared with the threshold.
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) == variable;
                            break;
                        //>
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) > variable;
                            break;
                        //>=
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) >= variable;
                            break;
                        //<
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) < variable;
                            break;
                        //<=
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) <= variable;
                            break;
                    }
                    break;
                //PurpleCount
                case TriggerType.PurpleCount:
                    switch(comp)
                    {
                        //==
                        case ComparisonType.e:
                            // The PurpleCount trigger counts orbs of type Enemy.
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) == variable;
                            break;
                        //>
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) > variable;
                            break;
                        //>=
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) >= variable;
                            break;
                        //<
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) < variable;
                            break;
                        //<=
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) <= variable;
                            break;
                    }
                    break;
                //FreeEnergyCount
                case TriggerType.FreeEnergyCount:
                    switch(comp)
                    {
                        //==
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) == variable;
                            break;
                        //>
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) > variable;
                            break;
                        //>=
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) >= variable;
                            break;
                        //<
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) < variable;
                            break;
                        //<=
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) <= variable;
                            break;
                    }
                    break;
                //TurretCount
                case TriggerType.TurretCount:
                    switch (comp)
                    {
                        //==
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) == variable;
                            break;
                        //>
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) > variable;
                            break;
                        //>=
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) >= variable;
                            break;
                        //<
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) < variable;
                            break;
                        //<=
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) <= variable;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// NoTrigger must stay the first member so that a default-initialised type means "no
        /// trigger" for Invalid.
        /// </summary>
        private enum TriggerType
        {
            NoTrigger,
            PlayerSize,
            Time,
            CurrentHeartSize,
            PurpleCount,
            TurretCount,
            FreeEnergyCount,
        }
        /// <summary>
        /// The order matters only for the default: gt, the first member, is what an unparsed or
        /// unrecognised operator becomes.
        /// </summary>
        private enum ComparisonType
        {
            gt,
            gte,
            e,
            lt,
            lte
        }
    }
}
