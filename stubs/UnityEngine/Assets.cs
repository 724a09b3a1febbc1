// Stand-in for the Unity engine: asset types (TextAsset, Texture, Texture2D, Sprite, AudioClip, Material, Shader,
// AnimationClip, RuntimeAnimatorController, ScriptableObject). Art carries only its
// name and size here: nothing is drawn or played. A controller lists its clips (a blank one holds one blank clip).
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

        public int width => m_Width;

        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "UnityWhite" };

        /// <summary>The image of the file, with the size read from a PNG header (other data give 1x1).</summary>
        internal static Texture2D FromFile(string path, string name)
        {
            var t = new Texture2D(1, 1) { name = name };
            var data = File.ReadAllBytes(path);
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                t.m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                t.m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return t;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;

        private Sprite()
        {
        }

        /// <summary>The pivot is not kept: nothing here places sprites by it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, name = texture.name };
        }

        /// <summary>A blank sprite on a 1x1 texture, standing for art that is not here.</summary>
        internal static Sprite Placeholder(string name) =>
            Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        /// <summary>A sprite made by Create has no border.</summary>
        public Vector4 border => Vector4.zero;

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

        public Texture mainTexture { get; set; }

        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => m_Properties[name + "_ST_Offset"] = value;
    }

    public sealed class AnimationClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public class ScriptableObject : Object
    {
    }
}
