/*
 * Parses one text condition and re-evaluates it every frame against live gameplay state, exposing
 * the outcome in ready. The constructor reads a kind keyword, a comparison, a number and optional
 * trailing text out of a string such as "x-PlayerSize(>=/50/Space". Update adds the elapsed
 * milliseconds, then compares the matching game value with the number: the player's particles, the
 * heart orb's size, or the count of enemy, turret or free-energy orbs. Time triggers skip the
 * comparison and fire once the accumulated time reaches the number.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Siphon_Spirit.Screens;

namespace Siphon_Spirit
{
    public class Trigger
    {
        private enum ComparisonType { gt, gte, e, lt, lte };
        private enum TriggerType { PlayerSize, Time, CurrentHeartSize, PurpleCount, TurretCount, FreeEnergyCount };
        
        /// <summary>
        /// line is stored exactly as passed in. requiredKey stays null unless the condition has a
        /// third slash-separated part.
        /// </summary>
        public string line, requiredKey;
        private TriggerType type;
        private ComparisonType comp;
        /// <summary>
        /// totalTime is the sum of every ms passed to Update; variable is the number each
        /// comparison tests against.
        /// </summary>
        private int totalTime, variable;
        /// <summary>
        /// Recomputed on every Update, so apart from Time triggers it can turn false again when the
        /// game value moves back.
        /// </summary>
        public bool ready;

        public Trigger(string line, string triggerInfo)
        {
            this.line = line;
            // Drops everything up to and including the first dash. With no dash, IndexOf returns
            // -1, so the whole string is kept.
            triggerInfo = triggerInfo.Substring(triggerInfo.IndexOf("-") + 1);

            // An unrecognized keyword matches no branch and leaves the defaults: PlayerSize,
            // comparison gt and variable 0, which is ready whenever the player has more than zero
            // particles.
            if (triggerInfo.StartsWith("PlayerSize"))
            {
                type = TriggerType.PlayerSize;
                // Tracing "PlayerSize(>=/50/Space": after the parenthesis the comparison is ">=".
                // The rest, "50/Space", still holds a slash, so variable becomes 50 and
                // requiredKey becomes "Space". Without that last part, the whole remainder "50" is
                // parsed instead.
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
                    // Convert.ToInt32 throws FormatException if the remainder is not a plain
                    // integer, for example one ending in a closing parenthesis.
                    variable = Convert.ToInt32(triggerInfo);
                }
            }
            else if (triggerInfo.StartsWith("Time"))
            {
                // Time takes no comparison: the count follows the parenthesis directly, so
                // "Time(3000" gives variable 3000.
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
                // The keyword is HeartSize, but the check compares the current size of the Heart
                // orb.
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
                // PurpleCount counts orbs of type Enemy.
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

        private void GetComp(string input)
        {
            // Any string other than the five listed leaves comp unchanged, which is gt unless it
            // was set earlier.
            switch (input)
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

        public void Update(int ms)
        {
            // Time accumulates for every trigger type, though only Time triggers read it.
            totalTime += ms;
            switch (type)
            {
                case TriggerType.PlayerSize:
                    switch (comp)
                    {
                        case ComparisonType.e:
                            ready = GameplayScreen.player.Particles == variable;
                            break;
                        case ComparisonType.gt:
                            ready = GameplayScreen.player.Particles > variable;
                            break;
                        case ComparisonType.gte:
                            ready = GameplayScreen.player.Particles >= variable;
                            break;
                        case ComparisonType.lt:
                            ready = GameplayScreen.player.Particles < variable;
                            break;
                        case ComparisonType.lte:
                            ready = GameplayScreen.player.Particles <= variable;
                            break;
                    }
                    break;
                case TriggerType.Time:
                    // Fires once the summed time reaches variable. For example, updates of 16 ms
                    // against a variable of 40 give 16, 32 and then 48, so the trigger becomes
                    // ready on the third update and stays ready.
                    ready = totalTime >= variable;
                    break;
                case TriggerType.CurrentHeartSize:
                    // Asks the gameplay screen instance for the Heart orb's size on every call, so
                    // the value always reflects the current frame.
                    switch (comp)
                    {
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) == variable;
                            break;
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) > variable;
                            break;
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) >= variable;
                            break;
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) < variable;
                            break;
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbSize(OrbType.Heart) <= variable;
                            break;
                    }
                    break;
                case TriggerType.PurpleCount:
                    // Enemy orbs are counted afresh on every Update, so the trigger follows orbs
                    // appearing and disappearing.
                    switch (comp)
                    {
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) == variable;
                            break;
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) > variable;
                            break;
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) >= variable;
                            break;
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) < variable;
                            break;
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Enemy) <= variable;
                            break;
                    }
                    break;
                case TriggerType.FreeEnergyCount:
                    switch (comp)
                    {
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) == variable;
                            break;
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) > variable;
                            break;
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) >= variable;
                            break;
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) < variable;
                            break;
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.FreeEnergy) <= variable;
                            break;
                    }
                    break;
                case TriggerType.TurretCount:
                    switch (comp)
                    {
                        case ComparisonType.e:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) == variable;
                            break;
                        case ComparisonType.gt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) > variable;
                            break;
                        case ComparisonType.gte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) >= variable;
                            break;
                        case ComparisonType.lt:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) < variable;
                            break;
                        case ComparisonType.lte:
                            ready = GameplayScreen.Instance.OrbCount(OrbType.Turret) <= variable;
                            break;
                    }
                    break;
            }
        }
    }
}
