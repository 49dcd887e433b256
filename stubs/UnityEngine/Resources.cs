// Stands in for Unity's Resources, TextAsset, Sprite and Texture2D: text assets from Resources/ beside the program, blank art, prefabs from the host.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// TextAsset: the file Resources/path.* beside the program. Sprite, Texture2D, AudioClip, RuntimeAnimatorController:
        /// a blank placeholder named after the path (the art is missing). GameObject or a component: the prefab the host
        /// registered under path (or that component of it). Null when there is nothing.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
                if (!Directory.Exists(dir))
                    return null;
                foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
                        continue;
                    byte[] bytes = File.ReadAllBytes(file);
                    return new TextAsset { name = Path.GetFileName(path), bytes = bytes, text = File.ReadAllText(file) };
                }
                return null;
            }
            if (type == typeof(Sprite) || type == typeof(RuntimeAnimatorController))
            {
                Object art = (Object)Activator.CreateInstance(type);
                art.name = path;
                return art;
            }
            if (type == typeof(Texture2D))
                return new Texture2D(1, 1) { name = path };
            if (type == typeof(AudioClip))
                return AudioClip.Create(path, 0, 1, 44100, false);
            GameObject prefab;
            if (!Host.Prefabs.TryGetValue(path, out prefab))
                return null;
            if (type == typeof(GameObject) || type == typeof(Object))
                return prefab;
            return prefab.GetComponent(type);
        }
    }
}
