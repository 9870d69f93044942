/*
 * Stand-in for the engine's Application: the folders the game reads and writes, which the host
 * sets with Configure, and Quit and OpenURL. It plays a device build: isEditor is false.
 */
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        private static string s_StreamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");
        private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "client_data");
        private static string s_TemporaryCachePath = Path.Combine(Path.GetTempPath(), "client_cache");

        /// <summary>Host entry: the game's folders, as the player's settings give them.</summary>
        public static void Configure(string dataPath, string streamingAssetsPath, string persistentDataPath, string temporaryCachePath)
        {
            s_DataPath = dataPath;
            s_StreamingAssetsPath = streamingAssetsPath;
            s_PersistentDataPath = persistentDataPath;
            s_TemporaryCachePath = temporaryCachePath;
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(temporaryCachePath);
            PlayerPrefs.Reload();
        }

        public static string dataPath { get { return s_DataPath; } }
        public static string streamingAssetsPath { get { return s_StreamingAssetsPath; } }
        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        public static string temporaryCachePath { get { return s_TemporaryCachePath; } }

        public static bool isEditor { get { return false; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>Asks the host to end the player after this frame.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }

        /// <summary>A device would open the browser; here the address is only logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
