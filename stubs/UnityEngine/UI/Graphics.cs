// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image, RawImage, masks, mesh effects): they hold
// their state in serialized fields and draw nothing; preferred sizes are estimates from text and sprites.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;
        [NonSerialized]
        private RectTransform m_RectTransform;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; SetMaterialDirty(); } }
        /// <summary>
        /// Unity's Graphic returns a shared white texture here; this stub gives null.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // Nothing is drawn, so there is nothing to rebuild.
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField]
        private bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Text : MaskableGraphic
    {
        private static readonly Regex s_RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;
        [SerializeField]
        private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField]
        private bool m_RichText = true;
        [SerializeField]
        private bool m_BestFit;
        [SerializeField]
        private int m_MinSize = 10;
        [SerializeField]
        private int m_MaxSize = 40;
        [SerializeField]
        private float m_LineSpacing = 1f;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; SetVerticesDirty(); }
        }

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }

        // Estimate: wide (CJK) characters take one em, others half an em; lines are fontSize * lineSpacing high.
        private float CharWidth(char c)
        {
            return (c >= '\u2E80' ? 1f : 0.5f) * m_FontSize;
        }

        private string[] Lines()
        {
            string shown = m_RichText ? s_RichTag.Replace(m_Text, string.Empty) : m_Text;
            return shown.Split('\n');
        }

        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in Lines())
                {
                    float width = 0f;
                    foreach (char c in line)
                    {
                        width += CharWidth(c);
                    }
                    widest = Mathf.Max(widest, width);
                }
                return widest;
            }
        }

        // Lines wrap at the rect's width when it has one.
        public virtual float preferredHeight
        {
            get
            {
                float maxWidth = rectTransform != null ? rectTransform.rect.width : 0f;
                int count = 0;
                foreach (string line in Lines())
                {
                    count++;
                    float width = 0f;
                    foreach (char c in line)
                    {
                        float w = CharWidth(c);
                        if (maxWidth > 0f && width > 0f && width + w > maxWidth)
                        {
                            count++;
                            width = 0f;
                        }
                        width += w;
                    }
                }
                return count * m_FontSize * m_LineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField]
        private Sprite m_Sprite;
        [NonSerialized]
        private Sprite m_OverrideSprite;
        [SerializeField]
        private Type m_Type = Type.Simple;
        [SerializeField]
        private bool m_PreserveAspect;
        [SerializeField]
        private bool m_FillCenter = true;
        [SerializeField]
        private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField]
        private float m_FillAmount = 1f;
        [SerializeField]
        private bool m_FillClockwise = true;
        [SerializeField]
        private int m_FillOrigin;
        [SerializeField]
        private float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public float pixelsPerUnitMultiplier { get { return m_PixelsPerUnitMultiplier; } set { m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); } }

        /// <summary>
        /// When there is no sprite, Unity falls back to the material's main texture or a white
        /// texture; this stub gives null.
        /// </summary>
        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }

        // Sprite pixels at one pixel per unit, as with Unity's default 100/100 pixels per unit.
        public virtual float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }
        /// <summary>
        /// The image type is ignored here; Unity gives a sliced or tiled image the sprite's border
        /// (minimum) size instead of its full rect.
        /// </summary>
        public virtual float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }

        public override void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null)
            {
                // Unity first sets anchorMax to anchorMin, so that sizeDelta becomes the whole
                // size, and then sets the size; this stub leaves the anchors as they are.
                rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;
        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }

        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
            {
                // Unity rounds each side to whole pixels and first sets anchorMax to anchorMin;
                // this stub does neither. For example, a 100-pixel-wide texture with a uv width of
                // 0.333 gives 33.3 here and 33 in Unity.
                rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            }
        }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField]
        private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }

    public class RectMask2D : UIBehaviour
    {
    }

    // Vertices of a graphic's mesh; graphics here build none, so effects see an empty helper.
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public int currentVertCount { get { return m_Vertices.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Vertices[i] = vertex;
        }

        public void Clear()
        {
            m_Vertices.Clear();
        }

        public void Dispose()
        {
            m_Vertices.Clear();
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
