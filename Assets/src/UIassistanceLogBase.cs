/*
 * Shows a paged list of assistance records, split into records the current user started and
 * records started by others. Show resets paging, wires the tabs, the close button and the scroll
 * listener, and loads the first page of the active tab; Hide clears the list and removes those
 * listeners. Each tab click resets paging and requests page 1 with its flag, and scrolling to the
 * bottom requests the next page. HandlerData filters each page by initiator, appends it to
 * _listData and rebinds the list, then RefreshLoadList sets the placeholder panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIassistanceLogBase : UIBase
{
    /// <summary>
    /// Added to the List child in Awake. It is rebound with all of _listData after every page.
    /// </summary>
    private UIList _list;

    /// <summary>
    /// 通话记录单列表
    /// </summary>
    private List<UsageInfoEntity> _listData = new List<UsageInfoEntity>();
    /// <summary>
    /// 当前页
    /// </summary>
    private int _pageNo;
    /// <summary>
    /// 每页加载多少条信息
    /// </summary>
    private int _pageSize = 20;
    /// <summary>
    /// 是否已经获取全部远程协作单
    /// </summary>
    private bool _getAllremoteList = false;


    /// <summary>
    /// Taken from the List object. Its vertical position drives paging in HandlerScroll.
    /// </summary>
    private ScrollRect _scrollRect;
    /// <summary>
    /// 正在加载
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// 信息面板
    /// </summary>
    private GameObject PanelInfo;
    /// <summary>
    /// 加载动画
    /// </summary>
    private GameObject _goLoading;
    /// <summary>
    /// "-未查询到协助单-"
    /// </summary>
    private Text _textNoData;

    /// <summary>
    /// Tab buttons. On PC the selected tab is marked with child 0; on phone it is marked with child
    /// 1.
    /// </summary>
    private Button _activeButton;
    private Button _passiveButton;
    private Button _btnClose;
    private string callFlag = "1"; //是否请求：1主动 2被动
    /// <summary>
    /// 判定是不是主动
    /// </summary>
    private bool isActive = false;
    /// <summary>
    /// 请求成功的总集合
    /// </summary>
    [SerializeField]
    private List<UsageInfoEntity> usageInfoEntities = new List<UsageInfoEntity>();
    /// <summary>
    /// usageInfoEntities01 holds records whose initiator code matches the current user, and
    /// usageInfoEntities02 holds the rest. Both are cleared before each successful response is
    /// split.
    /// </summary>
    [SerializeField]
    private List<UsageInfoEntity> usageInfoEntities01 = new List<UsageInfoEntity>();
    [SerializeField]
    private List<UsageInfoEntity> usageInfoEntities02 = new List<UsageInfoEntity>();
    void Awake()
    {
        _list = transform.FindInChildren("List").gameObject.AddComponent<UIList>();
        _scrollRect = _list.GetComponent<ScrollRect>();
        PanelInfo = transform.FindInChildren("PanelInfo").gameObject;
        _goLoading = transform.FindInChildren("PanelLoading").gameObject;

        _textNoData = transform.FindInChildren("TextNoData").GetComponent<Text>();
        _textNoData.text = "-未查询到协助单-";

        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();

        _activeButton = transform.FindInChildren("ActiveButton").GetComponent<Button>();
        _passiveButton = transform.FindInChildren("PassiveButton").GetComponent<Button>();

    }

    private void HandlerScroll(Vector2 v)
    {
        // The ScrollRect reports a normalized position where y 0 is the bottom. Reaching the end
        // loads the next page unless a request is pending or the last page has arrived.
        if (v.y <= 0 && !_isLoading && !_getAllremoteList)
        {
            GetAssistanceLogList();
        }
    }
    //关闭
    private void ClkBtnClose()
    {
        Hide();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        _pageNo = 1;

        _listData.Clear();
        _isLoading = false;
        _goLoading.SetActive(false);
        // This runs before the listeners are attached, so each opening starts on the active tab
        // with a fresh request.
        ActiveButtonHandle();
        // Listeners are added on every Show and cleared with RemoveAllListeners in Hide; without
        // that pairing, each reopening would add another handler.
        EventCenter.AddEventListener("RefreshUIassistanceLogBase",RefreshUI);
        _activeButton.onClick.AddListener(ActiveButtonHandle);
        _passiveButton.onClick.AddListener(PassiveButtonHandle);
        _btnClose.onClick.AddListener(ClkBtnClose);
        _scrollRect.onValueChanged.AddListener(HandlerScroll);

    }

    public override void Hide()
    {
        base.Hide();
        _pageNo = 1;
        _list.ClearItems();
        _listData.Clear();
        PanelInfo.SetActive(true);
        _goLoading.SetActive(false);
        _isLoading = false;
        _textNoData.gameObject.SetActive(false);
        EventCenter.RemoveEventListener("RefreshUIassistanceLogBase", RefreshUI);
        _activeButton.onClick.RemoveAllListeners();
        _passiveButton.onClick.RemoveAllListeners();
        _btnClose.onClick.RemoveAllListeners();
        _scrollRect.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// Reloads page 1 of the active tab, whichever tab was selected.
    /// </summary>
    private void RefreshUI(object o)
    {
        //清除数据 --- 刷新界面
        _pageNo = 1;

        _listData.Clear();
        _isLoading = false;
        _goLoading.SetActive(false);
        ActiveButtonHandle();
        Debug.LogError("--------------刷新ui");

    }


    /// <summary>
    /// 获取远程协作单列表
    /// </summary>
    private void GetAssistanceLogList()
    {
        // Blocks requests after a short page has marked the list complete. The tab handlers clear
        // this flag first.
        if (_getAllremoteList)
        {
            Debug.Log("已无更多通话记录");
            return;
        }
        _textNoData.gameObject.SetActive(false);
        _isLoading = true;
        _goLoading.SetActive(true);
        PanelInfo.SetActive(true);
        // As the last sibling, the loader is drawn above the other children.
        _goLoading.transform.SetAsLastSibling();
        ServerManager.GetAssistanceInfo(HandlerData, _pageNo, _pageSize, callFlag);
    }

    /// <summary>
    /// 处理远程协作列表数据
    /// </summary>
    private void HandlerData(bool succ, object obj)
    {
        if (succ)
        {
            usageInfoEntities.Clear();
            usageInfoEntities01.Clear();
            usageInfoEntities02.Clear();
            if (obj == null)
            {
                Debug.LogError("获取的数据为空-------------obj---------------------");
                return;
            }
            usageInfoEntities = obj as List<UsageInfoEntity>;

            // A full page of 20 or more advances _pageNo for the next scroll; anything shorter
            // marks the list complete. Example: 20 records move page 1 to 2, and a later page of 7
            // stops further loading. The count includes null entries.
            if (usageInfoEntities.Count >= _pageSize)
            {
                _pageNo++;
            }
            else
            {
                _getAllremoteList = true;
            }
            // Each non-null record goes into exactly one of the two lists, decided by comparing
            // its initiator code with the user's F_UniqueCode.
            usageInfoEntities.ForEach(body => {
            if (body != null)
            {
                    if (body.F_ActiveUniqueCode.Equals(DataManager.userInfo.F_UniqueCode))
                    {
                        usageInfoEntities01.Add(body);
                    }
                    if (!body.F_ActiveUniqueCode.Equals(DataManager.userInfo.F_UniqueCode))
                    {
                        usageInfoEntities02.Add(body);
                    }
                }

            });
            // Only the subset for the current tab is appended. With 20 records of which 12 were
            // started by the user, the active tab grows by 12 while the page still counts as full.
            if (isActive)
            {
                _listData.AddRange(usageInfoEntities01);
            }
            else
            {
                _listData.AddRange(usageInfoEntities02);
            }

            // Rebinds everything loaded so far, using the item type for the running platform;
            // other platforms leave the list unchanged.
            if (DataManager.runPlatform == Platform.PC)
            {
                _list.SetData<UIAssistanceLogListItemPc>(_listData);
            }
            else if (DataManager.runPlatform == Platform.PHONE)
            {
                _list.SetData<UIAssistanceLogListItem>(_listData);
            }
            _isLoading = false;
            _goLoading.SetActive(false);
        }
        else
        {
            Debug.LogError($"协助单列表:------{obj}");
            _isLoading = false;
            _goLoading.SetActive(false);
        }
        // Runs after both success and failure, so the placeholders match the current data.
        RefreshLoadList();
    }

    /// <summary>
    /// 点击主动发出
    /// </summary>
    private void ActiveButtonHandle()
    {
        // Resets paging and the completion flag before requesting page 1 with flag 1. _listData is
        // cleared now, but the list view changes only when HandlerData rebinds it.
        _pageNo = 1;
        _isLoading = false;
        _goLoading.SetActive(false);
        _listData.Clear();
        isActive = true;
        callFlag = "1";   //是否请求: 1 主动   2被动
        _getAllremoteList = false;
        GetAssistanceLogList();

        if (DataManager.runPlatform == Platform.PC)
        {
            _activeButton.transform.GetChild(0).gameObject.SetActive(true);          //选中的那张图
            _passiveButton.transform.GetChild(0).gameObject.SetActive(false);       //没选中的那张图
        }
        else if (DataManager.runPlatform == Platform.PHONE)
        {
            _passiveButton.transform.GetChild(1).gameObject.SetActive(false);
            _activeButton.transform.GetChild(1).gameObject.SetActive(true);
        }
        // Forces the layout to update in this frame after the tab markers change.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());

    }
    /// <summary>
    /// 点击被动接受
    /// </summary>
    private void PassiveButtonHandle()
    {
        // Mirrors ActiveButtonHandle for received records, sending flag 2 and keeping records
        // started by others.
        _pageNo = 1;
        _isLoading = false;
        _goLoading.SetActive(false);
        _listData.Clear();
        isActive = false;
        callFlag = "2";       //是否请求: 1 主动   2被动
        _getAllremoteList = false;
        GetAssistanceLogList();

        if (DataManager.runPlatform == Platform.PC)
        {
            _passiveButton.transform.GetChild(0).gameObject.SetActive(true);       //选中的那张图
            _activeButton.transform.GetChild(0).gameObject.SetActive(false);       //没选中的那张图
        }
        else if (DataManager.runPlatform == Platform.PHONE)
        {
            _activeButton.transform.GetChild(1).gameObject.SetActive(false);
            _passiveButton.transform.GetChild(1).gameObject.SetActive(true);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
    }
    /// <summary>
    /// 不刷新 更少的代码 判定刷新
    /// </summary>
    private void RefreshLoadList()
    {
        // With no records, the no-data text shows and the loader hides.
        if (_listData.Count > 0)
        {
        _textNoData.gameObject.SetActive(false);  //如果集合有数据，就不显示默认文字
    }
    else
    {
            _textNoData.gameObject.SetActive(true);
        _goLoading.SetActive(false);
    }

    // PanelInfo stays active while either the no-data text or the loader is visible, and is hidden
    // otherwise.
    if (_textNoData.gameObject.activeSelf || _goLoading.gameObject.activeSelf)
    {
        PanelInfo.SetActive(true);
    }
    else
    {
        PanelInfo.SetActive(false);
    }
    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
    }
}
