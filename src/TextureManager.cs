/*
 * Keeps a registry of loaded textures keyed by asset name, split across four tables that match
 * four content managers, plus a separate list of particle textures. GetTexture loads an asset
 * through the matching content manager, stores it with a full-size source rectangle and a centre
 * origin, and records in textureLocations which managers hold that name. Texture then looks the
 * name up in textureLocations and reads the table of the first manager listed for it. Assets the
 * content pipeline cannot load are queued in pngs, and AddTextureFromPNG reserves an empty General
 * entry for such a name. RemoveTextures unloads one manager, empties its table and strips that
 * manager from every location list, dropping names that no manager still holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Siphon_Spirit
{
    public class TextureManager
    {
        /// <summary>
        /// Maps each texture name to the managers that currently hold it, in the order they were
        /// registered; Texture only ever reads the first one. For example, a name loaded into
        /// InGameDisplays and then into General has the list [InGameDisplays, General], so Texture
        /// reads texturesIGD until that manager is removed.
        /// </summary>
        private static Dictionary<string, List<ContentManagers>> textureLocations = new Dictionary
            <string, List<ContentManagers>>();
        /// <summary>
        /// One table per content manager, so unloading a manager can clear exactly the entries it
        /// produced.
        /// </summary>
        private static Dictionary<string, TextureData> texturesGeneral = new Dictionary<string, TextureData>();
        private static Dictionary<string, TextureData> texturesIGD = new Dictionary<string, TextureData>();
        private static Dictionary<string, TextureData> texturesOpen = new Dictionary<string, TextureData>();
        private static Dictionary<string, TextureData> texturesClose = new Dictionary<string, TextureData>();
        // Held for every read and change of the tables above: a loading thread adds while the main thread draws
        private static object tableLock = new object();
        /// <summary>
        /// Indexed by ParticleTexture value; these entries are not registered in textureLocations,
        /// so Texture cannot find them by name.
        /// </summary>
        public static List<TextureData> particles = new List<TextureData>();

        /// <summary>
        /// Names whose content load failed in GetThisTexture, kept so they can be loaded from .png
        /// files later.
        /// </summary>
        public static List<string> pngs = new List<string>();

        /// <summary>
        /// Returns the textureInformation associated with the textureName.  If none exists,
        /// crash the game.
        /// </summary>
        /// <param name="key">Name of the texture</param>
        /// <returns></returns>
        public static TextureData Texture(string key)
        {
            lock (tableLock)
            {
                TextureData textureToReturn = null;
                // An unknown name is logged and then a null reference is dereferenced, which
                // throws NullReferenceException; the lock is released as the exception leaves the
                // lock block.
                if (!textureLocations.ContainsKey(key))
                {
                    Game1.debugger.AddDebugMessage("***" + key + " was not found in the TextureManager.  Crashing now...***", 
                        Debugger.DebugType.General);
                    Orb o = null; o.ToString();
                }
                // The same forced crash covers a name whose list of managers is empty.
                if (textureLocations[key].Count == 0)
                {
                    Game1.debugger.AddDebugMessage("***" + key + " was not found in the TextureManager.  Crashing now...***",
                        Debugger.DebugType.General);
                    Orb o = null; o.ToString();
                }
                // When a name is held by several managers, the earliest registration wins.
                switch (textureLocations[key][0])
                {
                    case ContentManagers.General:
                        if (texturesGeneral.TryGetValue(key, out textureToReturn))
                            return textureToReturn;
                        break;
                    case ContentManagers.InGameDisplays:
                        if (texturesIGD.TryGetValue(key, out textureToReturn))
                            return textureToReturn;
                        break;
                    case ContentManagers.OpenCutscene:
                        if (texturesOpen.TryGetValue(key, out textureToReturn))
                            return textureToReturn;
                        break;
                    case ContentManagers.CloseCutscene:
                        if (texturesClose.TryGetValue(key, out textureToReturn))
                            return textureToReturn;
                        break;
                }
                // Reached when the name is listed for a manager but that manager's table has no
                // entry for it, so callers can receive null.
                return null;
            }
        }

        /// <summary>
        /// Tells whether the corresponding particle is a blast.
        /// </summary>
        /// <param name="textureOffset">Which particle it corresponds to</param>
        /// <returns>Whether or not it is a blast.</returns>
        public static bool IsBlast(int textureOffset)
        {
            // Blast1 to Blast3 are the enum values 6, 7 and 8 by default numbering, so this
            // compares against those three offsets.
            return (textureOffset == (int)ParticleTexture.Blast1 || textureOffset == (int)ParticleTexture.Blast2
                || textureOffset == (int)ParticleTexture.Blast3);
        }

        public enum ParticleTexture
        {
            WhiteParticle,
            RedParticle,
            PurpleParticle,
            Sparkle1,
            Sparkle2,
            Sparkle3,
            Blast1,
            Blast2,
            Blast3,
            /// <summary>
            /// Not a texture: it marks the count of entries above, 9, and bounds the loop in
            /// LoadParticles.
            /// </summary>
            ParticleMax
        }
        /// <summary>
        /// Loads pulse waves and particles into the General content manager.
        /// </summary>
        public static void LoadParticles()
        {
            // Relies on particles starting empty, so the entry added in pass i is particles[i] and
            // matches ParticleTexture value i.
            for (int i = 0; i < (int)ParticleTexture.ParticleMax; i++)
            {
                String filename = "";
                ParticleTexture offset = (ParticleTexture)i;
                switch (offset)
                {
                    case ParticleTexture.WhiteParticle:
                        filename = "WhiteParticle";
                        break;
                    case ParticleTexture.RedParticle:
                        filename = "RedParticle";
                        break;
                    case ParticleTexture.PurpleParticle:
                        filename = "PurpleParticle";
                        break;
                    case ParticleTexture.Sparkle1:
                        filename = "Sparkle1";
                        break;
                    case ParticleTexture.Sparkle2:
                        filename = "Sparkle2";
                        break;
                    case ParticleTexture.Sparkle3:
                        filename = "Sparkle3";
                        break;
                    case ParticleTexture.Blast1:
                        filename = "Blast1";
                        break;
                    case ParticleTexture.Blast2:
                        filename = "Blast2";
                        break;
                    case ParticleTexture.Blast3:
                        filename = "Blast3";
                        break;
                }
                // Particles load straight through the General content manager without the table
                // lock and without any entry in textureLocations.
                particles.Add(new TextureData());
                particles[i].texture = Game1.Instance.Content.Load<Texture2D>(filename);
                particles[i].rectangle = new Rectangle(0, 0, particles[i].texture.Width, particles[i].texture.Height);
                // The origin uses integer division, so a 91x60 texture gets the origin (45, 30).
                particles[i].origin = new Vector2(particles[i].texture.Width / 2, particles[i].texture.Height / 2);
                particles[i].loaded = true;
            }
        }

        public enum ContentManagers
        {
            General,
            InGameDisplays,
            OpenCutscene,
            CloseCutscene
        }
        /// <summary>
        /// Puts the texture into the content class to call it later.
        /// </summary>
        /// <param name="manager">The content class it is loaded into</param>
        /// <param name="textureName">The name of the texture.png</param>
        public static void GetTexture(ContentManagers manager, string textureName)
        {
            // If this manager already holds the name, the call does nothing, so repeated requests
            // do not reload the asset or add a second location entry.
            lock (tableLock)
            {
                if (textureLocations.ContainsKey(textureName) && textureLocations[textureName].Contains(manager))
                    return;
            }

            Game1.debugger.AddDebugMessage("Attempting to load the texture " + textureName + " into the manager " + manager,
                Debugger.DebugType.ImageLoading);
            // The load runs outside the lock, so drawing on another thread is not blocked while
            // the asset is read from disk.
            Texture2D texture = GetThisTexture(manager, textureName);
            lock (tableLock)
            {
                // A failed load returns null and records nothing here; GetThisTexture has already
                // queued the name in pngs.
                if (texture != null)
                {
                    // The location is recorded before the table entry, both inside the same lock,
                    // so Texture never sees one without the other.
                    AddToTextureLocations(textureName, manager);
                    switch (manager)
                    {
                        case ContentManagers.General:
                            // Dictionary.Add throws if the name is already in this table; the
                            // rectangle covers the whole texture and the origin is its centre.
                            texturesGeneral.Add(textureName, new TextureData());
                            texturesGeneral[textureName].texture = texture;
                            texturesGeneral[textureName].rectangle = new Rectangle(0, 0,
                                texturesGeneral[textureName].texture.Width, texturesGeneral[textureName].texture.Height);
                            texturesGeneral[textureName].origin = new Vector2(texturesGeneral[textureName].texture.Width / 2,
                                texturesGeneral[textureName].texture.Height / 2);
                            texturesGeneral[textureName].loaded = true;
                            break;
                        case ContentManagers.InGameDisplays:
                            texturesIGD.Add(textureName, new TextureData());
                            texturesIGD[textureName].texture = texture;
                            texturesIGD[textureName].rectangle = new Rectangle(0, 0,
                                texturesIGD[textureName].texture.Width, texturesIGD[textureName].texture.Height);
                            texturesIGD[textureName].origin = new Vector2(texturesIGD[textureName].texture.Width / 2,
                                texturesIGD[textureName].texture.Height / 2);
                            texturesIGD[textureName].loaded = true;
                            break;
                        case ContentManagers.OpenCutscene:
                            texturesOpen.Add(textureName, new TextureData());
                            texturesOpen[textureName].texture = texture;
                            texturesOpen[textureName].rectangle = new Rectangle(0, 0,
                                texturesOpen[textureName].texture.Width, texturesOpen[textureName].texture.Height);
                            texturesOpen[textureName].origin = new Vector2(texturesOpen[textureName].texture.Width / 2,
                                texturesOpen[textureName].texture.Height / 2);
                            texturesOpen[textureName].loaded = true;
                            break;
                        case ContentManagers.CloseCutscene:
                            texturesClose.Add(textureName, new TextureData());
                            texturesClose[textureName].texture = texture;
                            texturesClose[textureName].rectangle = new Rectangle(0, 0,
                                texturesClose[textureName].texture.Width, texturesClose[textureName].texture.Height);
                            texturesClose[textureName].origin = new Vector2(texturesClose[textureName].texture.Width / 2,
                                texturesClose[textureName].texture.Height / 2);
                            texturesClose[textureName].loaded = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares for the game to load a texture from a png at run. (cue surprised noises)
        /// </summary>
        /// <param name="textureKey">Texture to load</param>
        /// <returns>False if already loaded; true otherwise</returns>
        public static bool AddTextureFromPNG(string textureKey)
        {
            lock (tableLock)
            {
                // The check is on the General table only; a name held by another manager still
                // gets a General entry.
                if (texturesGeneral.ContainsKey(textureKey))
                    return false;
                AddToTextureLocations(textureKey, ContentManagers.General);
                // The entry is a placeholder with a null texture and loaded left false, which
                // Texture returns as is until something fills it in.
                texturesGeneral.Add(textureKey, new TextureData());
                return true;
            }
        }
        /// <summary>
        /// Logs the fact that a content manager has loaded a certain texture.
        /// </summary>
        /// <param name="textureKey">The texture loaded.</param>
        /// <param name="manager">The content manager the texture was loaded into.</param>
        private static void AddToTextureLocations(string textureKey, ContentManagers manager)
        {
            // Monitor locks are re-entrant, so this works when called from GetTexture or
            // AddTextureFromPNG while they already hold tableLock.
            lock (tableLock)
            {
                if (!textureLocations.ContainsKey(textureKey))
                {
                    textureLocations.Add(textureKey, new List<ContentManagers>());
                }
                // Appends to the end, so a name's first registered manager stays the one Texture
                // uses.
                textureLocations[textureKey].Add(manager);
            }
        }

        /// <summary>
        /// Removes all of the textures in this content manager.
        /// </summary>
        /// <param name="manager"></param>
        public static void RemoveTextures(ContentManagers manager)
        {
            // Each case unloads the real content manager first and then clears the matching table,
            // so no table entry is left pointing at an unloaded texture.
            switch (manager)
            {
                case ContentManagers.General:
                    Game1.debugger.AddDebugMessage("Unloading all content from General.", Debugger.DebugType.ImageLoading);
                    Game1.Instance.Content.Unload();
                    lock (tableLock)
                        texturesGeneral.Clear();
                    break;
                case ContentManagers.OpenCutscene:
                    Game1.debugger.AddDebugMessage("Unloading all content from Cutscene In.", Debugger.DebugType.ImageLoading);
                    Game1.Instance.contentOpenCutscene.Unload();
                    lock (tableLock)
                        texturesOpen.Clear();
                    break;
                case ContentManagers.CloseCutscene:
                    Game1.debugger.AddDebugMessage("Unloading all content from Cutscene Out.", Debugger.DebugType.ImageLoading);
                    Game1.Instance.contentCloseCutscene.Unload();
                    lock (tableLock)
                        texturesClose.Clear();
                    break;
                case ContentManagers.InGameDisplays:
                    Game1.debugger.AddDebugMessage("Unloading all content from In Game Displays.", Debugger.DebugType.ImageLoading);
                    Game1.Instance.contentInGameDisplays.Unload();
                    lock (tableLock)
                        texturesIGD.Clear();
                    break;
            }
            //Astute students may notice the odd LINQ statement here.  Made necessary by the collection being modified inside of the loop.
            lock (tableLock)
            {
                // A snapshot of the keys is taken because removing an entry from a Dictionary
                // while enumerating its keys throws InvalidOperationException.
                List<string> keys = textureLocations.Keys.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    String s = keys[i];
                    if (textureLocations[s].Contains(manager))
                    {
                        // List.Remove drops only the first occurrence of this manager in the
                        // name's list.
                        textureLocations[s].Remove(manager);
                    }
                    // A name with no managers left is removed entirely, so a later Texture call on
                    // it takes the crash path.
                    if (textureLocations[s].Count == 0)
                    {
                        Game1.debugger.AddDebugMessage("--Texture " + s +
                            " is no longer available.", Debugger.DebugType.ImageLoading);
                        textureLocations.Remove(s);
                    }
                }
            }
        }

        public static void OutputTextures()
        {
            // Writes every registered texture name, one per line, to TextureOutput.txt in the
            // working directory, replacing any earlier file.
            using (TextWriter tw = new StreamWriter("TextureOutput.txt"))
            {
                lock (tableLock)
                {
                    foreach (String s in textureLocations.Keys)
                    {
                        tw.WriteLine(s);
                    }
                }
                tw.Flush();
                tw.Close();
            }
        }
        /// <summary>
        /// Gets the texture with the name you provide.  Expected to load from .xnb first, 
        /// then from .png file.
        /// </summary>
        /// <param name="manager">The ContentManager you want to store it in.</param>
        /// <param name="textureName">Name of the .png file.</param>
        /// <returns>The Texture2D you want to use.</returns>
        private static Texture2D GetThisTexture(ContentManagers manager, string textureName)
        {
            // Passes true, so a failed load always queues the name in pngs.
            return GetThisTexture(manager, textureName, true);
        }
        /// <summary>
        /// Gets the texture with the name you provide.
        /// </summary>
        /// <param name="manager">The ContentManager you want to store it in.</param>
        /// <param name="textureName">Name of the .png file.</param>
        /// <param name="tryToLoadAsPNG">Whether or not to check for .png file first.</param>
        /// <returns>The Texture2D you want to use.</returns>
        private static Texture2D GetThisTexture(ContentManagers manager, string textureName, bool tryToLoadAsPNG)
        {
            try
            {
                // Each manager loads through its own ContentManager, so unloading one does not
                // touch assets held by another.
                switch (manager)
                {
                    case ContentManagers.General:
                        return Game1.Instance.Content.Load<Texture2D>(textureName);
                    case ContentManagers.InGameDisplays:
                        return Game1.Instance.contentInGameDisplays.Load<Texture2D>(textureName);
                    case ContentManagers.CloseCutscene:
                        return Game1.Instance.contentCloseCutscene.Load<Texture2D>(textureName);
                    case ContentManagers.OpenCutscene:
                        return Game1.Instance.contentOpenCutscene.Load<Texture2D>(textureName);
                    // Only reached for a value outside the four declared managers, such as an int
                    // cast to the enum; it falls back to the General content manager.
                    default:
                        return Game1.Instance.Content.Load<Texture2D>(textureName);
                }
            }
            catch (Exception) //File doesn't exist so load it dynamically.
            {
                // Any exception from Load, such as a missing asset, lands here; the name is queued
                // only when the caller asked for the png fallback.
                if (tryToLoadAsPNG)
                {
                    Game1.debugger.AddDebugMessage(textureName + " will be loaded as a png.", Debugger.DebugType.ImageLoading);
                    pngs.Add(textureName);
                }
                // Null tells GetTexture to skip recording the texture.
                return null;
            }
        }
    }
}
