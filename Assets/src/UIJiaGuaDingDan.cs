/*
 * Shows a paged list of orders, filtered by one of three status ids (0, 1, 2) picked from a status
 * list. Each load makes two chained server requests, GetEviOrder then GetMobileOrder, and collects
 * both answers in _listDataTmp; the shown list is replaced only when the second request succeeds.
 * Loads start from Show, from the status-change event and from scrolling near the bottom.
 * _isLoading keeps one load in flight, and a status change during a load is replayed afterwards by
 * DelayLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIJiaGuaDingDan : UIBase
{
    public const string NAME = "UIJiaGuaDingDan";
    private Button _btnClose;
    private UIList _listOrderStatus;
    private UIList _listOrder;
    private int _orderStatus;
    private int _pageSize = 20;
    private int _pageNo;
    private List<OrderDTO> _listData = new List<OrderDTO>();
    private List<OrderDTO> _listDataTmp = new List<OrderDTO>();
    private List<OrderType_UI> _listOrderStatusData;
    private ScrollRect _scrollRect;
    private bool _isLoading;
    private GameObject _goLoading;
    private Text _textNoData;
    private void Awake()
    {
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _listOrderStatus = transform.FindInChildren("ListOrderStatus").gameObject.AddComponent<UIList>();
        _listOrder = transform.FindInChildren("ListOrder").gameObject.AddComponent<UIList>();
        _scrollRect = _listOrder.GetComponent<ScrollRect>();
        _scrollRect.onValueChanged.AddListener(HandlerScroll);
        _goLoading = transform.FindInChildren("PanelLoading").gameObject;
        _listOrderStatusData = new List<OrderType_UI>();
        OrderType_UI ot = new OrderType_UI();
        ot.id = 0;
        ot.desc = "未完成订单";
        _listOrderStatusData.Add(ot);

        ot = new OrderType_UI();
        ot.id = 1;
        ot.desc = "已完成订单";
        _listOrderStatusData.Add(ot);

        ot = new OrderType_UI();
        ot.id = 2;
        ot.desc = "已逾期订单";
        _listOrderStatusData.Add(ot);

        _listOrderStatus.SetData<OrderStatusListItemRender>(_listOrderStatusData);
        _listOrderStatus.SelectItemByIndex(0);
        _textNoData = transform.FindInChildren("TextNoData").GetComponent<Text>();
        _textNoData.text = "-未查询到订单-";
    }

    void HandlerScroll(Vector2 v)
    {
        // A normalized vertical position near 0 means the list is scrolled near its bottom.
        if (v.y < 0.1f)
        {
            if (_isLoading == false)
            {
                // If the combined rows number fewer than one page, there is taken to be no further
                // data, so no load is started.
                if (_listData.Count < _pageSize)
                {
                    return;
                }
                GetListData();
            }
        }
    }

    private void GetListData()
    {
        if (_isLoading)
        {
            // A load is already in flight, so any earlier DelayLoad is stopped. A new one waits
            // for the load to end, then restarts from page 1 with the current _orderStatus.
            StopAllCoroutines();
            StartCoroutine(DelayLoad());
            return;
        }
        _textNoData.gameObject.SetActive(false);
        _isLoading = true;
        _listDataTmp.Clear();
        _goLoading.SetActive(true);
        _goLoading.transform.SetAsLastSibling();
        // Requests always ask for page 1 with _pageSize times _pageNo rows, so each load refetches
        // everything shown so far. With _pageSize 20, the first load asks for 20 rows; _pageNo
        // then becomes 2, and a scroll load asks each source for 40 rows.
        JalvoriaServerManager.GetEviOrder(_orderStatus, HandlerOrder1, 1, _pageSize * _pageNo);
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        _pageNo = 1;
        _listData.Clear();
        _listOrder.SetData<OrderItemListRender>(_listData);
        GetListData();
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("UIJiaGuaDingDan_ChangeOrderStatus", ChangeStatus);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("UIJiaGuaDingDan_ChangeOrderStatus", ChangeStatus);
    }

    IEnumerator DelayLoad()
    {
        while (_isLoading)
        {
            yield return 0;
        }
        ChangeStatus(_orderStatus);
    }

    void ChangeStatus(object obj)
    {
        _pageNo = 1;
        _listData.Clear();
        // The event payload must be a boxed int, matching the status ids built in Awake; any other
        // type makes this cast throw.
        _orderStatus = (int)obj;
        _listOrder.SetData<OrderItemListRender>(_listData);
        GetListData();
    }

    void HandlerOrder1(bool succ, object obj)
    {
        if (succ)
        {
            _listDataTmp.AddRange(obj as List<OrderDTO>);
        }
        // The second request is sent whether or not the first succeeded, so a failed first source
        // simply contributes no rows.
        JalvoriaServerManager.GetMobileOrder(_orderStatus, HandlerOrder2, 1, _pageSize * _pageNo);
    }
    void HandlerOrder2(bool succ, object obj)
    {
        // Loading ends on either outcome; on failure, _pageNo and the shown list stay unchanged.
        _isLoading = false;
        _goLoading.SetActive(false);
        if (succ)
        {
            _pageNo++;
            _listDataTmp.AddRange(obj as List<OrderDTO>);
            _listData.Clear();
            _listData.AddRange(_listDataTmp);
            _listOrder.SetData<OrderItemListRender>(_listData);
        }
        if (_listData.Count > 0)
        {
            _textNoData.gameObject.SetActive(false);
        }
        else
        {
            _textNoData.gameObject.SetActive(true);
        }
    }

    private void ClkBtnClose()
    {
        Hide();
    }
}
