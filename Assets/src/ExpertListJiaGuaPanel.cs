/*
 * Drives a collapsible panel in the expert list that shows whether an order is linked, read from
 * DataManager.OrderDto. Awake caches child widgets by name, wires the buttons and measures the
 * collapsed and expanded heights. OnEnable refreshes from the current order and subscribes to
 * "Refresh_JiaGuaDingDan", which the cancel button dispatches itself after clearing the order. The
 * show and hide buttons toggle the info panel and resize this RectTransform between the two
 * heights. Each resize is announced through "Notify_ExpertList_ChangeSize" with a negative offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpertListJiaGuaPanel : MonoBehaviour
{
    Transform _transPanelJiaGuaDingDan;
    Transform _transPanelJiaGuaTitle;

    Button _btnJiaGuaDingDan;
    Text _textJiaGuaStatus;

    Button _btnShowJiaGuaInfo;
    Button _btnHideJiaGuaInfo;

    Transform _transPanelJiaGuaInfo;

    UIList _listJiaGuaInfo;

    Button _btnJiaGuaVideo;
    Button _btnJiaGuaCancle;

    /// <summary>
    /// The collapsed height is the title's height, and the expanded height adds the info panel's
    /// height: a 60 title and a 200 info panel give 60 and 260. Both are read once in Awake, so
    /// later layout changes to those children are not picked up.
    /// </summary>
    float _transPanelJiaGuaDingDanHeightMin;
    float _transPanelJiaGuaDingDanHeightMax;

    void Awake()
    {
        _transPanelJiaGuaDingDan = transform;

        _transPanelJiaGuaTitle = transform.FindInChildren("PanelJiaGuaTitle");
        _textJiaGuaStatus = transform.FindInChildren("TextJiaGuaStatus").GetComponent<Text>();

        _btnJiaGuaDingDan = transform.FindInChildren("BtnJiaGuaDingDan").GetComponent<Button>();
        _btnJiaGuaDingDan.onClick.AddListener(ClkBtnJiaGuaDingDan);

        _btnShowJiaGuaInfo = transform.FindInChildren("BtnShowJiaGuaInfo").GetComponent<Button>();
        _btnShowJiaGuaInfo.onClick.AddListener(ClkBtnShowJiaGuaInfo);
        _btnHideJiaGuaInfo = transform.FindInChildren("BtnHideJiaGuaInfo").GetComponent<Button>();
        _btnHideJiaGuaInfo.onClick.AddListener(ClkBtnHideJiaGuaInfo);

        _transPanelJiaGuaInfo = transform.FindInChildren("PanelJiaGuaInfo");

        // The list is attached here rather than fetched. OnEnable's refresh relies on it, and
        // Unity runs Awake before OnEnable on the same object.
        _listJiaGuaInfo = transform.FindInChildren("ListJiaGuaInfo").gameObject.AddComponent<UIList>();

        _btnJiaGuaCancle = transform.FindInChildren("BtnJiaGuaCancle").GetComponent<Button>();
        _btnJiaGuaCancle.onClick.AddListener(ClkBtnJiaGuaCancle);

        _btnJiaGuaVideo = transform.FindInChildren("BtnJiaGuaVideo").GetComponent<Button>();
        _btnJiaGuaVideo.onClick.AddListener(ClkBtnJiaGuaVideo);

        // The casts assume both children carry RectTransforms. A plain Transform would give null,
        // and the height reads below would throw.
        RectTransform rectTransPanelJiaGuaTitle = _transPanelJiaGuaTitle as RectTransform;
        RectTransform rectTransPanelJiaGuaInfo = _transPanelJiaGuaInfo as RectTransform;

        _transPanelJiaGuaDingDanHeightMin = rectTransPanelJiaGuaTitle.rect.height;
        _transPanelJiaGuaDingDanHeightMax = _transPanelJiaGuaDingDanHeightMin + rectTransPanelJiaGuaInfo.rect.height;
    }

    void ClkBtnJiaGuaDingDan()
    {
        UIManager.Show("UIJiaGuaDingDan");
    }

    void ClkBtnJiaGuaCancle()
    {
        // The order is cleared first so that every handler subscribed to the refresh event, this
        // panel included, redraws in the unlinked state.
        DataManager.ClearOrderDTO();
        EventCenter.DispatchEvent("Refresh_JiaGuaDingDan", null);
    }

    void ClkBtnJiaGuaVideo()
    {
    }

    void ClkBtnShowJiaGuaInfo()
    {
        _btnShowJiaGuaInfo.gameObject.SetActive(false);
        _btnHideJiaGuaInfo.gameObject.SetActive(true);

        _transPanelJiaGuaInfo.gameObject.SetActive(true);
        (_transPanelJiaGuaDingDan as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _transPanelJiaGuaDingDanHeightMax);

        // The offset is the negated panel height minus a 20-unit gap: an expanded height of 260
        // sends -280.
        EventCenter.DispatchEvent("Notify_ExpertList_ChangeSize", -_transPanelJiaGuaDingDanHeightMax - 20);
    }

    void ClkBtnHideJiaGuaInfo()
    {
        _btnShowJiaGuaInfo.gameObject.SetActive(true);
        _btnHideJiaGuaInfo.gameObject.SetActive(false);

        _transPanelJiaGuaInfo.gameObject.SetActive(false);
        (_transPanelJiaGuaDingDan as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _transPanelJiaGuaDingDanHeightMin);

        EventCenter.DispatchEvent("Notify_ExpertList_ChangeSize", -_transPanelJiaGuaDingDanHeightMin - 20);
    }

    private void OnEnable()
    {
        // Refreshing before subscribing brings the panel in line with any order change that
        // happened while it was disabled.
        RefreshTransPanelJiaGuaDingDan();

        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    private void OnDisable()
    {
        // This pairs with OnEnable, so a disabled panel leaves no handler in EventCenter and is
        // not subscribed twice when re-enabled.
        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    /// <summary>
    /// It takes an object so it can serve directly as an EventCenter handler. The payload is
    /// ignored and the state comes only from DataManager.OrderDto.
    /// </summary>
    void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto != null)
        {
            _textJiaGuaStatus.text = "已关联";
            
            // With an order, the current open or closed state of the info panel is kept and only
            // the button pair is synced to it. The height is not changed on this path.
            bool isOn = _transPanelJiaGuaInfo.gameObject.activeSelf;
            _btnShowJiaGuaInfo.gameObject.SetActive(!isOn);
            _btnHideJiaGuaInfo.gameObject.SetActive(isOn);

            if (isOn)
            {
                // This path subtracts a 40-unit gap where the click handlers subtract 20: a
                // collapsed height of 60 sends -100 here.
                EventCenter.DispatchEvent("Notify_ExpertList_ChangeSize", -_transPanelJiaGuaDingDanHeightMax - 40);
            }
            else
            {
                EventCenter.DispatchEvent("Notify_ExpertList_ChangeSize", -_transPanelJiaGuaDingDanHeightMin - 40);
            }

            // The rows are fixed label strings, not values from the order. OneTextItemRenderer
            // renders each one, so the list has seven rows.
            List<string> list = new List<string>();
            list.Add("召请人姓名");
            list.Add("服务订单号");
            list.Add("订单类型");
            list.Add("创建时间");
            list.Add("预约时间");
            list.Add("订单描述");
            list.Add("附带视频");

            _listJiaGuaInfo.SetData<OneTextItemRenderer>(list);
        }
        else
        {
            _textJiaGuaStatus.text = "未关联";

            // Without an order, both toggle buttons are hidden, so the info panel cannot be opened
            // until an order is linked and a refresh runs.
            _btnShowJiaGuaInfo.gameObject.SetActive(false);
            _btnHideJiaGuaInfo.gameObject.SetActive(false);

            _transPanelJiaGuaInfo.gameObject.SetActive(false);
            (_transPanelJiaGuaDingDan as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _transPanelJiaGuaDingDanHeightMin);

            EventCenter.DispatchEvent("Notify_ExpertList_ChangeSize", -_transPanelJiaGuaDingDanHeightMin - 40);
        }
    }
}
