// Stand-in for the Unity engine: UnityEngine.UI Image, RawImage and Text (state holders; Text is what Engine.Dump shows).
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public override Texture mainTexture
        {
            get
            {
                if ((object)m_Sprite == null)
                {
                    return (object)m_Material != null && (object)m_Material.mainTexture != null ? m_Material.mainTexture : base.mainTexture;
                }
                return m_Sprite.texture;
            }
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if ((object)m_Sprite == null || rectTransform == null)
            {
                return;
            }
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Takes the sprite rect's pixel size as it stands. Unity divides it by the image's
            // pixelsPerUnit, which comes from the sprite and the canvas, so the sizes differ
            // whenever that ratio is not 1.
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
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
            set => m_Text = value ?? string.Empty;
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
