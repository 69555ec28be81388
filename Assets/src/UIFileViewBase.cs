/*
 * Runs a file browser panel over a folder tree fetched from the server. Show resets state and
 * requests the material or video list according to UIFileViewType. HandlerFileData flattens the
 * reply into _dic, keyed by parent id, and shows the root folder "0". Two UIList instances
 * alternate: the hidden one receives the next items and both slide, leftward when going deeper or
 * searching and rightward when going back. _stackFolder holds the folders to return to, and item
 * clicks reach RefreshFolder through the Refresh_UIFileView_Folder event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
public class UIFileViewBase : UIBase
{
    Button _btnSearch;
    InputField _inputSearch;
    Button _btnClose;
    Button _btnPre;
    Text _textTitle;
    /// <summary>
    /// Maps a parent id to its child entries; filled by InitFileData and read by SetFolder and by
    /// search.
    /// </summary>
    Dictionary<string, List<FileData> > _dic = new Dictionary<string, List<FileData>>();
    EnterpriseFile _data;
    // 左列表 中列表 右列表 切换列表

    UIList _list1;
    UIList _list2;
    UIList _curList;
    UIList _preList;
    /// <summary>
    /// Folder ids to return to, most recent on top.
    /// </summary>
    Stack<string> _stackFolder = new Stack<string>();
    Vector2 _posLeft;
    Vector2 _posMiddle;
    Vector2 _posRight;
    float _moveT = 0.3f;
    /// <summary>
    /// Static so list items can read the mode through type; it holds whatever mode the most
    /// recently shown panel received.
    /// </summary>
    static UIFileViewType _type;
    public static UIFileViewType type{
        get{return _type;}
    }
    string _curFolder;
    /// <summary>
    /// Pseudo folder id for search results.
    /// </summary>
    const string _searchFolder = "-1";
    void Awake()
    {
        _btnSearch = transform.FindInChildren("BtnSearch").GetComponent<Button>();
        _btnSearch.onClick.AddListener(ClkBtnSearch);
        _inputSearch = transform.FindInChildren("InputSearch").GetComponent<InputField>();
        _textTitle = transform.FindInChildren("TextTitle").GetComponent<Text>();
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnPre = transform.FindInChildren("BtnPre").GetComponent<Button>();
        _btnPre.onClick.AddListener(ClkBtnPre);
        _btnPre.gameObject.SetActive(false);
        _list1 = transform.FindInChildren("List1").gameObject.AddComponent<UIList>();
        _list2 = transform.FindInChildren("List2").gameObject.AddComponent<UIList>();
        var r = _list1.transform as RectTransform;
        // Slots sit one list width to each side of the resting position. For example, width 600 at
        // (0, -40) gives (-600, -40), (0, -40) and (600, -40). They are measured from List1 and
        // used for both lists.
        _posLeft    = new Vector2(-r.rect.width, r.anchoredPosition.y);
        _posMiddle  = r.anchoredPosition;
        _posRight   = new Vector2(r.rect.width, r.anchoredPosition.y);
    }
    void ClkBtnSearch()
    {
        string str = _inputSearch.text;
        if(string.IsNullOrEmpty(str))
        {
            Alert.Show("搜索条件不能为空");
            return;
        }
        // Only file entries (Type not "0") from every loaded folder match, by case-sensitive
        // substring of Name.
        List<FileData> matches = new List<FileData>();
        foreach(var l in _dic.Values)
        {
            foreach(var data in l)
            {
                if(data.Type != "0" && data.Name.Contains(str)){
                    matches.Add(data);
                }
            }
        }
        if(matches.Count == 0)
        {
            Alert.Show("没有找到文件");return;
        }

        _btnPre.gameObject.SetActive(true);
        // Only the first search from a real folder records that folder, so going back after any
        // number of searches returns there.
        if(_curFolder != _searchFolder)
        {
            _stackFolder.Push(_curFolder);
            _curFolder = _searchFolder;
        }
        // Swap so the off-screen list takes the new items while the visible one slides out with
        // its old content.
        var tmpList = _preList; _preList = _curList; _curList = tmpList;
        _curList.SetData<UIFileViewItem>(matches);
        DoAnimMoveNext();
        TestDebugLog();
    }
    void OnEnable()
    {
        EventCenter.AddEventListener("Refresh_UIFileView_Folder", RefreshFolder);
    }
    void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_UIFileView_Folder", RefreshFolder);
    }
    void ClkBtnPre()
    {
        var folderId = _stackFolder.Pop();
        // Reaching root "0" hides the back button.
        if(folderId == "0"){
            _btnPre.gameObject.SetActive(false);
        }

        var list = SetFolder(folderId);
        // An empty or unknown folder leaves both lists and their positions unchanged.
        if(list!=null && list.Count>0)
        {
            var tmp = _preList; _preList = _curList; _curList = tmp;
            _curList.SetData<UIFileViewItem>(list); DoAnimMovePre();
        }
        TestDebugLog();
    }
    void RefreshFolder(object obj)
    {
        var info = obj as FileData;
        string panel = info.FID;
        // The FID of the clicked folder entry is the key of its children in _dic.
        var list = SetFolder(panel);
        if(list!=null && list.Count>0)
        {
            // The clicked entry's ParentID is the folder being left, so back returns to it.
            _stackFolder.Push(info.ParentID);
            _btnPre.gameObject.SetActive(true);
            var tmp = _preList; _preList = _curList; _curList = tmp;
            _curList.SetData<UIFileViewItem>(list); DoAnimMoveNext();
        }
        else
        {
            Alert.Show("目录为空");
        }
        TestDebugLog();
    }
    void TestDebugLog()
    {
    }
    void DoAnimMovePre()
    {
        var curTrans = _curList.transform as RectTransform;
        var preTrans = _preList.transform as RectTransform;
        // The incoming list jumps to the left slot, then both tween over _moveT seconds: incoming
        // to the middle, outgoing to the right.
        curTrans.anchoredPosition = _posLeft;
        DOTween.To(()=>curTrans.anchoredPosition, (v)=>curTrans.anchoredPosition = v, _posMiddle, _moveT);
        DOTween.To(()=>preTrans.anchoredPosition, (v)=>preTrans.anchoredPosition = v, _posRight, _moveT);
    }

    void DoAnimMoveNext()
    {
        var curTrans = _curList.transform as RectTransform;
        var preTrans = _preList.transform as RectTransform;
        // Mirror of DoAnimMovePre: the incoming list starts on the right and the outgoing one
        // leaves to the left.
        curTrans.anchoredPosition = _posRight;
        DOTween.To(()=>curTrans.anchoredPosition, (v)=>curTrans.anchoredPosition = v, _posMiddle, _moveT);
        DOTween.To(()=>preTrans.anchoredPosition, (v)=>preTrans.anchoredPosition = v, _posLeft, _moveT);
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        _inputSearch.text = "";
        _dic.Clear();
        _stackFolder.Clear();
        _btnPre.gameObject.SetActive(false);
        // 隐藏两个list直到数据加载完毕
        _curList = _list1;
        _preList = _list2;
        var curTrans = _curList.transform as RectTransform;
        var preTrans = _preList.transform as RectTransform;
        // Both lists are reset to known slots, since an earlier session may have left either one
        // off to the left.
        curTrans.anchoredPosition = _posMiddle;
        preTrans.anchoredPosition = _posRight;
        _curList.gameObject.SetActive(false);
        _preList.gameObject.SetActive(false);

        // obj must be a boxed UIFileViewType; unboxing anything else throws.
        _type = (UIFileViewType)obj;
        switch(_type)
        {
            case UIFileViewType.ZhiShiKu:
            _textTitle.text = "企业知识库";
            ServerManager.GetMaterialList(HandlerFileData);
            break;
            case UIFileViewType.ShiPinKu:
            _textTitle.text = "视频案例库";
            ServerManager.GetVideoList(HandlerFileData);
            break;
            // Folder-picking mode also uses the video list; InitFileData then keeps folders only.
            case UIFileViewType.ShiPinKuFolder:
            _textTitle.text = "选择视频案例目录";
            ServerManager.GetVideoList(HandlerFileData);
            break;
            default:
            Debug.LogError("未定义");
            break;
        }
    }

    void HandlerFileData(bool succ, object obj)
    {
        // _data is assigned before the check, so a failed reply leaves the lists hidden.
        _data = obj as EnterpriseFile;
        if(!succ || _data == null)
        {
            Alert.Show("获取数据失败");
            return;
        }
        InitFileData();
        _curList.gameObject.SetActive(true);
        _preList.gameObject.SetActive(true);
        // Root entries are those whose parent id is "0".
        var list = SetFolder("0");
        if(list != null){
            _curList.SetData<UIFileViewItem>(list);
        }
    }

    List<FileData> SetFolder(string folder)
    {
        // A missing key gives null. _curFolder changes only to a folder that has entries.
        _dic.TryGetValue(folder, out var list);
        if(list != null && list.Count > 0)
        {
            _curFolder = folder;
        }
        return list;
    }

    void InitFileData()
    {
        // 数据格式转换下
        _dic.Clear();
        // Folder entries become FileData with Type "0", keyed by their parent. Backslashes in
        // image paths become forward slashes.
        foreach(var v in _data.itemList)
        {
            string fatherId = v.F_ParentId;
            if(!_dic.TryGetValue(fatherId, out var list))
            {
                list = new List<FileData>();
                _dic.Add(fatherId, list);
            }
            FileData data = new FileData();
            data.FID = v.F_Id;
            data.Name = v.F_ItemName;
            data.Type = "0";
            data.ParentID = fatherId;
            data.Img = v.F_ImagePath.Replace("\\", "/");
            list.Add(data);
        }
        // In folder-picking mode files are left out, so the lists show folders only.
        if(_type == UIFileViewType.ShiPinKuFolder)
        {
            return;
        }
        // File entries are keyed by the folder they belong to and keep the server's file type code
        // as Type.
        foreach(var v in _data.itemDetailList)
        {
            string fatherId = v.F_ItemId;
            if(!_dic.TryGetValue(fatherId, out var list))
            {
                list = new List<FileData>();
                _dic.Add(fatherId, list);
            }
            FileData data = new FileData();
            data.FID = v.F_Id;
            data.Name = v.F_DetailName;
            data.Type = v.F_FileTypeId;
            data.Url = v.F_FilePath.Replace("\\", "/");
            data.ParentID = fatherId;
            list.Add(data);
        }
    }

    void ClkBtnClose()
    {
        Hide();
        // In folder-picking mode, closing reports a null selection on the same event a picked
        // folder uses.
        if(_type == UIFileViewType.ShiPinKuFolder)
        {
            EventCenter.DispatchEvent("Select_Video_Upload_Folder", null);
        }
    }

    public override void Hide()
    {
        base.Hide();
    }
}
