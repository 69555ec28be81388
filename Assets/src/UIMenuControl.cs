/*
 * Builds a sliding menu from the children of the object holding UIMenuControl. Init scans each
 * child for a button: a child with a Group or Mask/Group grid becomes an expandable entry whose
 * grid slides between closePos and openPos with DOTween, and any other child becomes a plain
 * button. InitBtnOfSon does the same for the items inside each grid, recursing into nested grids.
 * Every entry goes into the static mBtnDic keyed by GameObject name. Click handlers walk that map
 * to close other open panels, and SetChoiceUI walks it to clear highlights within a GroupID.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class MenuBtnInfo
{
    public string name = "";

    private int groupId = 0;
    /// <summary>
    /// The setter adds a click listener only when btn is already assigned, so btn must be set
    /// before GroupID, as Init does; each assignment adds another listener. groupId is read at
    /// click time, and 0 disables highlighting, so top-level child 0 never highlights.
    /// </summary>
    public int GroupID { get => groupId; set 
        {
            groupId = value;

            if (btn != null) 
            {
                btn.onClick.AddListener(() => {

                    if (groupId > 0)
                    {
                        SetChoiceUI();
                    }
                });
            }
        }
    }

    public Button btn = null;

    public Transform moveTran = null;

    public bool isOpen = false;

    public int menuType = 1;

    public Vector3 openPos = Vector3.zero;

    public Vector3 closePos = Vector3.zero;

    /// <summary>
    /// When false, SetChoiceUI does nothing unless force is passed.
    /// </summary>
    public bool SetChoice = true;

    public System.Action ChoiceCallBack = null;

    public void SetChoiceUI(bool force = false)
    {
        if (!SetChoice && !force)
        {
            return;
        }

        // A "Black" child serves as the selection marker; without one, the method returns before
        // clearing others or invoking ChoiceCallBack.
        if (btn.transform.Find("Black") != null)
        {
            btn.transform.Find("Black").gameObject.SetActive(true);
        }
        else 
        {
            return;
        }

        foreach (var item in UIMenuControl.mBtnDic)
        {
            // Clears the markers of other entries with the same non-zero GroupID. For example, all
            // sub-buttons of top-level child 2 share 102, so selecting one hides the rest.
            if (item.Value.GroupID == groupId && groupId != 0 && item.Value.btn != null
                && item.Value.btn.transform.Find("Black") != null
                && item.Value.btn != btn)
            {
                item.Value.btn.transform.Find("Black").gameObject.SetActive(false);
            }
        }

        if (ChoiceCallBack != null) {
            ChoiceCallBack();
        }
    }


    public void SwitchUI()
    {
        isOpen = !isOpen;

        // Needs moveTran, which only expandable entries have; it flips isOpen and then tweens over
        // 0.3 s to the matching position.
        moveTran.DOLocalMove(isOpen ? openPos : closePos, 0.3f);
    }

    public void CloseUI()
    {
        isOpen = false;
        // Unlike SwitchUI, this tolerates plain buttons without moveTran and closes faster, in 0.1
        // s.
        if (moveTran != null)
        {
            moveTran.DOLocalMove(closePos, 0.1f);
        }

        if (btn != null && btn.gameObject.GetComponent<BtnLikeToggle>() != null)
        {
            btn.gameObject.GetComponent<BtnLikeToggle>().ChangeSprite(true);
        }
    }

    public void ChangeImg(bool reset) 
    {
        // The Black child is only updated when the button itself has a BtnLikeToggle.
        if (btn != null && btn.gameObject.GetComponent<BtnLikeToggle>() != null)
        {
            btn.gameObject.GetComponent<BtnLikeToggle>().ChangeSprite(reset);

            if (btn.transform.Find("Black") != null && btn.transform.Find("Black").GetComponent<BtnLikeToggle>() != null)
            {
                btn.transform.Find("Black").GetComponent<BtnLikeToggle>().ChangeSprite(reset);
            }
        }
    }
}

public class UIMenuControl : MonoBehaviour
{
    /// <summary>
    /// Static so MenuBtnInfo can reach it without a reference. Keys must be unique across the whole
    /// menu tree, because Dictionary.Add throws on a duplicate name.
    /// </summary>
    public static Dictionary<string, MenuBtnInfo> mBtnDic = new Dictionary<string, MenuBtnInfo>();

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        // Empties the static map so a menu built later does not inherit entries for destroyed
        // buttons or fail on repeated names.
        mBtnDic.Clear();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Init()
    {
        Transform root = transform;
        RectTransform rootRectTran = GetComponent<RectTransform>();

        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            Button btn = null;
            // The button may sit on a child named Btn or on the child itself; children with
            // neither are skipped, but i still advances, so GroupIDs keep the child index.
            if (child.Find("Btn") != null && child.Find("Btn").GetComponent<Button>() != null)
            {
                btn = child.Find("Btn").GetComponent<Button>();
            }
            else if (child.GetComponent<Button>() != null)
            {
                btn = child.GetComponent<Button>();
            }
            else
            {
                continue;
            }

            // && binds tighter than ||, so a grid at either path qualifies; Group wins when both
            // exist.
            if (child.Find("Group") != null && child.Find("Group").GetComponent<GridLayoutGroup>() != null
                || child.Find("Mask/Group") != null && child.Find("Mask/Group").GetComponent<GridLayoutGroup>() != null) //打开容器
            {
                Transform tempGroup = child.Find("Group");

                if (tempGroup == null)
                {
                    tempGroup = child.Find("Mask/Group");
                }

                GridLayoutGroup tempGridLayout = tempGroup.GetComponent<GridLayoutGroup>();

                MenuBtnInfo mBtnInfo = new MenuBtnInfo();
                mBtnInfo.name = child.name;
                mBtnInfo.moveTran = tempGroup.transform;
                mBtnInfo.btn = btn;
                mBtnInfo.GroupID = i;
                // Example: cell size (100, 50), root height 200 and 4 items give an openPos of
                // (-50, 150) and a closePos of (-50, -50), so a closed panel sits one column of
                // cells lower.
                mBtnInfo.openPos = new Vector3(-tempGridLayout.cellSize.x * 0.5f, tempGridLayout.cellSize.y + rootRectTran.rect.size.y / 2f, 0);
                mBtnInfo.closePos = new Vector3(mBtnInfo.openPos.x, mBtnInfo.openPos.y - tempGridLayout.cellSize.y * tempGroup.childCount, 0);
                tempGroup.localPosition = mBtnInfo.closePos;

                mBtnDic.Add(mBtnInfo.name, mBtnInfo);

                btn.onClick.AddListener(() =>
                {

                    // Toggles this panel, then closes every other open entry of any level, matched
                    // by name.
                    mBtnInfo.SwitchUI();

                    foreach (var item in mBtnDic)
                    {
                        if (item.Value.isOpen)
                        {
                            if (item.Key != child.name)
                            {
                                item.Value.CloseUI();
                            }
                        }
                    }

                });

                // Sub-items get 100 + i, for example 102 for the third child, to keep them apart
                // from the top-level ids.
                InitBtnOfSon(tempGroup, 100 + i);
            }
            else if (btn != null)
            {
                MenuBtnInfo mBtnInfo = new MenuBtnInfo();
                mBtnInfo.btn = btn;
                mBtnInfo.GroupID = i;
                mBtnInfo.name = child.name;
                mBtnDic.Add(mBtnInfo.name, mBtnInfo);

                // A plain top-level button closes every open panel, including nested ones.
                btn.onClick.AddListener(() =>
                {

                    //单独的按钮类


                    foreach (var item in mBtnDic)
                    {
                        if (item.Value.isOpen)
                        {
                            item.Value.CloseUI();
                        }
                    }

                });
            }
        }
        Debug.Log("Finish");
    }

    /// <summary>
    /// 初始化子菜单，读取数据
    /// </summary>
    /// <param name="Group"></param>
    void InitBtnOfSon(Transform Group, int GroupID, bool toRight = true)
    {
        for (int i = 0; i < Group.childCount; i++)
        {
            Transform child = Group.GetChild(i);

            if (child.GetComponent<Button>() == null)
                continue;

            Button btn = child.GetComponent<Button>();


            Transform tempGroup = null;

            // A child with a button and a Mask/Group grid becomes a nested expandable entry,
            // marked menuType 2.
            if (child.Find("Mask/Group") != null && child.GetComponent<Button>() != null && child.Find("Mask/Group").GetComponent<GridLayoutGroup>() != null) //打开容器
            {
                tempGroup = child.Find("Mask/Group");

                GridLayoutGroup tempGridLayout = tempGroup.GetComponent<GridLayoutGroup>();

                MenuBtnInfo mBtnInfo = new MenuBtnInfo();
                mBtnInfo.name = child.name;
                mBtnInfo.moveTran = tempGroup;
                mBtnInfo.btn = btn;
                mBtnInfo.menuType = 2;
                mBtnInfo.GroupID = GroupID;
                // Example: cell size (80, 40) gives an openPos of (-40, 80); the closePos is
                // (-120, 80) with toRight, or (80, 80) without it, so the panel slides
                // horizontally.
                mBtnInfo.openPos = new Vector3(-0.5f * tempGridLayout.cellSize.x, 2 * tempGridLayout.cellSize.y, 0);
                mBtnInfo.closePos = new Vector3((toRight ? -1.5f : 1f) * tempGridLayout.cellSize.x, 2 * tempGridLayout.cellSize.y, 0);
                tempGroup.transform.localPosition = mBtnInfo.closePos;


                mBtnDic.Add(mBtnInfo.name, mBtnInfo);

                btn.onClick.AddListener(() =>
                {
                    mBtnInfo.SwitchUI();

                    foreach (var item in mBtnDic)
                    {
                        // Only other open menuType 2 panels are closed, so the top-level panel
                        // containing this one stays open.
                        if (item.Value.isOpen && item.Value.menuType == 2)
                        {
                            if (item.Key != child.name)
                            {
                                item.Value.CloseUI();
                            }
                        }
                    }

                });

                // Items nested deeper get 10000 plus their own index within the parent grid.
                InitBtnOfSon(tempGroup, 10000 + i);
            }
            else
            {
                // Leaf items get an entry only when toRight is true, which is the default in the
                // shown calls; otherwise they just get the close listener.
                if (toRight)
                {
                    MenuBtnInfo mBtnInfo = new MenuBtnInfo();
                    mBtnInfo.btn = btn;
                    mBtnInfo.GroupID = GroupID;
                    mBtnInfo.name = child.name;
                    mBtnDic.Add(mBtnInfo.name, mBtnInfo);
                }

                btn.onClick.AddListener(() =>
                {
                    //按钮类
                    foreach (var item in mBtnDic)
                    {
                        // Clicking a leaf closes all open panels at every level.
                        if (item.Value.isOpen)
                        {
                            item.Value.CloseUI();
                        }
                    }
                });
            }
        }
    }
}
