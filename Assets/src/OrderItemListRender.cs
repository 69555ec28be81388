/*
 * Renders one order row: labelled order fields, a nested list of the order's videos, an upload
 * button, and a button that links or unlinks the order. The row's OrderDTO is compared by srvNo
 * with DataManager.OrderDto to choose the link button's label. A link click changes that shared
 * order and broadcasts Refresh_JiaGuaDingDan, so every enabled row relabels. Upload results arrive
 * by event and are appended to the matching order's video list, which OrderItemListRenderVideoItem
 * draws one entry per row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
#region OrderItemListRenderVideoItem Class

// 案例 item小类
public class OrderItemListRenderVideoItem : UIListItemRenderer
{
    Button _btn;
    Text _text;
    /// <summary>
    /// Caches the button on this object and the first Text under it. The click listener is added
    /// only here, so rebinding data does not stack listeners.
    /// </summary>
    void Awake()
    {
        _btn = this.transform.GetComponent<Button>();
        _text = this.transform.GetComponentInChildren<Text>();
        _btn.onClick.AddListener(ClkBtn);
    }
    public override void SetData(object data)
    {
        base.SetData(data);
        var info = data as orderVideoListData;
        // 日期
        System.DateTime dt = new System.DateTime(1970, 1, 1);
        // createTime is read as milliseconds since the Unix epoch with no time-zone shift, so
        // 90000 gives 1.5 minutes past the epoch. It is shown in the current culture's default
        // format.
        dt = dt.AddMilliseconds(info.createTime);
        _text.text = dt.ToString();
    }
    void ClkBtn()
    {
        var info = _data as orderVideoListData;
        // Opens the video viewer with the video value of the entry bound by the last SetData.
        UIManager.Show("UIViewerVideo", info.video);
    }
}
#endregion

public class OrderItemListRender : UIListItemRenderer
{
    UIList _listAttr;
    Button _btnUploadVideo;
    Button _btnJiaGua;
    Text _textBtnJiaGua;
    UIList _listVideo;
    void Awake()
    {
        // _listAttr shows the labelled fields and _listVideo the order's videos; both UIList
        // components are added here at runtime.
        _listAttr = transform.FindInChildren("ListAttr").gameObject.AddComponent<UIList>();
        _listVideo = transform.FindInChildren("ListVideo").gameObject.AddComponent<UIList>();
        _btnUploadVideo = transform.FindInChildren("BtnUploadVideo").GetComponent<Button>();
        _btnJiaGua = transform.FindInChildren("BtnJiaGua").GetComponent<Button>();
        _btnUploadVideo.onClick.AddListener(ClkBtnUploadVideo);
        _btnJiaGua.onClick.AddListener(ClkBtnJiaGua);
        _textBtnJiaGua = _btnJiaGua.GetComponentInChildren<Text>();
    }
    /// <summary>
    /// Listeners exist only while the row is enabled, so hidden rows neither relabel nor take
    /// upload results.
    /// </summary>
    void OnEnable()
    {
        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshBtnText);
        EventCenter.AddEventListener("UploadVideo_To_Jalvoria_Result", HandlerUploadOK);
    }
    void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshBtnText);
        EventCenter.RemoveEventListener("UploadVideo_To_Jalvoria_Result", HandlerUploadOK);
    }
    void HandlerUploadOK(object obj)
    {
        if(obj != null)
        {
            UploadVideoRslt result = obj as UploadVideoRslt;

            OrderDTO info = _data as OrderDTO;
            // Only a result whose srvNo equals this row's order is taken; other rows receiving the
            // same event ignore it.
            if(info.srvNo == result.srvNo)
            {
                var newInfo = new orderVideoListData();
                var dtNow = System.DateTime.Now;
                var dtFrom1970 = new System.DateTime(1970, 1, 1);
                System.TimeSpan toNow =  new System.TimeSpan(dtNow.Ticks - dtFrom1970.Ticks); 
                // The cast applies to TotalSeconds before the multiply, so 1234.7 seconds becomes
                // 1234 and then 1234000, in the millisecond unit the video item reads.
                // DateTime.Now is local time.
                newInfo.createTime = (ulong)toNow.TotalSeconds * 1000;
                newInfo.video = result.url;
                // Appends to the order object itself, so the entry remains if the row is rebound
                // to the same OrderDTO. The nested list is then rebound to redraw.
                info.orderVideoList.Add(newInfo);
                _listVideo.SetData<OrderItemListRenderVideoItem>(info.orderVideoList);
            }
        }
    }
    public override void SetData(object data)
    {
        base.SetData(data);
        var info = data as OrderDTO;
        // Runs first because it depends only on _data, which base.SetData has just set.
        RefreshBtnText();
        var str_list = new List<string>();
        // Each entry is rich text: a black label, then the value in dark grey.
        str_list.Add("<color=black>召请人</color>     :  <color=#202020>"  + info.realNameCaller  + "</color>");
        str_list.Add("<color=black>创建时间</color>  :  <color=#202020>"     + GetDateFromTicks(info.createTime) + "</color>");
        str_list.Add("<color=black>订单号</color>     :  <color=#202020>"      + info.srvNo  + "</color>");
        str_list.Add("<color=black>订单类型</color>  :  <color=#202020>"  + info.processTypeDesc + "</color>");
        str_list.Add("<color=black>机型</color>         :  <color=#202020>"          + info.machineTypeName  + "</color>");
        str_list.Add("<color=black>小时数</color>     :  <color=#202020>"           + info.totaltime  + "</color>");
        str_list.Add("<color=black>预约时间</color>  :  <color=#202020>"        + info.requestTime  + "</color>");
        str_list.Add("<color=black>问题描述</color>  :  <color=#202020>"        + info.callReason  + "</color>");
        _listAttr.SetData<OneTextItemRenderer>(str_list);
        _listVideo.SetData<OrderItemListRenderVideoItem>(info.orderVideoList);
    }
    string GetDateFromTicks(ulong time)
    {
        System.DateTime dt = new System.DateTime(1970, 1, 1);
        dt = dt.AddMilliseconds(time);
        return dt.ToString();
    }
    /// <summary>
    /// obj defaults to null so the method works both as an event listener and as a direct call. A
    /// null shared order, or one with another srvNo, gives the link text.
    /// </summary>
    void RefreshBtnText(object obj = null)
    {
        if(DataManager.OrderDto == null || DataManager.OrderDto.srvNo != (_data as OrderDTO).srvNo)
        {
            _textBtnJiaGua.text = "关联订单";
        }
        else
        {
            _textBtnJiaGua.text = "取消关联";
        }
    }

    void ClkBtnUploadVideo()
    {
        // While another upload runs, a new one is refused and the progress panel is shown instead.
        if(SYVideoUpload.isUploadVideoToJalvoria)
        {
            Alert.Show("还有文件正在上传，请稍后...");
            UIManager.Show("UIUploadVideoToJalvoria");
            return;
        }
        // An empty or null path ends the callback without uploading. Otherwise the upload is keyed
        // by this order's srvNo, which HandlerUploadOK later matches.
        OpenFileDialogUtil.SelectFile((str)=>{
            var d = data as OrderDTO;
            if(string.IsNullOrEmpty(str))
            {
                return;
            }
            SYVideoUpload.Upload(d.srvNo, str);
            UIManager.Show("UIUploadVideoToJalvoria");
        });
    }
    void ClkBtnJiaGua()
    {
        // Linking replaces any other linked order; clicking the already linked order clears it.
        if(DataManager.OrderDto == null || DataManager.OrderDto.srvNo != (_data as OrderDTO).srvNo)
        {
            DataManager.SetOrderDTO(_data as OrderDTO);
        }
        else
        {
           DataManager.ClearOrderDTO();
        }
        // Broadcast first so every enabled row, this one included, relabels through
        // RefreshBtnText.
        EventCenter.DispatchEvent("Refresh_JiaGuaDingDan");
        UIManager.Hide("UIJiaGuaDingDan");
    }


}
