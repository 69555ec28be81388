/*
 * Shows a paged list of assistance records in a panel that slides in and out horizontally. Opening
 * the panel the first time requests page 1, and later pages are requested from the scroll handler.
 * Each reply's JSON array is wrapped so JsonUtility can parse it, and its rows are added to the
 * grid. The page number advances only after a full page arrives. Each row's buttons copy that
 * record into CallExpertManager or ExpertScoreManager and then open that panel.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AssistanceUIManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to run Awake is stored; later instances leave it unchanged.
    /// </summary>
    static AssistanceUIManager assUIMan;
    public static AssistanceUIManager Ins
    {
        get { return assUIMan; }
    }

    /// <summary>
    /// Gates scroll-triggered loads: cleared when such a load starts, set again only when a full
    /// page comes back, so a short page stops further paging.
    /// </summary>
    public bool canUpdateList;
    private Transform Root;
    public ExpertScoreManager mexpScoreMan;
    public CallExpertManager mCallExpert;
    /// <summary>
    /// When set, the next scroll event may load a page whatever its position; it is set on
    /// standalone and cleared by the first scroll load.
    /// </summary>
    public bool FristUpdateAuto;
    /// <summary>
    /// One-based page index sent to the server; advanced only after a full page.
    /// </summary>
    public int pageNo = 1;
    int pageSize = 5;
    /// <summary>
    /// Keeps repeated openings of the panel from re-requesting page 1.
    /// </summary>
    bool firstPageRequested;

    class AssistanceList
    {
        public List<ServerMessManager.UsageInfoEntity> list;
    }
    void Awake()
    {
        if (assUIMan == null)
        {
            assUIMan = this;
        }
        OnAwake();
    }
    void OnAwake()
    {
        
    }
    void Start()
    {
        Root = transform.transform.Find("Root");
        if (SYLoadManager.Ins.RunPaltform == Platform.STANDALONE)
        {
            StartCoroutine(InitCanvasSize());
            FristUpdateAuto = true;
        }
    }
    /// <summary>
    /// Widens the layout for standalone, then waits one frame so the layout has been rebuilt before
    /// reading the parent's rect size and storing it as the group's start size.
    /// </summary>
    IEnumerator InitCanvasSize()
    {
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(3000, 1920);
        var rect = Root.GetComponent<RectTransform>();
        rect.offsetMax = new Vector2(rect.offsetMax.x, 100);
        var grid = Root.Find("MainRoot/Group").GetComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(1000, grid.cellSize.y);
        yield return null;

        var groupRect = grid.GetComponent<RectTransform>();
        groupRect.sizeDelta = groupRect.parent.GetComponent<RectTransform>().rect.size;
        grid.GetComponent<GroupSize>().mGroupStartSize = groupRect.rect.size;
    }
    public void SetViewActive(bool _active)
    {
        // Visible at mid-screen, hidden one and a half widths right; a 1920-pixel screen gives 960
        // open and 2880 closed.
        var x = _active ? Screen.width / 2 : Screen.width * 1.5f;
        Root.DOMoveX(x, 0.3f);

        // Only the first opening while still on page 1 triggers a load.
        if (_active && pageNo == 1 && !firstPageRequested)
        {
            firstPageRequested = true;
            UpdateAssistanceList();
        }
    }
    public void OnSrollValueChange(Vector2 vec)
    {
        // Loads when vec.y is at or below 0, or when the standalone first-load flag is set, and
        // only if canUpdateList allows it.
        if (vec.y <= 0 || FristUpdateAuto)
        {
            if (canUpdateList)
            {
                canUpdateList = false;
                FristUpdateAuto = false;
                Debug.Log("OnSrollValueChange:" + vec.y);
                UpdateAssistanceList();
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            Debug.Log("OnSrollValueChange:" + vec.y);
        }
    }
    void Update()
    {

    }
    /// <summary>
    /// Sends the user code, role, page size and page number, then adds any returned rows on
    /// success.
    /// </summary>
    void UpdateAssistanceList()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("userUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
        dic.Add("roleType", SYLoadManager.Ins.MainUserInfo.F_UserRole);
        dic.Add("pageSize", pageSize.ToString());
        dic.Add("pageNo", pageNo.ToString());

        ServerMessManager.Ins.GetAssistanceInfo(dic, (res) => {
            if (res.state == "success")
            {
                // JsonUtility cannot parse a top-level array, so the raw array is wrapped as the
                // list field of AssistanceList.
                var info = JsonUtility.FromJson<AssistanceList>("{\"list\":" + res.data + "}");
                AddAssistanceList(info.list);
                // With pageSize 5, a reply of 5 items moves pageNo from 1 to 2 and re-enables
                // scrolling loads; a reply of 3 leaves both unchanged, ending paging.
                if (info.list.Count >= pageSize)
                {
                    pageNo++;
                    canUpdateList = true;
                }
            }
            else if (pageNo == 1)
            {
                // Nothing was added, so the next open may request the first page again.
                firstPageRequested = false;
            }
        });
    }
    /// <summary>
    /// Adds one row per record whose call type is "001", skipping all others, and fills its text
    /// fields from the record.
    /// </summary>
    void AddAssistanceList(List<ServerMessManager.UsageInfoEntity> list)
    {
        var group = Root.Find("MainRoot/Group").GetComponent<GroupSize>();
        foreach (var item in list)
        {
            if (item.F_CallTypeId != "001")
            {
                continue;
            }
            Transform t = group.AddChildByOrder().transform;
            t.gameObject.SetActive(true);
            var textRoot = t.Find("TextRoot");
            textRoot.Find("F_AssistOrderId/Value").GetComponent<Text>().text = item.F_AssistOrderId;
            textRoot.Find("F_OrderId/Value").GetComponent<Text>().text = item.F_OrderId;
            textRoot.Find("F_StartCallTime/Value").GetComponent<Text>().text = item.F_StartCallTime.ToString();
            textRoot.Find("F_EndCallTime/Value").GetComponent<Text>().text = item.F_EndCallTime.ToString();
            textRoot.Find("F_UserName/Value").GetComponent<Text>().text = item.F_UserName;
            textRoot.Find("F_ExpertName/Value").GetComponent<Text>().text = item.F_ExpertName;
            textRoot.Find("F_CallTime/Value").GetComponent<Text>().text = item.F_CallTime.ToString();
            textRoot.Find("F_ExpertScore/Value").GetComponent<Text>().text = item.F_ExpertScore.ToString();
            t.Find("TextRoot/State0").gameObject.SetActive(false);
            t.Find("TextRoot/State1").gameObject.SetActive(false);
            // Both state markers are hidden first, then the one named by F_Status is shown, so
            // F_Status needs a matching child such as State0 or State1.
            t.Find("TextRoot/State" + item.F_Status).gameObject.SetActive(true);
            var btn = t.Find("BtnRoot/Call").GetComponent<Button>();
            // Listeners are cleared before binding so one click runs only this row's handler.
            btn.onClick.RemoveAllListeners();
            // The closure captures this row's record and passes its order and expert details to
            // the call panel before opening it.
            btn.onClick.AddListener(() => {
                mCallExpert.orderId = item.F_OrderId;
                mCallExpert.orderTYpe = item.F_OrderType;
                mCallExpert.expertId = item.F_ExpertUniqueCode;
                mCallExpert.assistOrderId = item.F_AssistOrderId;
                mCallExpert.expertName = item.F_ExpertName;
                mCallExpert.expertHeadico = item.F_ExpertHeaderUrl;
                mCallExpert.SetViewActive(true);
            });
            var btn1 = t.Find("BtnRoot/SetScore").GetComponent<Button>();
            // Records with status 1 get no score button; other rows pass the expert, order id and
            // row transform to the score panel.
            if (item.F_Status == 1)
            {
                btn1.gameObject.SetActive(false);
            }
            else
            {
                btn1.onClick.RemoveAllListeners();
                btn1.onClick.AddListener(() => {
                    mexpScoreMan.ExpertName = item.F_ExpertName;
                    mexpScoreMan.ExpertAcc = item.F_ExpertAccount;
                    mexpScoreMan.ExpertHeadIco = item.F_ExpertHeaderUrl;
                    mexpScoreMan.SetViewActive(true);
                    mexpScoreMan.AssistOrderId = item.F_AssistOrderId;
                    mexpScoreMan.AssistOrderUI = t;
                });
            }
        }
    }
}
