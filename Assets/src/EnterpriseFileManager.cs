/*
 * Builds a browsable three-column file library from server data: top folders, subfolders and files
 * are cloned from templates and registered by id in EnterpriseFileDic, each linked to its parent.
 * SwitchFolder slides the column group one column-width per layer and activates the opened
 * folder's children. Clicking a file hides the panel, runs mode checks on the owning item's code
 * and passes the file to FileTranMSrc. A second request fills mVideoFileDic with folder names and
 * their children. InitUI must run before CreateFileUI.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// 物料文件库实体
/// </summary>
[System.Serializable]
public class MaterialItemsEntity
{
    public string F_Id;
    public string F_ParentId;
    public string F_ItemCode;
    public string F_ItemName;
    public bool? F_IsTree;
    public int? F_Layers;
    public int? F_SortCode;
    public bool? F_DeleteMark;
    public bool? F_EnabledMark;
    public string F_Description;
    public System.DateTime? F_CreatorTime;
    public string F_CreatorUserId;
    public System.DateTime? F_LastModifyTime;
    public string F_LastModifyUserId;
    public System.DateTime? F_DeleteTime;
    public string F_DeleteUserId;
    public string F_ImagePath;
}


/// <summary>
/// 物料文件库详情实体
/// </summary>
[System.Serializable]
public class MaterialItemsDetailEntity
{
    public string F_Id;
    public string F_ItemId;
    public string F_ParentId;
    public string F_DetailCode;
    public string F_DetailName;
    public string F_FileTypeId;
    public string F_SimpleSpelling;
    public string F_FilePath;
    public bool? F_IsDefault;
    public int? F_Layers;
    public int? F_SortCode;
    public bool? F_DeleteMark;
    public bool? F_EnabledMark;
    public string F_Description;
    public System.DateTime? F_CreatorTime;
    public string F_CreatorUserId;
    public System.DateTime? F_LastModifyTime;
    public string F_LastModifyUserId;
    public System.DateTime? F_DeleteTime;
    public string F_DeleteUserId;
}


/// <summary>
/// 物料文件库文件类型实体
/// </summary>
[System.Serializable]
public class EnterpriseFileTYPE {
    public string F_TypeID;
    public string F_TypeName;
}


/// <summary>
/// 企业库实体（文件与文件夹组织结构）
/// </summary>
[System.Serializable]
public class EnterpriseFile
{
    public List<MaterialItemsEntity> itemList = new List<MaterialItemsEntity>();
    public List<MaterialItemsDetailEntity> itemDetailList = new List<MaterialItemsDetailEntity>();
    public List<EnterpriseFileTYPE> fileTypeList = new List<EnterpriseFileTYPE>();
}


/// <summary>
/// 企业库文件或文件夹类型
/// </summary>
public class EnterpriseFileItem
{
    /// <summary>
    /// Folder entries set FolderInfo and file entries set FileInfo, leaving the other null;
    /// FolderSon and FileSon are filled by CreateFileUI.
    /// </summary>
    public GameObject UIObj;
    public List<EnterpriseFileItem> FolderSon = new List<EnterpriseFileItem>();
    public List<EnterpriseFileItem> FileSon = new List<EnterpriseFileItem>();
    public MaterialItemsEntity FolderInfo;
    public MaterialItemsDetailEntity FileInfo;
}


/// <summary>
/// 企业库UI与逻辑管理
/// </summary>
public class EnterpriseFileManager : MonoBehaviour
{
    /// <summary>
    /// 用于使用或查看企业库文件的字典（主要为3D文件使用）
    /// </summary>
    public Dictionary<string, EnterpriseFileItem> EnterpriseFileDic = new Dictionary<string, EnterpriseFileItem>();
    /// <summary>
    /// 当前是第N级文件夹
    /// </summary>
    private int mFolderLayer = 1;
    /// <summary>
    /// Width of one folder column, used by SwitchFolder to move the group per layer; Start sets it
    /// to 1080 on phone and 800 otherwise.
    /// </summary>
    [HideInInspector]
    public float mFolderMoveX = 1080f;
    /// <summary>
    /// Three templates, index 0 to 2 for columns Mask1 to Mask3; CreateAFolder clones the one
    /// chosen by its Hierarchy argument.
    /// </summary>
    private List<GameObject> mUIItemList = new List<GameObject>();
    private Dictionary<string, string> mVideoFlieList = new Dictionary<string, string>();
    /// <summary>
    /// 用于发送视频的字典（主要为视频文件使用 文件夹:文件名:文件夹编码）
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> mVideoFileDic = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// UI组
    /// </summary>
    [HideInInspector]
    public Transform mFolderGroup;
    private Transform mUpUI;
    private Text mFolderPathText;
    private Vector3 mStartPos;

    void Start()
    {
        // InitUI collects the templates that CreateFileUI clones, so it must come first.
        InitUI();
        CreateFileUI();
        SetEFileActive(false);

        // Set after the UI is built; it is only read when SwitchFolder runs.
        mFolderMoveX = UserLoad.Ins.RunPaltform == Platform.PHONE ? 1080 : 800 ;

        // Restored by SetEFileActive when the panel is shown on non-phone platforms.
        this.mStartPos = transform.position;

        Debug.Log("请求视频列表");
        GetVideoFileDic();
    }

    void InitUI()
    {
        mUpUI = transform.Find("UPUI");
        mFolderPathText = mUpUI.Find("FolderPath").GetComponent<Text>();

        mFolderGroup = transform.Find("Mask/FolderGroup");

        // A null fid is fine here, since only the forward branch of SwitchFolder reads it.
        mUpUI.Find("Back").GetComponent<Button>().onClick.AddListener(() => SwitchFolder(null, false));
        mUpUI.Find("Close").GetComponent<Button>().onClick.AddListener(() => SetEFileActive(false));
        for (int i = 1; i <= 3; i++)
        {
            // The path must exist for i from 1 to 3, or Find returns null and this line throws;
            // templates are then hidden and used only as clone sources.
            GameObject item = mFolderGroup.Find("Mask" + i + "/FolderList/Item").gameObject;
            item.SetActive(false);
            mUIItemList.Add(item);
        }
    }

    void Update()
    {

    }

    void CreateFileUI()
    {
        //获取企业库字符串转为 Json 之后 反序列化对象
        EnterpriseFile _EnterpriseFile = ServerMessManager.Ins.GetEnterpriseFileByHttp(0);

        List<MaterialItemsEntity> itemList = _EnterpriseFile.itemList;
        List<MaterialItemsDetailEntity> itemDetailList = _EnterpriseFile.itemDetailList;

        // First pass: items whose parent is "0" or null become level-1 folders in column 1, and a
        // repeated id is created once.
        for (int i = 0; i < itemList.Count; i++)
        {
            MaterialItemsEntity currItem = itemList[i];
            if (currItem.F_ParentId == "0" || currItem.F_ParentId == null)
            {//层级1
                if (!EnterpriseFileDic.ContainsKey(currItem.F_Id))
                {
                    GameObject folder = CreateAFolder(currItem.F_ItemName, currItem.F_Id);
                    EnterpriseFileItem efItem = new EnterpriseFileItem();
                    efItem.UIObj = folder;
                    efItem.FolderInfo = currItem;
                    EnterpriseFileDic.Add(currItem.F_Id, efItem);
                }
            }
        }

        // Second pass: an item becomes a column-2 folder only if its parent is already in the
        // dictionary when reached, which includes items added earlier in this same pass; otherwise
        // it is dropped.
        for (int i = 0; i < itemList.Count; i++)
        {
            MaterialItemsEntity currItem = itemList[i];
            if (currItem.F_ParentId != "0" && currItem.F_ParentId != null && !EnterpriseFileDic.ContainsKey(currItem.F_Id) && EnterpriseFileDic.ContainsKey(currItem.F_ParentId))
            {//层级2
                GameObject folder = CreateAFolder(currItem.F_ItemName, currItem.F_Id, 1);
                EnterpriseFileItem efItem = new EnterpriseFileItem();
                efItem.UIObj = folder;
                efItem.FolderInfo = currItem;
                EnterpriseFileDic.Add(currItem.F_Id, efItem);
                EnterpriseFileDic[currItem.F_ParentId].FolderSon.Add(efItem);
            }
        }

        // Third pass: details become column-3 files under whichever entry their F_ItemId names. A
        // detail whose owner is unknown, or whose id is already taken by any entry, is skipped.
        for (int i = 0; i < itemDetailList.Count; i++)
        {
            MaterialItemsDetailEntity currDetial = itemDetailList[i];
            if (currDetial.F_ItemId != "0" && currDetial.F_ItemId != null && EnterpriseFileDic.ContainsKey(currDetial.F_ItemId) && !EnterpriseFileDic.ContainsKey(currDetial.F_Id))
            {//层级2+
                GameObject folder = CreateAFolder(currDetial.F_DetailName, currDetial.F_Id, 2);
                EnterpriseFileItem efItem = new EnterpriseFileItem();
                efItem.UIObj = folder;
                efItem.FileInfo = currDetial;
                EnterpriseFileDic.Add(currDetial.F_Id, efItem);
                EnterpriseFileDic[currDetial.F_ItemId].FileSon.Add(efItem);
            }
        }

    }

    /// <summary>
    /// Hierarchy 0 or 1 gives a folder that opens through SwitchFolder, and 2 gives a file. The
    /// clone is parented beside its template so it lands in that column, and it starts active until
    /// SwitchFolder hides the column.
    /// </summary>
    GameObject CreateAFolder(string name, string fid, uint Hierarchy = 0)
    {//创建文件夹
        GameObject _AFolder = Instantiate<GameObject>(mUIItemList[(int)Hierarchy]);
        _AFolder.transform.Find("Name").GetComponent<Text>().text = name;
        _AFolder.SetActive(true);
        _AFolder.transform.SetParent(mUIItemList[(int)Hierarchy].transform.parent);
        _AFolder.transform.localScale = Vector3.one;

        if (Hierarchy < 2)
        {
            if (_AFolder.GetComponent<Button>() != null)
            {
                _AFolder.GetComponent<Button>().onClick.AddListener(() => SwitchFolder(fid));
            }
        }
        else if (Hierarchy == 2)
        {
            if (_AFolder.GetComponent<Button>() != null)
            {
                _AFolder.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The normalized path is only logged here.
                    string _path = EnterpriseFileDic[fid].FileInfo.F_FilePath.Replace('\\', '/');
                    Debug.Log(name + "path:" + _path);
                    SetEFileActive(false);
                    string folderId = EnterpriseFileDic[fid].FileInfo.F_ItemId;
                    
					// The owning entry's item code decides whether the mode checks below apply.
					string itemCode = EnterpriseFileDic[folderId].FolderInfo.F_ItemCode ;

					if (Global.Ins.mUserType == (int)UserType.Operator && Global.Ins.DrawTouSrc.mDrawInScreen && itemCode == "001")
					{//3D模型文件
						SetEFileActive(false);
						Global.Ins.FileTranMSrc.ShowTips("静态标注模式下无法发送模型文件");
						return;
					}
					if (Global.Ins.mUserType == (int)UserType.Operator && Global.Ins.mPlayingAR == false && itemCode == "001")
					{
						Global.Ins.FileTranMSrc.ShowTips("激光笔模式下无法发送模型文件");
						return;
					}

                    // When no check stops it, the file id and owner code go to ShowModelTipsById.
                    Global.Ins.FileTranMSrc.ShowModelTipsById(0 , fid  , itemCode );
                });
            }
        }
        return _AFolder;
    }

    /// <summary>
    /// Example with mFolderMoveX 1080: from layer 1, opening a top folder gives layer 2 and moves
    /// the group to x -1080, and opening a subfolder there gives layer 3 at x -2160. Going back
    /// from layer 1 resets to 1 and returns without moving.
    /// </summary>
    void SwitchFolder(string fid = null, bool next = true)
    {
        mFolderLayer = next ? mFolderLayer + 1 : mFolderLayer - 1;
        if (mFolderLayer < 1)
        {
            mFolderLayer = 1;
            return;
        }
        mFolderGroup.DOLocalMoveX((1 - mFolderLayer) * mFolderMoveX, 0.3f);

        if (next && fid != null)//状态为进入下一层文件夹 且 当前选中文件夹id信息
        {
            if (EnterpriseFileDic.ContainsKey(fid) && EnterpriseFileDic[fid].FolderInfo.F_ItemName != null)
            {
                mFolderPathText.text += "/" + EnterpriseFileDic[fid].FolderInfo.F_ItemName;
            }

            // Only the column for the new layer is cleared. FolderSon objects live in column 2 and
            // FileSon objects in column 3, and they are activated there whichever column the
            // opened folder sits in.
            Transform parent = mUIItemList[mFolderLayer - 1].transform.parent;//获取下一层父级位置
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(false);//隐藏下一层所有物体
            }

            if (EnterpriseFileDic.ContainsKey(fid) && EnterpriseFileDic[fid].FolderSon != null && EnterpriseFileDic[fid].FolderSon.Count > 0)
            {
                for (int i = 0; i < EnterpriseFileDic[fid].FolderSon.Count; i++)
                {
                    EnterpriseFileDic[fid].FolderSon[i].UIObj.SetActive(true);//显示点击文件夹下所有子文件夹
                }
            }

            if (EnterpriseFileDic.ContainsKey(fid) && EnterpriseFileDic[fid].FileSon != null && EnterpriseFileDic[fid].FileSon.Count > 0)
            {
                for (int i = 0; i < EnterpriseFileDic[fid].FileSon.Count; i++)
                {
                    EnterpriseFileDic[fid].FileSon[i].UIObj.SetActive(true);//显示点击文件夹下所有文件
                }
            }
        }
        else if (!next)
        {//状态返回 上一层文件夹
            // Keeps the first mFolderLayer path segments: "Root/A/B" at new layer 2 becomes
            // "Root/A". Child visibility is left as it was.
            string[] folderPath = mFolderPathText.text.Split('/');
            mFolderPathText.text = "";
            for (int i = 0; i < mFolderLayer; i++)
            {
                if (mFolderLayer < folderPath.Length)
                {
                    string dot = i > 0 ? "/" : "";
                    mFolderPathText.text += dot + folderPath[i];//更新文件夹路径
                }
            }
        }
    }

    public void SetEFileActive(bool _active)
    {
        // On phone the panel slides to screen center or to 1.5 screen widths right; UPUI turns on
        // before showing and off only after the hide tween completes.
        if(UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            float _posX = _active ? Screen.width  / 2 : Screen.width * 1.5f;
            if (_active)
            {
                mUpUI.gameObject.SetActive(_active);
            }
            transform.DOMoveX(_posX, 0.3f).OnComplete(()=>{
                if(!_active)
                {
                    mUpUI.gameObject.SetActive(_active);
                }
            });
        }
        else
        {
            // Elsewhere the panel snaps back to mStartPos and scales to 1 in 0.3s, or to 0 in
            // 0.1s.
            if(_active)
            {
                transform.position = mStartPos;
            }
            float _scaleX = _active ? 1 : 0;
            float time = _active ? 0.3f : 0.1f;
            transform.transform.DOScale(Vector3.one * _scaleX, time);
        }
    }

    /// <summary>
    /// The first pass records each top folder's name and item code by id. The second pass adds each
    /// child's name under its parent's name, with the parent's code as the value. The dictionary is
    /// cleared first, so each call rebuilds it.
    /// </summary>
    void GetVideoFileDic()
    {
        EnterpriseFile _enterpriseFile = ServerMessManager.Ins.GetEnterpriseFileByHttp(1);
        List<MaterialItemsEntity> itemList = _enterpriseFile.itemList;
        Dictionary<string, string[]> folderDic = new Dictionary<string, string[]>();
        mVideoFileDic.Clear();

        for (int i = 0; i < itemList.Count; i++)
        {
            MaterialItemsEntity currItem = itemList[i];
            if (currItem.F_ParentId == "0" || currItem.F_ParentId == null)
            {//层级1
                string[] folderInfo = { currItem.F_ItemName, currItem.F_ItemCode };
                if (!folderDic.ContainsKey(currItem.F_Id))
                {
                    folderDic.Add(currItem.F_Id, folderInfo);
                }
                // Keyed by name, so two top folders with the same name share one inner dictionary,
                // and the first child name seen wins.
                if (!mVideoFileDic.ContainsKey(currItem.F_ItemName))
                {
                    mVideoFileDic.Add(currItem.F_ItemName, new Dictionary<string, string>());
                }
            }
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            MaterialItemsEntity currItem = itemList[i];
            if (currItem.F_ParentId != "0" && currItem.F_ParentId != null && folderDic.ContainsKey(currItem.F_ParentId))
            {//层级2
                string[] folderInfo = folderDic[currItem.F_ParentId];
                if (mVideoFileDic.ContainsKey(folderInfo[0]) && !mVideoFileDic[folderInfo[0]].ContainsKey(currItem.F_ItemName))
                {
                    // Example: top folder id "10", name "Training", code "V01" with a child
                    // "Intro" gives mVideoFileDic["Training"]["Intro"] = "V01".
                    mVideoFileDic[folderInfo[0]].Add(currItem.F_ItemName, folderInfo[1]);
                }
            }
        }
    }
}
