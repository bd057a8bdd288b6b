/*
 * Keeps one save slot's progress in memory and moves it to and from binary files under the user's
 * documents folder, alongside a plain-text options file. The slot number in currentSave (1 to 3)
 * picks the file. LoadSave clears the in-memory data, then either deserializes that slot or builds
 * a fresh one from the map and level tables. The getters and setters then read and change that
 * data until SaveFile writes it back. Loading goes through a binder that limits which types the
 * file may name. The level and map queries read loadedSave directly, so Initialize or LoadSave
 * must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace Siphon_Spirit
{
    public class SaveFileDetails
    {
        public string topMapName = "";
        public int totalScore, totalClearLevels, totalSpirits;
    }

    public static class SaveController
    {
        /// <summary>
        /// Slot number of the active save. Only 1 to 3 count as set, and DeleteCurrentSave leaves
        /// it at -1.
        /// </summary>
        public static int currentSave = 0;
        /// <summary>
        /// In-memory progress for the active slot. It is replaced wholesale when a slot file is
        /// loaded as the default.
        /// </summary>
        private static SaveFile loadedSave;

        /// <summary>
        /// Used only when reading. It limits deserialization to the game's own types and a small
        /// set of core types; any other type named in the file aborts the load with a
        /// SerializationException.
        /// </summary>
        private sealed class SaveFileBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the recorded name against its recorded assembly without throwing, so an
            /// unknown type comes back null and is rejected the same way as a disallowed one.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in save file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Checks recursively: arrays by their element type, generic types by each argument and
            /// then by their open definition. For a List of SaveData, SaveData passes as a game
            /// type, and the open List passes as a System.Collections.Generic type from the
            /// assembly that defines object.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    type = type.GetGenericTypeDefinition();
                }
                if (type.Assembly == typeof(SaveController).Assembly)
                {
                    return true;
                }
                // Types from any other library are refused outright. From the core library, only
                // primitives, enums, string, decimal, DateTime and generic collection types pass.
                if (type.Assembly != typeof(object).Assembly)
                {
                    return false;
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type.Namespace == "System.Collections.Generic";
            }
        }

        public static void Initialize()
        {
            loadedSave = new SaveFile();
        }
        /// <summary>
        /// Empties the existing object in place, so any holder of a reference sees the cleared
        /// state; if no object exists yet, it creates one.
        /// </summary>
        public static void ClearCurrentSave()
        {
            if (loadedSave != null)
            {
                loadedSave.Clear();
            }
            else
            {
                Initialize();
            }
        }
        public static bool CurrentSaveIndexIsSet()
        {
            // Only slots 1, 2 and 3 exist; 0 and -1 both mean that no slot is chosen.
            return (currentSave > 0 && currentSave < 4);
        }
        public static bool CurrentSaveHasLevel(int level)
        {
            return loadedSave.LevelSaveData.ContainsKey(level);
        }
        public static int GetLevelHighScore(int level)
        {
            return loadedSave.LevelSaveData[level].highScore;
        }
        public static string GetLevelHighScoreArt(int level)
        {
            // The enum's integer value indexes the key array, so the HighScoreArts order must
            // match the HighScoreKeys order.
            return SaveData.HighScoreKeys[(int)loadedSave.LevelSaveData[level].highArt];
        }
        public static bool LevelHasSpirit(int level)
        {
            // Indexing the dictionary throws KeyNotFoundException for a level that has no entry,
            // as the other indexer-based getters here do.
            return (loadedSave.LevelSaveData[level].highArt == SaveData.HighScoreArts.Spirit0
                || loadedSave.LevelSaveData[level].highArt == SaveData.HighScoreArts.Spirit1
                || loadedSave.LevelSaveData[level].highArt == SaveData.HighScoreArts.Spirit2);
        }
        public static bool MapUnlocked(int map)
        {
            return (loadedSave.MapSaveData.ContainsKey(map));
        }
        public static bool SetHighScore(int level, int score)
        {
            // Only a strictly greater score is stored. A tie returns false and keeps the old
            // score, so the result tells callers whether this is a new record.
            if (score > loadedSave.LevelSaveData[level].highScore)
            {
                loadedSave.LevelSaveData[level].highScore = score;
                return true;
            }
            return false;
        }
        public static void SetArt(int level, SaveData.HighScoreArts ranking)
        {
            loadedSave.LevelSaveData[level].highArt = ranking;
        }
        public static void LoadSave()
        {
            // Clearing first means a slot without a file starts from empty data instead of the
            // previous slot's. With no valid slot, the data stays cleared and no file is touched.
            ClearCurrentSave();
            if (CurrentSaveIndexIsSet())
            {
                if (File.Exists(SaveLoc(currentSave)))
                {
                    LoadData();
                }
                else
                {
                    CreateSaveFile();
                }
            }
        }
        public static SaveFile GetSpecificFile(int index)
        {
            // Reads a slot for display without replacing the active data. It returns null for an
            // index outside 1 to 3 or for a slot with no file.
            if (index > 0 && index < 4)
            {
                if (File.Exists(SaveLoc(index)))
                {
                    return LoadData(index, false);
                }
            }
            return null;
        }
        public static int GetFreedSpiritsCount()
        {
            int ret = 0;
            foreach (SaveData dat in loadedSave.LevelSaveData.Values)
            {
                // Looks the level up again by its stored number, which relies on each SaveData's
                // number matching its dictionary key; AddLevelData and CreateSaveFile keep the two
                // equal.
                if (LevelHasSpirit(dat.number))
                {
                    ret++;
                }
            }
            return ret;
        }
        public static void UnlockAllLevelsCHEAT()
        {
            // Adds unlocked entries for every known level not yet present. Existing entries and
            // their scores are left as they are, and nothing is written to disk here.
            foreach (int lev in GlobalData.allLevelInfo.Keys)
            {
                if (!loadedSave.LevelSaveData.ContainsKey(lev))
                {
                    loadedSave.LevelSaveData.Add(lev, new SaveData(lev, true));
                }
            }
        }

        public static void CreateSaveFile()
        {
            ClearCurrentSave();

            foreach (string map in GlobalData.allMapInfo)
            {
                List<string> mapData = GlobalData.GetStringList(map, ',');
                // A map starts unlocked only when its fourth and fifth fields are both "0"; field
                // 0 supplies the map ID.
                if (mapData[3].Equals("0") && mapData[4].Equals("0"))
                {
                    AddMapData(Convert.ToInt32(mapData[0]));
                }
            }

            foreach (string level in GlobalData.allLevelInfo.Values)
            {
                List<string> levData = GlobalData.GetStringList(level, ',');
                // Likewise, a level starts unlocked only when fields 16 and 17 are both "0". Field
                // 0 supplies both the dictionary key and the stored number.
                if (levData[16].Equals("0") && levData[17].Equals("0"))
                {
                    SaveData newLevelData = new SaveData(Convert.ToInt32(levData[0]), true);
                    loadedSave.LevelSaveData.Add(Convert.ToInt32(levData[0]), newLevelData);
                }
            }

            // Writes the fresh slot at once, so SaveExists reports it from then on.
            SaveFile();
        }

        public static void SaveFile()
        {
            string saveFileLocation = SaveLoc(currentSave);
            string tempFileLocation = SaveLocTemp(currentSave);

            // Serializes into a separate temp file first, so an exception during writing leaves
            // the previous save file as it was. The old file is replaced only after the write
            // completes.
            using (Stream stream = new FileStream(tempFileLocation, FileMode.Create))
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, loadedSave);
                stream.Close();
            }

            // File.Move throws when the destination already exists, hence the delete first.
            if (File.Exists(saveFileLocation))
            {
                File.Delete(saveFileLocation);
            }
            File.Move(tempFileLocation, saveFileLocation);
        }

        private static SaveFile LoadData()
        {
            return LoadData(currentSave, true);
        }
        /// <summary>
        /// With makeAsDefault, the loaded data replaces loadedSave and is returned. Otherwise the
        /// file's contents are returned and the active data is untouched.
        /// </summary>
        private static SaveFile LoadData(int saveIndex, bool makeAsDefault)
        {
            using (Stream stream = new FileStream(SaveLoc(saveIndex), FileMode.Open))
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SaveFileBinder();
                if (makeAsDefault)
                {
                    // The old object is emptied before the swap, so anything still holding it sees
                    // cleared data rather than stale progress.
                    loadedSave.Clear();
                    loadedSave = (SaveFile)formatter.Deserialize(stream);
                }
                else
                {
                    return (SaveFile)formatter.Deserialize(stream);
                }
            }
            return loadedSave;
        }
        public static bool SaveExists(int index)
        {
            return File.Exists(SaveLoc(index));
        }
        public static void DeleteCurrentSave()
        {
            string saveFileLocation = SaveLoc(currentSave);
            string tempFileLocation = SaveLocTemp(currentSave);

            if (File.Exists(saveFileLocation))
            {
                File.Delete(saveFileLocation);
            }
            if (File.Exists(tempFileLocation))
            {
                File.Delete(tempFileLocation);
            }
            // With -1 set, a later LoadSave only clears the data and does not read or create a
            // file.
            currentSave = -1;
        }

        private static string SaveLoc(int fileNo)
        {
            return SaveLoc(fileNo.ToString(), "sav");
        }
        /// <summary>
        /// Creates the Saves folder on first use, so every path returned can be written directly.
        /// Slot 2, for example, becomes Saves/2.sav inside the Siphon Spirit folder in the user's
        /// documents.
        /// </summary>
        private static string SaveLoc(string name, string suffix)
        {
            string saveLocation = BaseLocation() + "Saves" + Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(saveLocation))
            {
                System.IO.Directory.CreateDirectory(saveLocation);
            }
            return (saveLocation + name + "." + suffix);
        }
        private static string BaseLocation()
        {
            // The Create option makes the documents path resolve even when that folder does not
            // exist yet.
            return (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "Siphon Spirit") + Path.DirectorySeparatorChar);
        }
        public static string ScreenshotLocation()
        {
            string location = BaseLocation() + "Screenshots" + Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(location))
            {
                System.IO.Directory.CreateDirectory(location);
            }
            return location;
        }
        private static string SaveLocTemp(int fileNo)
        {
            // Appends a t to the full path, giving 2.savt for slot 2.
            return (SaveLoc(fileNo) + "t");
        }

        public static void SaveOptions()
        {
            string saveFile = SaveLoc("Options", "sav");

            TextWriter output = null;
            try
            {
                output = new StreamWriter(saveFile);

                // Writes one value per line, in the order LoadOptions reads them back: sfx volume,
                // music volume, full screen, brightness, then stylus.
                output.WriteLine(Audio.sfxVolume.ToString());
                output.WriteLine(Audio.musicVolume.ToString());
                output.WriteLine(Game1.Instance.graphics.IsFullScreen.ToString());
                output.WriteLine(Game1.Instance.brightness.ToString());
                output.WriteLine(Controls.stylus.ToString());
                output.Close();
            }
            catch (Exception)
            {
                // Any write error is swallowed after the writer is closed, so the options simply
                // stay unsaved.
                if (output != null)
                {
                    output.Close();
                }
            }
        }

        public static bool ContainsMap(int mapID)
        {
            return loadedSave.MapSaveData.ContainsKey(mapID);
        }

        public static void AddMapData(int mapID)
        {
            // Dictionary.Add throws ArgumentException if the ID is already present; ContainsMap
            // can be checked first.
            loadedSave.MapSaveData.Add(mapID, new SaveData(mapID, false));
        }
        public static void AddLevelData(int levelID)
        {
            loadedSave.LevelSaveData.Add(levelID, new SaveData(levelID, true));
        }

        public static bool HasAchievement(Achievement.achieves newAchieve)
        {
            return loadedSave.Achievements.Contains(newAchieve);
        }

        public static void AddAchievement(Achievement.achieves newAchieve)
        {
            // The guard keeps the achievement list free of duplicates.
            if (!HasAchievement(newAchieve))
            {
                loadedSave.Achievements.Add(newAchieve);
            }
        }

        public static bool LevelUnlocked(int level)
        {
            return loadedSave.LevelSaveData.ContainsKey(level);
        }

        public static int LevelHighScore(int level)
        {
            if (LevelUnlocked(level))
            {
                return loadedSave.LevelSaveData[level].highScore;
            }
            // Returns -1 for a locked level instead of throwing, unlike GetLevelHighScore.
            return -1;
        }
        
        public static void LoadOptions()
        {
            string saveFile = SaveLoc("Options", "sav");
            TextReader input = null;
            string line = "";

            if (File.Exists(saveFile))  //file exists, load data, repair with defaults if it fails
            {
                try
                {
                    // Reads the values in the order SaveOptions writes them. An unparsable value
                    // jumps to the catch, leaving the settings read so far in place until the
                    // defaults overwrite them.
                    input = new StreamReader(saveFile);
                    line = input.ReadLine();
                    Audio.sfxVolume = (float)Convert.ToDouble(line);
                    line = input.ReadLine();
                    Audio.musicVolume = (float)Convert.ToDouble(line);
                    line = input.ReadLine();
                    Game1.Instance.SetFullScreen(Convert.ToBoolean(line));
                    line = input.ReadLine();
                    Game1.Instance.brightness = (float)Convert.ToDouble(line);
                    line = input.ReadLine();
                    Controls.stylus = Convert.ToBoolean(line);
                    input.Close();
                }
                catch (Exception)
                {
                    if (input != null)
                    {
                        input.Close();
                    }
                    // The unreadable file is deleted and every option is reset, so the same bad
                    // file is not read again on the next start.
                    File.Delete(saveFile);

                    Audio.sfxVolume = 1;
                    Audio.musicVolume = 1;
                    Game1.Instance.brightness = 1;
                    Controls.stylus = false;
                    Game1.Instance.SetFullScreen(true);
                }
            }
            else //no file, defaults
            {
                Audio.sfxVolume = 1;
                Audio.musicVolume = 1;
                Game1.Instance.brightness = 1;
                Controls.stylus = false;
                Game1.Instance.SetFullScreen(true);
            }
            // Applies pending graphics changes once, after whichever branch set the full-screen
            // mode.
            Game1.Instance.graphics.ApplyChanges();
        }
    }
}
