// Stands in for Unity's UI graphics and layout (UnityEngine.UI): nothing is drawn or laid out; each
// component only holds the values the game gives it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Null is stored as null here, unlike Unity's Text, which stores an empty string.
        /// </summary>
        public virtual string text { get => m_Text; set => m_Text = value; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        /// <summary>Kept within 0 to 1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] bool m_Horizontal = true;
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public Vector2 normalizedPosition { get; set; }
    }

    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }

    /// <summary>The layout passes are left to subclasses; this one places nothing.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        /// <summary>
        /// A count below 1 is kept as given in this stub, unlike Unity, which raises it to 1.
        /// </summary>
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value; }

        // Runs the layout passes, then places the active children in cells, row by row from the
        // top left, as Unity's canvas update does before drawing.
        void LateUpdate()
        {
            CalculateLayoutInputHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutHorizontal();
            SetLayoutVertical();
            var items = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).gameObject.activeSelf) items.Add(transform.GetChild(i));
            // Flexible makes one row of all active children here, where Unity fits as many columns
            // as the width allows; FixedRowCount gives ceil(count / rows) columns: 5 children over
            // 2 rows make 3.
            int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                : m_Constraint == Constraint.FixedRowCount ? (items.Count + m_ConstraintCount - 1) / m_ConstraintCount : items.Count;
            for (int i = 0; i < items.Count; i++)
                items[i].localPosition = new Vector3(padding.left + (i % columns) * (m_CellSize.x + m_Spacing.x) + m_CellSize.x / 2,
                    -(padding.top + i / columns * (m_CellSize.y + m_Spacing.y) + m_CellSize.y / 2), 0);
        }
    }
}
