// Stand-in for UnityEngine.UI's layout components (CanvasScaler, layout groups, fitters, LayoutRebuilder):
// they hold their settings; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        [SerializeField]
        private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField]
        protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField]
        protected float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set
            {
                // Unity keeps both sides at least 0.00001.
                m_ReferenceResolution = new Vector2(Mathf.Max(value.x, 0.00001f), Mathf.Max(value.y, 0.00001f));
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();
        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;
        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;
        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;
        [SerializeField]
        protected bool m_ChildControlWidth = true;
        [SerializeField]
        protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField]
        protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField]
        protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField]
        protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField]
        protected int m_ConstraintCount = 2;

        public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }
        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField]
        protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField]
        protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        /// <summary>
        /// Unity sets the rect's size to its content's minimum or preferred size here; in this stub
        /// both calls do nothing, so the fit modes have no effect.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        [SerializeField]
        private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField]
        private float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; } }
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// Unity lays out everything under the root, or queues it for layout; here both calls do
        /// nothing, so group and fitter settings never move or resize anything.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
