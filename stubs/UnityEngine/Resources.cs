// Stand-in for UnityEngine.Resources and TextAsset: assets read from data/Resources under the app folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        sealed class Loader
        {
            internal Type type;
            internal string ext;
            internal Func<string, Type, Object> load;
        }

        static readonly List<Loader> loaders = new List<Loader>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExts = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        public static string Root => Path.Combine(AppContext.BaseDirectory, "data", "Resources");

        // Other stand-in parts: a file loader for their asset type, registered from that type's static constructor
        // (Load runs the class constructors of the requested type and its bases first).
        internal static void AddLoader(Type assetType, string extension, Func<string, Type, Object> load)
            => loaders.Add(new Loader { type = assetType, ext = extension, load = load });

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out Object c) && c) return c;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            // Looks for a loose file under Root with one of the known extensions, where Unity
            // reads assets packed into the build.
            string basePath = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            Object o = null;
            foreach (Loader l in loaders.ToArray())
            {
                if (!type.IsAssignableFrom(l.type) && !l.type.IsAssignableFrom(type)) continue;
                if (File.Exists(basePath + l.ext)) { o = l.load(basePath + l.ext, type); if (o != null) break; }
            }
            if (o == null && type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in textExts)
                    if (File.Exists(basePath + ext)) { o = new TextAsset(File.ReadAllBytes(basePath + ext)); break; }
            if (o == null || !type.IsInstanceOfType(o)) return null;
            if (o.name == "") o.name = Path.GetFileName(path);
            cache[key] = o;
            return o;
        }

        internal static void ResetState()
        {
            cache.Clear();
        }
    }
}
