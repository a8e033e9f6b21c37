// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: loads <Application.dataPath>/**/Resources/<path>.<ext> files; a missing prefab, image or audio clip loads as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes => (byte[])m_Bytes.Clone();
        public string text => new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd();
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This stub only constructs the object, unlike Unity, whose CreateInstance also runs the
        /// new object's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public static class Resources
    {
        static readonly string[] TextExts = { ".json", ".txt", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml" };
        static readonly string[] ImageExts = { ".png", ".jpg", ".jpeg" };

        static string s_Root;
        static Dictionary<string, List<string>> s_Files;                       // "dir/name" (lower case) -> files
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(); // kind + path -> asset

        internal static void ClearCache()
        {
            s_Cache.Clear();
            s_Files = null;
        }

        static Dictionary<string, List<string>> Files
        {
            get
            {
                string root = Application.dataPath;
                if (s_Files != null && s_Root == root) return s_Files;
                s_Root = root;
                s_Files = new Dictionary<string, List<string>>();
                if (!Directory.Exists(root)) return s_Files;
                foreach (string dir in Directory.EnumerateDirectories(root, "Resources", SearchOption.AllDirectories))
                    foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (file.EndsWith(".meta")) continue;
                        string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
                        string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!s_Files.TryGetValue(key, out List<string> list)) s_Files[key] = list = new List<string>();
                        list.Add(file);
                    }
                return s_Files;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path.Trim('/').ToLowerInvariant();
            if (Files.TryGetValue(key, out List<string> files))
                foreach (string file in files)
                {
                    Object o = LoadFile(file, systemTypeInstance);
                    if (o != null) return o;
                }
            // Unity returns null for a path it cannot find. From here on, this stub instead
            // returns a blank placeholder for a missing sprite, texture, audio clip, prefab or
            // untyped asset, and returns null only for other types.
            if (systemTypeInstance == typeof(Sprite)) return Cached("blank-sprite:" + key, () => BlankSprite(Path.GetFileName(key)));
            if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                return Cached("blank-texture:" + key, () => BlankSprite(Path.GetFileName(key)).texture);
            if (systemTypeInstance == typeof(AudioClip))
                return Cached("blank-clip:" + key, () => new AudioClip { name = Path.GetFileName(path.Trim('/')) });
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
                return Cached("prefab:" + key, () =>
                {
                    string name = path.TrimEnd('/').Split('/').Last();
                    return Serialization.Placeholder(name, Serialization.FindScript(name), null, 0);
                });
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.Trim('/').ToLowerInvariant();
            if (prefix.Length > 0) prefix += "/";
            return Files.Where(kv => kv.Key.StartsWith(prefix)).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .SelectMany(kv => kv.Value).Select(f => LoadFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// This body is empty in this stub, unlike Unity, which unloads assets that are no longer
        /// referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (TextExts.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
                return Cached("text:" + file, () => new TextAsset(File.ReadAllBytes(file)) { name = name });
            if (!ImageExts.Contains(ext)) return null;
            if (type == typeof(Sprite))
                return Cached("sprite:" + file, () =>
                {
                    Texture2D tex = (Texture2D)LoadFile(file, typeof(Texture2D));
                    Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    s.name = name;
                    return s;
                });
            if (type.IsAssignableFrom(typeof(Texture2D)))
                return Cached("texture:" + file, () =>
                {
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = name;
                    return tex;
                });
            return null;
        }

        static Object Cached(string key, Func<Object> load)
        {
            if (!s_Cache.TryGetValue(key, out Object o) || !o) s_Cache[key] = o = load();
            return o;
        }

        // Blank art: a small white texture and a sprite over it.
        internal static Sprite BlankSprite(string name)
        {
            var tex = new Texture2D(4, 4) { name = name };
            Sprite s = Sprite.Create(tex, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }
}
