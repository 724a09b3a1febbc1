// Stand-in for the Unity engine: asset types (TextAsset, Texture, Texture2D, RenderTexture, Sprite, AudioClip,
// Font, Material, Shader, AnimationClip, RuntimeAnimatorController, ScriptableObject). Art carries only its
// name and size here: nothing is drawn or played. A controller lists its clips (a blank one holds one blank clip).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes;
            this.name = name;
        }

        /// <summary>The bytes read as UTF-8 (a byte order mark is skipped).</summary>
        public string text
        {
            get
            {
                var b = m_Bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
                {
                    return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                }
                return Encoding.UTF8.GetString(b);
            }
        }

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "UnityWhite" };

        /// <summary>Reads the size from a PNG header; other data leave the size as it was.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            return false;
        }

        internal static Texture2D FromFile(string path, string name)
        {
            var t = new Texture2D(1, 1) { name = name };
            t.LoadImage(File.ReadAllBytes(path));
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight,
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;
        private Vector4 m_Border;

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
                m_Border = border,
                name = (object)texture != null ? texture.name : "",
            };
        }

        /// <summary>A blank sprite on a 1x1 texture, standing for art that is not here.</summary>
        internal static Sprite Placeholder(string name)
        {
            var s = Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public Vector4 border => m_Border;

        /// <summary>Texture coordinates of the rect's corners (bottom-left, top-left, top-right, bottom-right... as a quad).</summary>
        public Vector2[] uv
        {
            get
            {
                var w = (object)m_Texture == null || m_Texture.width == 0 ? 1f : m_Texture.width;
                var h = (object)m_Texture == null || m_Texture.height == 0 ? 1f : m_Texture.height;
                var r = m_Rect;
                return new[]
                {
                    new Vector2(r.xMin / w, r.yMax / h),
                    new Vector2(r.xMax / w, r.yMax / h),
                    new Vector2(r.xMin / w, r.yMin / h),
                    new Vector2(r.xMax / w, r.yMin / h),
                };
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Font : Object
    {
    }

    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        /// <summary>Any shader name is found; shaders carry only their names here.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = (object)shader != null ? shader.name : "";
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        private T Get<T>(string name, T fallback) => m_Properties.TryGetValue(name, out var v) && v is T t ? t : fallback;
        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        public void SetTexture(string name, Texture value) => m_Properties[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 value) => m_Properties[name + "_ST_Offset"] = value;
    }

    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
