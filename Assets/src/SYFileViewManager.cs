/*
 * Builds a folder and file tree from the server's material list, hands it to the scene's
 * FileViewManager, and answers that manager's click, enable and disable callbacks for each entry.
 * Awake hooks the three callbacks, and Start requests the list, fills FileDic and the root list,
 * then has the manager build its UI. Clicking an image or PDF downloads it and shows progress
 * through the fill of the entry's "Icon/Image" overlay, while a video URL goes to the video
 * player. A search field filters FileDic by name, and the panel's parent slides in and out with
 * DOTween.
 */
using DG.Tweening;
using Paroxe.PdfRenderer;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SYFileViewManager : MonoBehaviour
{
    /// <summary>
    /// Folders and files share this map, keyed by server id; entries are created on demand, so a
    /// child can reference a parent before that parent's own row is read.
    /// </summary>
    public Dictionary<string, FileViewManager.FileData> FileDic = new Dictionary<string, FileViewManager.FileData>();
    /// <summary>
    /// Read only when an image or PDF entry is enabled, so a change shows on entries the next time
    /// they are enabled.
    /// </summary>
    public bool NeedSendOut = false;
    public FileViewManager mFileMan;

    private void Awake()
    {
        mFileMan = FindObjectOfType<FileViewManager>();
        mFileMan.FileOnClickEvent = FileOnClickEvent;
        mFileMan.FileOnEnableEvent = FileOnEnableEvent;
        mFileMan.FileOnDisableEvent = FileOnDisableEvent;
    }

    /// <summary>
    /// Slides the parent along x over 0.3 seconds. Shown is half the screen width on phone and a
    /// third elsewhere; hidden is 1.5 widths, past the right edge. Screen.width / 2 is integer
    /// division, so a width of 1081 gives 540.
    /// </summary>
    public void SetFileViewActive(bool _active)
    {
        if (UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            float moveX = _active ? Screen.width / 2 : Screen.width * 1.5f;
            transform.parent.DOMoveX(moveX, 0.3f);
        }
        else
        {
            float moveX = _active ? Screen.width / 3 : Screen.width * 1.5f;
            transform.parent.DOMoveX(moveX, 0.3f);
        }
    }
    /// <summary>
    /// Same positions as the overload above, with a caller-chosen tween duration.
    /// </summary>
    public void SetFileViewActive(bool _active,float dur)
    {
        if (UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            float moveX = _active ? Screen.width / 2 : Screen.width * 1.5f;
            transform.parent.DOMoveX(moveX, dur);
        }
        else
        {
            float moveX = _active ? Screen.width / 3 : Screen.width * 1.5f;
            transform.parent.DOMoveX(moveX, dur);
        }
    }



    private void Start()
    {
        GetFileInfoForServer();
        InitSearchUI();
    }

    void InitSearchUI()
    {
        // The lambda captures the field and reads its text at click time; an empty query is
        // ignored.
        var ipt = transform.parent.Find("UpUIRoot/InputField").GetComponent<InputField>();
        ipt.transform.Find("Btn").GetComponent<Button>().onClick.AddListener(() =>
        { if (ipt.text != "") { SearchFiles(ipt.text); } });

    }

    #region ----文件

    public void GetFileInfoForServer()
    {
        // Nothing happens unless the state is "success", so a failed request leaves the previous
        // list in place. The tree is filled before InitUI so the manager builds from the new data.
        ServerMessManager.Ins.GetMaterialList((res) =>
        {
            if (res.state == "success")
            {
                InitFileList(res.data);
                mFileMan.InitUI();
            }
        });

    }

    /// <summary>
    /// Case-insensitive substring match tested in order, so the first hit wins: a type name
    /// containing both "PDF" and "PNG" gives Pdf. Anything unmatched gives None.
    /// </summary>
    FileViewManager.FLIE_TYPE CheckFileType(string str)
    {
        if (str.ToUpper().Contains("PDF"))
        {
            return FileViewManager.FLIE_TYPE.Pdf;
        }
        else if (str.ToUpper().Contains("JPG") || str.ToUpper().Contains("PNG"))
        {
            return FileViewManager.FLIE_TYPE.Image;
        }
        else if (str.ToUpper().Contains("FBX"))
        {
            return FileViewManager.FLIE_TYPE.Model;
        }
        else if (str.ToUpper().Contains("MP4"))
        {
            return FileViewManager.FLIE_TYPE.Video;
        }
        return FileViewManager.FLIE_TYPE.None;
    }


    /// <summary>
    /// Get-or-create: a repeated id returns the same FileData instead of adding a second one.
    /// </summary>
    FileViewManager.FileData CheckAddFileToDic(string fid)
    {
        if (!FileDic.ContainsKey(fid))
        {
            FileViewManager.FileData fd = new FileViewManager.FileData();
            FileDic.Add(fid, fd);
        }
        return FileDic[fid];
    }

    void InitFileList(EnterpriseFile fInfo)
    {
        // Both collections are cleared so a second call rebuilds the tree instead of appending to
        // it.
        FileDic.Clear();
        mFileMan.mFileList.Clear();


        Dictionary<string, string> TypeDic = new Dictionary<string, string>();
        // If two types share an id, the first name is kept.
        foreach (EnterpriseFileTYPE type in fInfo.fileTypeList)
        {
            if (!TypeDic.ContainsKey(type.F_TypeID))
            {
                TypeDic.Add(type.F_TypeID, type.F_TypeName);
            }
        }


        // Item rows are folders. A parent id of "0" marks a root. Otherwise the child joins its
        // parent's list, creating a placeholder parent if needed; a parent that never appears as a
        // row keeps default values and is not reachable from the roots. A repeated id is linked
        // again, so it can appear twice in a list.
        foreach (MaterialItemsEntity file in fInfo.itemList)
        {
            FileViewManager.FileData newFile = CheckAddFileToDic(file.F_Id);
            if (file.F_ParentId == "0")
            {
                mFileMan.mFileList.Add(newFile);
            }
            else
            {
                CheckAddFileToDic(file.F_ParentId).SubFileList.Add(newFile);
            }
            newFile.Type = FileViewManager.FLIE_TYPE.Folder;
            newFile.Name = file.F_ItemName;
        }

        // Detail rows are files, attached only when their item id is already in FileDic (a real
        // folder or a placeholder parent); other rows are skipped.
        foreach (MaterialItemsDetailEntity file in fInfo.itemDetailList)
        {
            if (FileDic.ContainsKey(file.F_ItemId))
            {
                FileViewManager.FileData newFile = CheckAddFileToDic(file.F_Id);
                CheckAddFileToDic(file.F_ItemId).SubFileList.Add(newFile);
                newFile.Name = file.F_DetailName;
                newFile.FID = file.F_Id;
                // With an unknown file type id, the default "png" makes the entry an Image.
                string str = "png";
                if (TypeDic.ContainsKey(file.F_FileTypeId))
                {
                    str = TypeDic[file.F_FileTypeId];
                }
                newFile.Type = CheckFileType(str);
                // Backslashes become forward slashes before the path is joined to HttpDN, so
                // "docs\a.pdf" becomes HttpDN + "docs/a.pdf".
                newFile.Url = ServerMessManager.Ins.HttpDN + file.F_FilePath.Replace('\\', '/');
            }
        }

    }

    /// <summary>
    /// If the sprite is already held and the entry is on screen, it sets the sprite, makes sure an
    /// ImageControl is on the icon, and invokes the icon Button's click. Otherwise it starts a
    /// download, but only while DLprogress is 0.
    /// </summary>
    void ImgOnClickEvent(FileViewManager.FileData _fData)
    {
        Debug.Log(_fData.Name + "被点击");
        if (_fData.obj != null && _fData.spr != null)
        {
            _fData.obj.transform.Find("Icon").GetComponent<Image>().sprite = _fData.spr;
            ImageControl ctrl = _fData.obj.transform.Find("Icon").GetComponent<ImageControl>();
            if (ctrl == null) ctrl = _fData.obj.transform.Find("Icon").gameObject.AddComponent<ImageControl>();
            ctrl.GetComponent<Button>().onClick.Invoke();
        }
        else
        {
            if (_fData.DLprogress == 0)
            {

                ServerMessManager.Ins.SetAsyncImage(null, _fData.Url, (progress, spr) =>
                {
                    if (_fData.obj != null)
                    {
                        // The overlay empties as the download runs: progress 0.25 gives a fill of
                        // 0.75.
                        _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 1 - progress;
                    }
                    if (spr != null)
                    {
                        _fData.spr = spr;
                        _fData.NeedDownLoad = false;
                        if (_fData.obj != null)
                        {
                            var img = _fData.obj.transform.Find("Icon").GetComponent<Image>();
                            img.sprite = _fData.spr;
                            // Resizes the icon to the sprite's aspect ratio in the default fit
                            // mode.
                            KeepImgSizeRatio(img);
                        }
                    }
                }, false);
            }
        }
    }

    /// <summary>
    /// A cached PDF with a visible entry opens as soon as loading reports progress 1. Otherwise it
    /// downloads while driving the overlay fill, clears NeedDownLoad and opens the viewer. A cached
    /// PDF whose entry is not visible also takes this second path.
    /// </summary>
    void PdfOnclickEvent(FileViewManager.FileData _fData)
    {
        if (_fData.obj != null && ServerMessManager.Ins.CheckPdfCache(_fData.Url))
        {
            ServerMessManager.Ins.LoadAsyncPdf(_fData.Url, (progress, path) =>
            {
                if (progress >= 1)
                {
                    if (path != null)
                    {
                        CreatePdfUI(path);
                    }
                }
            });
        }
        else
        {
            if (_fData.DLprogress == 0)
            {
                ServerMessManager.Ins.LoadAsyncPdf(_fData.Url, (progress, path) =>
                {
                    if (_fData.obj != null)
                    {
                        _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 1 - progress;
                    }
                    if (progress >= 1)
                    {
                        if (path != null)
                        {
                            _fData.NeedDownLoad = false;
                            CreatePdfUI(path);
                        }
                    }
                }
                );
            }
        }
    }

    void VideoOnclickEvent(FileViewManager.FileData _fData)
    {

        URLVideoPlayer.Ins.SetViewActive(true, _fData.Url);
    }

    /// <summary>
    /// Only Image, Pdf and Video react; Folder, Model and None clicks do nothing here.
    /// </summary>
    void FileOnClickEvent(FileViewManager.FileData _fData)
    {
        switch (_fData.Type)
        {
            case FileViewManager.FLIE_TYPE.Image:
                {
                    ImgOnClickEvent(_fData);
                    break;
                }
            case FileViewManager.FLIE_TYPE.Pdf:
                {
                    PdfOnclickEvent(_fData);
                    break;
                }
            case FileViewManager.FLIE_TYPE.Video:
                {
                    VideoOnclickEvent(_fData);
                    break;
                }
            default:
                break;
        }
    }

    void FileOnEnableEvent(FileViewManager.FileData _fData)
    {
        if (_fData.obj != null)
        {
            // Copies the icon sprite onto the overlay so the progress fill is drawn over the same
            // picture.
            _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().sprite = _fData.obj.transform.Find("Icon").GetComponent<Image>().sprite;
        }
        switch (_fData.Type)
        {
            case FileViewManager.FLIE_TYPE.Folder:
                {
                    // Folders never show the send button.
                    if (_fData.obj != null && _fData.obj.transform.Find("Send") != null)
                    {
                        _fData.obj.transform.Find("Send").gameObject.SetActive(false);
                    }
                    break;
                }
            case FileViewManager.FLIE_TYPE.Image:
                {
                    if (_fData.obj != null && _fData.obj.transform.Find("Send") != null)
                    {
                        Button btn = _fData.obj.transform.Find("Send").GetComponent<Button>();
                        // The check keeps repeated enables from stacking EventTrigger components
                        // on the button.
                        if (btn.gameObject.GetComponent<EventTrigger>() == null)
                        {
                            btn.gameObject.AddComponent<EventTrigger>();
                        }
                        btn.gameObject.SetActive(NeedSendOut);
                        if (NeedSendOut)
                        {
                            // Listeners are cleared first so re-enabling the entry does not add a
                            // second send handler.
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() =>
                            {
                                Global.Ins.FileTranMSrc.ShowModelTipsById(0, _fData.FID, "002");
                            });
                        }
                    }
                    // If the image is cached, it loads the sprite at once and sets the fill to 0
                    // to mark the entry as downloaded.
                    if (ServerMessManager.Ins.CheckImgCache(_fData.Url))
                    {
                        Image img = _fData.obj.transform.Find("Icon").GetComponent<Image>();
                        ServerMessManager.Ins.SetAsyncImage(null, _fData.Url, (p, spr) =>
                        {
                            if (spr != null)
                            {
                                _fData.spr = spr;
                                if (_fData.obj != null)
                                {
                                    _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 0;
                                    img.sprite = _fData.spr;
                                    KeepImgSizeRatio(img);
                                }
                            }
                        }, false);
                    }
                    break;
                }
            case FileViewManager.FLIE_TYPE.Pdf:
                {
                    if (_fData.obj != null && _fData.obj.transform.Find("Send") != null)
                    {
                        Button btn = _fData.obj.transform.Find("Send").GetComponent<Button>();
                        if (btn.gameObject.GetComponent<EventTrigger>() == null)
                        {
                            btn.gameObject.AddComponent<EventTrigger>();
                        }
                        btn.gameObject.SetActive(NeedSendOut);
                        if (NeedSendOut)
                        {
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() =>
                            {
                                Global.Ins.FileTranMSrc.ShowModelTipsById(0, _fData.FID, "005");
                            });
                        }
                    }
                    // A cached PDF shows an empty overlay; an uncached one keeps its current fill.
                    if (ServerMessManager.Ins.CheckPdfCache(_fData.Url))
                    {
                        _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 0;
                    }
                    break;
                }
            case FileViewManager.FLIE_TYPE.Video:
                {
                    // Videos are streamed, not downloaded, so the overlay is always cleared.
                    _fData.obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 0;
                    break;
                }
            default:
                break;
        }
    }

    void FileOnDisableEvent(FileViewManager.FileData _fData)
    {
        // Removes the ImageControl and the icon Button left by an image click. The Button is
        // destroyed only when an ImageControl is present.
        if (_fData.obj != null)
        {
            if (_fData.obj.transform.Find("Icon").GetComponent<ImageControl>() != null)
            {
                Destroy(_fData.obj.transform.Find("Icon").GetComponent<ImageControl>());
                Destroy(_fData.obj.transform.Find("Icon").GetComponent<Button>());
            }
        }
        switch (_fData.Type)
        {
            case FileViewManager.FLIE_TYPE.Image:
                {

                    // Sets the icon size back to the overlay's size, undoing the aspect-ratio
                    // resize.
                    _fData.obj.transform.Find("Icon").GetComponent<RectTransform>().sizeDelta = _fData.obj.transform.Find("Icon/Image").GetComponent<RectTransform>().sizeDelta;
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Every call makes a new viewer instance from the "UI/PDFView" resource. Its Close button
    /// destroys that instance.
    /// </summary>
    void CreatePdfUI(string path)
    {

        GameObject pdf = Instantiate(Resources.Load<GameObject>("UI/PDFView"));

        PDFViewer v = pdf.GetComponentInChildren<PDFViewer>();
        v.FileSource = PDFViewer.FileSourceType.FilePath;
        v.FilePath = path;

        pdf.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => { Destroy(pdf); });
        pdf.SetActive(true);
    }


    /// <summary>
    /// Fits the image's aspect ratio by keeping one side of sizeDelta and deriving the other. With
    /// full false and a 200x200 rect showing a 400x100 sprite, xRatio 0.5 is not above yRatio 2, so
    /// width stays 200 and height becomes 200 × 0.25 = 50, fitting inside. With full true the
    /// opposite side is kept, so the image fills the box. It changes sizeDelta, which matches the
    /// rect size only when the anchors do not stretch.
    /// </summary>
    void KeepImgSizeRatio(Image img, bool full = false)
    {
        var preSize = new Vector2(img.preferredWidth, img.preferredHeight);
        RectTransform rt = img.GetComponent<RectTransform>();
        var xRatio = rt.rect.size.x / preSize.x;
        var yRatio = rt.rect.size.y / preSize.y;
        if ((xRatio > yRatio ? true : false) == full)
        {
            var ratio = preSize.y / preSize.x;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.x * ratio);
        }
        else
        {
            var ratio = preSize.x / preSize.y;
            rt.sizeDelta = new Vector2(rt.sizeDelta.y * ratio, rt.sizeDelta.y);
        }

    }

    /// <summary>
    /// Case-sensitive substring search over every folder and file in FileDic, in dictionary order.
    /// Entries without a name are logged and skipped, and entries of type None are skipped too. No
    /// match shows a tip for 1.5 seconds and leaves the current list as it is.
    /// </summary>
    void SearchFiles(string str)
    {
        List<FileViewManager.FileData> fileList = new List<FileViewManager.FileData>();
        foreach (KeyValuePair<string, FileViewManager.FileData> keyValue in FileDic)
        {
            if (keyValue.Value.Name == null)
            {
                Debug.Log("文件异常");
            }
            else if (keyValue.Value.Type == FileViewManager.FLIE_TYPE.None)
            {

            }
            else if (keyValue.Value.Name.Contains(str))
            {
                fileList.Add(keyValue.Value);
            }
        }
        if (fileList.Count == 0)
        {
            UIManagerOld.Ins.ShowTips("没有搜索到相关内容", 1.5f);
            return;
        }
        mFileMan.ShowFileList(fileList);
    }


    #endregion
}
