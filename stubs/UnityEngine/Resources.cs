// Stand-in for UnityEngine.Resources: reads the Resources/ folder beside the program. A
// ScriptableObject comes from "<path>.json" (its fields, as JsonUtility reads them), a Sprite from
// "<path>.png", a GameObject from the prefabs registered with EngineLoop.CreatePrefab; a missing
// path gives null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Root, path);
            if (typeof(T) == typeof(GameObject))
            {
                return EngineLoop.FindPrefab(path) as T;
            }
            if (typeof(T) == typeof(Sprite))
            {
                return File.Exists(file + ".png") ? new Sprite(Path.GetFileName(path)) as T : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".json"))
            {
                T asset = (T)Activator.CreateInstance(typeof(T), true);
                JsonUtility.Overwrite(File.ReadAllText(file + ".json"), asset);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            string folder = Path.Combine(Root, path);
            if (typeof(T) == typeof(Sprite) && Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder, "*.png");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    result.Add(new Sprite(Path.GetFileNameWithoutExtension(file)) as T);
                }
            }
            return result.ToArray();
        }
    }
}
