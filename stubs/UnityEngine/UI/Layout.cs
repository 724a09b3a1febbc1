// Stand-in for the Unity engine: UnityEngine.UI layout (ILayoutSelfController, the LayoutGroup family, LayoutElement,
// LayoutRebuilder). Layout groups hold their settings; a grid places its active children in one column of cells from
// its top (after the padding, a spacing between them) each frame, and as a scroll view's content holds them all; the
// others arrange nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutSelfController
    {
    }

    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding => m_Padding;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public int constraintCount
        {
            get => m_ConstraintCount;
            set => m_ConstraintCount = Mathf.Max(1, value);
        }

        protected virtual void LateUpdate()
        {
            var row = 0;
            var scroll = GetComponentInParent<ScrollRect>();
            if (scroll != null && scroll.content == transform)
            {
                // A scroll view's content holds all its rows from the top of the view (the editor's content is sized
                // to them), so that the view scrolls over them.
                var content = (RectTransform)transform;
                var rows = 0;
                foreach (Transform child in transform)
                {
                    rows += child.gameObject.activeSelf ? 1 : 0;
                }
                content.anchorMin = new Vector2(0f, 1f);
                content.anchorMax = Vector2.one;
                content.pivot = new Vector2(0.5f, 1f);
                content.sizeDelta = new Vector2(0f, m_Padding.top + m_Padding.bottom + rows * m_CellSize.y + Mathf.Max(0, rows - 1) * m_Spacing.y);
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf && child is RectTransform cell)
                {
                    cell.anchorMin = cell.anchorMax = new Vector2(0f, 1f);
                    cell.sizeDelta = m_CellSize;
                    cell.anchoredPosition = new Vector2(m_CellSize.x * cell.pivot.x,
                        -m_Padding.top - row++ * (m_CellSize.y + m_Spacing.y) - m_CellSize.y * (1f - cell.pivot.y));
                }
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;

        public virtual bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }
    }

    /// <summary>Nothing is laid out here: a rebuild asked for changes nothing.</summary>
    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
