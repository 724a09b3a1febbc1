// Stand-in for the Unity engine: UnityEngine.UI Image, RawImage and Text (state holders; Text is what Engine.Dump shows).
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;

        protected Image()
        {
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (!ReferenceEquals(m_Sprite, value))
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        public Sprite overrideSprite
        {
            get => (object)m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                var s = overrideSprite;
                if ((object)s == null)
                {
                    return (object)m_Material != null && (object)m_Material.mainTexture != null ? m_Material.mainTexture : base.mainTexture;
                }
                return s.texture;
            }
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            var s = overrideSprite;
            if ((object)s == null || rectTransform == null)
            {
                return;
            }
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (!ReferenceEquals(m_Texture, value))
                {
                    m_Texture = value;
                    SetAllDirty();
                }
            }
        }

        public override Texture mainTexture => (object)m_Texture != null ? m_Texture : base.mainTexture;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set
            {
                var v = value ?? string.Empty;
                if (m_Text != v)
                {
                    m_Text = v;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }

        internal override string DumpInfo() => "Text \"" + m_Text.Replace("\r", "").Replace("\n", "\\n") + "\"";
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }

    public interface ICanvasRaycastFilter
    {
    }
}
