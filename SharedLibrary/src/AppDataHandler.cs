using System;
using System.IO;
using System.Reflection;
using log4net;

namespace SharedLibrary
{
    /// <summary>
    /// This class handles the caching of the Jsession ID
    /// </summary>
    public class AppDataHandler
    {
        // Define Logger
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Set Paths
        static private string appDataPath;
        /// <summary>
        /// Cache file kept in the DRARAVAN folder under the roaming application data folder; it holds
        /// one session, overwritten on every save.
        /// </summary>
        static string cacheFilename = "session.cfg";

        /// <summary>
        /// Assign the appData path.
        /// </summary>
        public AppDataHandler()
        {
            // appDataPath is static but assigned only here, so an instance must be constructed
            // before the static DeleteSessionAndTuid is called.
            appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appDataPath = Path.Combine(appDataPath, "DRARAVAN");

            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }
        }

        /// <summary>
        /// Get the JSession ID from cache.
        /// </summary>
        /// <returns>Jsession ID</returns>
        public JSONSessionAppData GetJsessionInfo()
        {
            // JSession File exists ?
            string cachePath = Path.Combine(appDataPath, cacheFilename);

            if (!File.Exists(cachePath))
            {
                return null;
            }
            else
            {
                // A corrupt or unreadable cache file is logged and treated the same as a missing
                // one, so callers only have to handle null.
                try
                {
                    // read the cached JSession
                    return JSONFunctions.DeserializeJSon<JSONSessionAppData>(File.ReadAllText(cachePath));
                }
                catch (Exception e)
                {
                    log.Error("unable to get extract app data", e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Save the jsession id in app cache for later use.
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="name">name</param>
        /// <param name="jsession">jsession id</param>
        /// <param name="draravanTuid">draravanTuid</param>
        /// <returns>true if successful, false if exception</returns>
        public bool SaveSessionInfo(string username, string name, string jsession, string draravanTuid)
        {
            //save in file
            JSONSessionAppData appData = new JSONSessionAppData(username, name, jsession, draravanTuid);
            string filePath = Path.Combine(appDataPath, cacheFilename);

            try
            {
                string data = JSONFunctions.SerializeJSon<JSONSessionAppData>(appData, false);
                // WriteAllText replaces the whole file, so an earlier session never survives a
                // successful save.
                File.WriteAllText(filePath, data);
            }
            catch (Exception e)
            {
                log.Error("unable to get JSON app data", e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// overwrites the jsession cache file keeping only the username and clears the current jsession id
        /// </summary>
        public static void DeleteSessionAndTuid(string username)
        {
            string filePath = Path.Combine(appDataPath, cacheFilename);
            // Only the username survives; the other fields are written as empty strings, not null.
            string json = JSONFunctions.SerializeJSon(new JSONSessionAppData(username, "", "", ""), false);

            // Unlike SaveSessionInfo, write errors here are not caught and reach the caller.
            File.WriteAllText(filePath, json);
            // Clears the in-memory session too, so the process state matches the file.
            DocInfo.jsessionId = null;
        }
    }
}
