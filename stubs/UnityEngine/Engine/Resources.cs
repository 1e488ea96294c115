// Stand-in for Unity's Resources (UnityEngine): images under the Resources folder shipped next to the game's assembly.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // Resources.Load<Sprite>("Heath/heath"): a sprite named after the file, the texture sized from the image; missing: null.
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        static Object Load(string path, Type type)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar) + ".png");
            if (!File.Exists(file)) return null;
            (int w, int h) = Png.Size(File.ReadAllBytes(file));
            Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false) { name = Path.GetFileNameWithoutExtension(file) };
            if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
            if (!type.IsAssignableFrom(typeof(Sprite))) return null;
            Sprite sprite = Sprite.Create(tex, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f));
            sprite.name = tex.name;
            return sprite;
        }
    }

    internal static class Png
    {
        // Width and height from a PNG's IHDR chunk (bytes 16..23, big-endian); (0, 0) when it is not a PNG.
        internal static (int, int) Size(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[12] != (byte)'I' || data[13] != (byte)'H') return (0, 0);
            return (BigEndian(data, 16), BigEndian(data, 20));
        }

        static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
    }
}
