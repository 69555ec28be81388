/*
 * Renders one FileData entry of the file browser: a folder card with a remotely loaded thumbnail,
 * or a file row with a type icon and a mask whose fill shows download state. Clicks route by type.
 * Folders go back to the panel through Refresh_UIFileView_Folder, videos open the video viewer,
 * and other files download through ResLoadManager before opening in the image or PDF viewer. In
 * folder-picking mode a select button reports the entry, and inside a room images and PDFs can be
 * sent as chat file actions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class UIFileViewItem : UIListItemRenderer
{
    Text _textFileName;
    Text _textFolderName;

    Image _imgArrow;
    Image _imgTmp;
    Image _imgFile;
    Image _imgFileMask;
    Button _sendBtn;
    Button _btnSelect;
    Transform _transPanelFile;
    Transform _transPanelFolder;
    /// <summary>
    /// Download state of this row's file. It is reset on each SetData and advanced by clicks and
    /// HandlerLoadOK; Update polls progress while it is Downloading.
    /// </summary>
    ResStatus _resStatus;
    void Awake()
    {
        _transPanelFile = transform.FindInChildren("PanelFile");
        _transPanelFolder = transform.FindInChildren("PanelFolder");
        _textFolderName = transform.FindInChildren("TextFolderName").GetComponent<Text>();
        _textFileName = transform.FindInChildren("TextFileName").GetComponent<Text>();
        _imgTmp = transform.FindInChildren("ImgTmp").GetComponent<Image>();
        _imgArrow = transform.FindInChildren("ImgArrow").GetComponent<Image>();
        _imgFile = transform.FindInChildren("ImgFile").GetComponent<Image>();
        _imgFileMask = transform.FindInChildren("ImgFileMask").GetComponent<Image>();
        _sendBtn = this.transform.FindInChildren("Send").GetComponent<Button>();
        _btnSelect = this.transform.FindInChildren("BtnSelect").GetComponent<Button>();
        _btnSelect.onClick.AddListener(ClkBtnSelect);
    }

    void ClkBtnSelect()
    {
        // Reports this entry as the chosen folder, then closes both panel variants by name.
        EventCenter.DispatchEvent("Select_Video_Upload_Folder", _data);
        UIManager.Hide("UIFileView");
        UIManager.Hide("UIFileViewPc");
    }
    void LoadImgTmpOk(bool succ, object obj)
    {
        // Results that arrive after the row was deactivated are ignored. Row height is thumbnail
        // height plus 180, as in SetData.
        if(succ && this.gameObject.activeSelf)
        {
            _imgTmp.sprite = obj as Sprite;
            _imgTmp.AutoSizeByParentWidth();
            (this.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (_imgTmp.transform as RectTransform).sizeDelta.y + 180);
        }
    }
    public override void SetData(object data)
    {
        base.SetData(data);
        // The select button appears only while the browser is in folder-picking mode.
        if(UIFileViewBase.type == UIFileViewType.ShiPinKuFolder)
        {
            _btnSelect.gameObject.SetActive(true);
        }
        else
        {
            _btnSelect.gameObject.SetActive(false);
        }
        _resStatus = ResStatus.Unknown;
        var info = data as FileData;
        _textFileName.text = info.Name;
        _textFolderName.text = info.Name;

        var arrowTrans = _imgArrow.transform as RectTransform;
        var folderTextTrans = _textFolderName.transform as RectTransform;

        // The folder panel is turned on briefly so the ContentSizeFitter can size the name text.
        // The arrow is then placed 20 past that width, so text 140 wide puts the arrow's left edge
        // at 160. The file panel at height 180 is the default layout.
        _transPanelFolder.gameObject.SetActive(true);
        _textFolderName.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        arrowTrans.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, folderTextTrans.rect.width + 20, arrowTrans.sizeDelta.x);
        _transPanelFile.gameObject.SetActive(true);
        _transPanelFolder.gameObject.SetActive(false);
        var tfm = this.transform as RectTransform;
        tfm.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 180);

        // UIListItemRenderer 临时图片法让自己大起来
        string imgName = "";
        switch(info.Type)
        {
            // Folders show a placeholder sized to the row width so the height is right before the
            // real thumbnail arrives. For example, a placeholder 300 high gives a row 480 high.
            case "0":
            imgName = "icon_folder";
            _transPanelFile.gameObject.SetActive(false);
            _transPanelFolder.gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
            _imgTmp.sprite = Resources.Load<Sprite>("UI/UIFileView/foldertmp");
            _imgTmp.AutoSizeByParentWidth();
            tfm.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (_imgTmp.transform as RectTransform).sizeDelta.y + 180);
            ResLoadManager.LoadRes(info.Img, LoadImgTmpOk, ResType.Texture);
            break;
            // Codes "002" and "003" share the png icon; unknown codes fall back to the generic
            // file icon.
            case "001":
            imgName = "icon_pdf";
            break;
            case "002":
            imgName = "icon_png";
            break;
            case "003":
            imgName = "icon_png";
            break;
            case "004":
            imgName = "icon_file";
            break;
            case "005":
            imgName = "icon_video";
            break;
            default:
            imgName = "icon_file";
            break;
        }
        _imgFile.sprite = Resources.Load<Sprite>("UI/UIFileView/" + imgName);
        _imgFileMask.sprite = _imgFile.sprite;

        // Folders and videos have nothing to download, so their mask is full. Other files are full
        // only if already downloaded.
        switch(FileDataUtils.Type(info))
        {
            case FILEDATA_TYPE.Folder:
            case FILEDATA_TYPE.Video:
            _imgFileMask.fillAmount = 1;
            break;
            default:
            // 看下载没
            _resStatus = ResLoadManager.GetResStatus(info.Url);
            if(_resStatus == ResStatus.DownOk)
            {
                _imgFileMask.fillAmount = 1;
            }
            else
            {
                _imgFileMask.fillAmount = 0;
            }
            break;
        }

        // 发送功能:
        //  需要角色
        //  需要对应类型
        CheckAndAddSendBtnEvent(info);

    }

    void CheckAndAddSendBtnEvent(FileData info)
    {
        // Sending needs the user to be in a room, and is offered for images and PDFs only.
        if(DataManager.CurUserMark != UserMark.InRoom && DataManager.CurUserMark != UserMark.InRoom_QiangDan)
        {
            _sendBtn.gameObject.SetActive(false);
            return;
        }
        if( FileDataUtils.Type(info) == FILEDATA_TYPE.Jpg
          || FileDataUtils.Type(info) == FILEDATA_TYPE.Png
          || FileDataUtils.Type(info) == FILEDATA_TYPE.Pdf)
        {
            _sendBtn.gameObject.SetActive(true);
            // Rows are reused for other entries, so old listeners are removed before binding this
            // entry.
            _sendBtn.onClick.RemoveAllListeners();
            _sendBtn.onClick.AddListener(()=>{OnSendBtnClick(info);});
        }
        else
        {
            _sendBtn.gameObject.SetActive(false);
        }
    }

    void OnSendBtnClick(FileData info)
    {
        // After confirmation, the chat action carries the file id, URL and name; its action type
        // follows the file type.
        Confirm.Show("即将要发送文件:" + info.Name, (obj)=>{
            ChatContent chat = new ChatContent();
            chat.F_FileId = info.FID;
            chat.F_TextContent = info.Url;
            chat.F_TextSummary = info.Name;
            if( FileDataUtils.Type(info) == FILEDATA_TYPE.Png
             || FileDataUtils.Type(info) == FILEDATA_TYPE.Jpg)
            {
                chat.F_ActionType = ConversationActionType.ShareImage;
            }
            else if(FileDataUtils.Type(info) == FILEDATA_TYPE.Pdf)
            {
                chat.F_ActionType = ConversationActionType.ShareFile;
            }

            ServerManager.SendFileAction(chat, (res, data)=>{
                if(res)
                {
                    Alert.Show(info.Name + "\n发送成功");
                    var retData = data as ChatContent;
                    if( FileDataUtils.Type(info) == FILEDATA_TYPE.Png
                    || FileDataUtils.Type(info) == FILEDATA_TYPE.Jpg)
                    {
                        // The id returned by the server, not the local FID, is what goes out on
                        // the stream message.
                        AgoraStreamMsg.GetInstance().SendImage(retData.F_Id);
                    }
                    else if(FileDataUtils.Type(info) == FILEDATA_TYPE.Pdf)
                    {
                        AgoraStreamMsg.GetInstance().SendPdf(retData.F_Id);
                    }
                }
                else
                {
                    Alert.Show(info.Name + "发送失败\n" + data.ToString());
                }
            });
        }, null, null, "发送", "取消");
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        var info = _data as FileData;
        FILEDATA_TYPE type = FileDataUtils.Type(info);
        if(type == FILEDATA_TYPE.Folder)
        {
            EventCenter.DispatchEvent("Refresh_UIFileView_Folder", info);
        }
        else if(type == FILEDATA_TYPE.Video)
        {
            UIManager.Show("UIViewerVideo", info.Url);
        }
        else
        {
            // Downloaded files open at once; a click while downloading does nothing.
            if(_resStatus == ResStatus.DownOk)
            {
                // 显示下
                ShowAfterDownload();
            }
            else if(_resStatus == ResStatus.Unknown || _resStatus == ResStatus.DownError)
            {
                _resStatus = ResStatus.Downloading;
                if(FileDataUtils.Type(info) == FILEDATA_TYPE.Jpg
                    || FileDataUtils.Type(info) == FILEDATA_TYPE.Png)
                {
                    // The callback acts only if the row is still bound to the same URL, since the
                    // row may be rebound before the download ends. Images load as textures and
                    // other files as raw bytes.
                    ResLoadManager.LoadRes(info.Url, (succ, obj) => { if(_data is FileData cur && cur.Url == info.Url) HandlerLoadOK(succ, obj); }, ResType.Texture);
                }
                else
                {
                    ResLoadManager.LoadRes(info.Url, (succ, obj) => { if(_data is FileData cur && cur.Url == info.Url) HandlerLoadOK(succ, obj); }, ResType.Bytes);
                }
            }
        }
    }

    void ShowAfterDownload()
    {
        var info = _data as FileData;
        var type = FileDataUtils.Type(info);
        switch(type)
        {
            case FILEDATA_TYPE.Jpg:
            case FILEDATA_TYPE.Png:
            var data = new UIViewerImageInfo();
            var resfile = ResLoadManager.GetResFile(info.Url);
            // Without a cached file nothing is shown.
            if(resfile == null) break;
            data.sprite = resfile.obj as Sprite;
            UIManager.Show("UIViewerImage", data);
            break;
            case FILEDATA_TYPE.Pdf:
            var resPdf = ResLoadManager.GetResFile(info.Url);
            if(resPdf == null) break;
            UIManager.Show("UIViewerPdf", resPdf.obj);
            break;
            case FILEDATA_TYPE.Video:
            break;
            default:
            Debug.LogError("文件类型未处理" + FileDataUtils.Type(info));
            break;
        }
    }

    void HandlerLoadOK(bool succ, object obj)
    {
        if(succ)
        {
            _resStatus = ResStatus.DownOk;
            _imgFileMask.fillAmount = 1;
        }
        else
        {
            _resStatus = ResStatus.DownError;
            _imgFileMask.fillAmount = 0;
            Alert.Show("文件下载失败");
        }
    }

    void Update()
    {
        // While downloading, the mask fill follows the loader's progress every frame.
        if(_resStatus == ResStatus.Downloading)
        {
            var info = _data as FileData;
            _imgFileMask.fillAmount = ResLoadManager.GetProgress(info.Url);
        }
    }

    void OnDisable()
    {
        // Cancels a pending thumbnail load for this entry so LoadImgTmpOk is not called for a row
        // that has gone away.
        ResLoadManager.StopLoadRes((_data as FileData).Img, LoadImgTmpOk);
    }
}
