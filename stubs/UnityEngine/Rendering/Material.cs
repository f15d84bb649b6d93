// Stand-in for UnityEngine.Material, Texture, Texture2D, Sprite and Rendering.BlendMode: asset data kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> props;
        readonly HashSet<string> keywords;
        readonly Dictionary<string, string> tags;

        /// <summary>
        /// Takes no shader, unlike Unity, where a new Material needs a Shader or a source Material.
        /// </summary>
        public Material()
        {
            props = new Dictionary<string, object>();
            keywords = new HashSet<string>();
            tags = new Dictionary<string, string>();
        }

        public Material(Material source)
        {
            name = source.name;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
            renderQueue = source.renderQueue;
        }

        public int renderQueue { get; set; } = -1;

        public Color color { get => Get("_Color", Color.white); set => props["_Color"] = value; }
        public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => props["_MainTex"] = value; }
        public Vector2 mainTextureOffset { get => Get("_MainTex_Offset", Vector2.zero); set => props["_MainTex_Offset"] = value; }

        public void SetFloat(string name, float value) => props[name] = value;
        public void SetInt(string name, int value) => props[name] = (float)value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public void SetOverrideTag(string tag, string val) => tags[tag] = val;

        T Get<T>(string name, T fallback) => props.TryGetValue(name, out object v) && v is T t ? t : fallback;
    }

    public class Texture : Object { }

    /// <summary>
    /// Holds no pixels and takes no size, unlike Unity's Texture2D, whose constructors need a width
    /// and a height.
    /// </summary>
    public class Texture2D : Texture { }

    public sealed class Sprite : Object { }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
