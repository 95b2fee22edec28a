// Stand-in for UnityEngine.Application, Screen and SystemLanguage: a player build (not the editor),
// the system language from the current culture, and the data folder (GAME_DATA_DIR, else a folder
// under the user's local application data) as persistentDataPath.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        German = 15,
        Unknown = 42
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static bool isEditor
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "de":
                        return SystemLanguage.German;
                    case "en":
                        return SystemLanguage.English;
                    default:
                        return SystemLanguage.Unknown;
                }
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    // A fixed 16:9 landscape screen.
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }
}
