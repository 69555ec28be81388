/*
 * Drives the drawing-tool menu: it slides a settings root and three sub panels between open and
 * closed positions with DOTween tweens. Each toggle chooses its direction from the panel's current
 * position within a 50-unit tolerance. Selections write the color id and chuxi size into the
 * CDrawLineForTouch component, which gets a back reference to this manager in Start, and the
 * current-tool icons are tinted with the selected color.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DrawToolsManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_setingBtnRoot;
    [SerializeField]
    private GameObject m_toolsObj;
    [SerializeField]
    private GameObject m_colorObj;
    [SerializeField]
    private GameObject m_chuxiObj;

    [SerializeField]
    private GameObject m_toolsBtn;
    [SerializeField]
    private GameObject m_colorBtn;
    [SerializeField]
    private GameObject m_chuxiBtn;
    [SerializeField]
    public GameObject m_revokeBtn;
    [SerializeField]
    public GameObject m_clearBtn;

    [SerializeField]
    public List<GameObject> m_toolsBtnList = new List<GameObject>();
    [SerializeField]
    public List<GameObject> m_colorBtnList = new List<GameObject>();
    [SerializeField]
    public List<GameObject> m_sizeBtnList = new List<GameObject>();


    /// <summary>
    /// Children 0 and 1 each need a first child carrying an Image; both are tinted with the current
    /// color.
    /// </summary>
    [SerializeField]
    private GameObject m_CurrentTool;

	[SerializeField]
	private CDrawLineForTouch m_drawLineSrc;

    // Use this for initialization
    void Start()
    {
        InitUI();

		// Set after InitUI, so the drawing component gets its back reference only once the menu is
		// laid out.
		m_drawLineSrc.mDrawTMSrc = this;
    }

    void InitUI()
    {
        // Starts closed: tools at x -380, color and chuxi at x -520, settings root at y 900, the
        // same values the toggles treat as closed.
        m_toolsObj.transform.localPosition = new Vector3(-380, m_toolsObj.transform.localPosition.y, m_toolsObj.transform.localPosition.z);
        m_colorObj.transform.localPosition = new Vector3(-520, m_colorObj.transform.localPosition.y, m_colorObj.transform.localPosition.z);
        m_chuxiObj.transform.localPosition = new Vector3(-520, m_chuxiObj.transform.localPosition.y, m_chuxiObj.transform.localPosition.z);
        m_setingBtnRoot.transform.localPosition = new Vector3(m_setingBtnRoot.transform.localPosition.x, 900, m_setingBtnRoot.transform.localPosition.z);

        ShowCurToolById(0);

		// Must run before m_colorList is indexed on the next two lines.
		this.m_drawLineSrc.InitColorList();
        m_CurrentTool.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = this.m_drawLineSrc.m_colorList[this.m_drawLineSrc.m_CurrentColorId];
        m_CurrentTool.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = this.m_drawLineSrc.m_colorList[this.m_drawLineSrc.m_CurrentColorId];
    }

    /// <summary>
    /// Near y 90 it closes to 900; near 900 it opens to 90. A position in between, such as y 500
    /// mid-tween, matches neither, and the call does nothing.
    /// </summary>
    public void SetingBtnRootAnim()
    {
        float pos_y = m_setingBtnRoot.transform.localPosition.y;
        if (Mathf.Abs(pos_y - 90) < 50)
        {
            m_setingBtnRoot.transform.DOLocalMoveY(900, 0.5f);

            // Collapsing the root also closes all sub panels. Tools goes to -380 here, the hidden
            // position its own toggle expects.
            m_toolsObj.transform.DOLocalMoveX(-380, 0.1f);
            m_colorObj.transform.DOLocalMoveX(-520, 0.1f);
            m_chuxiObj.transform.DOLocalMoveX(-520, 0.1f);
        }
        else if (Mathf.Abs(pos_y - 900) < 50)
        {
            m_setingBtnRoot.transform.DOLocalMoveY(90, 0.5f);
        }
    }

    public void ToolsObjAnim()
    {
        float pos_x = m_toolsObj.transform.localPosition.x;
        if (Mathf.Abs(pos_x - (-6)) < 50)
        {
            m_toolsObj.transform.DOLocalMoveX(-380, 0.5f);
        }
        else if (Mathf.Abs(pos_x - (-380)) < 50)
        {
            m_toolsObj.transform.DOLocalMoveX(-6, 0.5f);
        }
    }

    /// <summary>
    /// An id outside m_colorList, such as -1, leaves the color unchanged and only toggles the panel
    /// between -30 (open) and -520 (closed).
    /// </summary>
    public void ColorObjAnim(int _id)
    {
        float pos_x = m_colorObj.transform.localPosition.x;

        if (_id >= 0 && _id < this.m_drawLineSrc.m_colorList.Count)
        {
            this.m_drawLineSrc.m_CurrentColorId = _id;
            m_CurrentTool.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = this.m_drawLineSrc.m_colorList[_id];
            m_CurrentTool.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = this.m_drawLineSrc.m_colorList[_id];
        }

        if (Mathf.Abs(pos_x - (-30)) < 50)
        {
            m_colorObj.transform.DOLocalMoveX(-520, 0.5f);
        }
        else if (Mathf.Abs(pos_x - (-520)) < 50)
        {
            m_colorObj.transform.DOLocalMoveX(-30, 0.5f);
        }
    }

    /// <summary>
    /// Only sizes 0 to 4 are stored in m_cxSize; any other value just toggles the panel.
    /// </summary>
    public void ChuxiObjAnim(int _size)
    {
        float pos_x = m_chuxiObj.transform.localPosition.x;
        if(_size < 5 && _size >= 0 )
        {
            this.m_drawLineSrc.m_cxSize = _size;
        }

        if (Mathf.Abs(pos_x - (-30)) < 50)
        {
            m_chuxiObj.transform.DOLocalMoveX(-520, 0.5f);
        }
        else if (Mathf.Abs(pos_x - (-520)) < 50)
        {
            m_chuxiObj.transform.DOLocalMoveX(-30, 0.5f);
        }
    }

    /// <summary>
    /// Activates only child _id of m_CurrentTool; an out-of-range id hides them all.
    /// </summary>
    public void ShowCurToolById(int _id)
    {
        for (int i = 0; i < this.m_CurrentTool.transform.childCount; ++i)
        {
            if (i == _id)
            {
                this.m_CurrentTool.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                this.m_CurrentTool.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
    }
}
