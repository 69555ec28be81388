/*
 * Drives the upload panel and the upload-confirmation popup. Start locates the child objects by
 * path and hides the template rows; the template rows are later cloned for upload tasks and for
 * the category pickers. ShowUploadTips opens the popup, rebuilds the two-level category pickers
 * from Global's nested video file dictionary, and wires the Close button to delete the file and
 * the Send button to start the upload. The category picker callbacks store the current selection
 * in mType1Str and mType2Str. Send reads those two fields to pick the target URL. Tasks from
 * CreateNewUploadTask are keyed by id in UploadInfoDic until DeleteUploadTask destroys their rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UploadUIManager : MonoBehaviour
{
    //上传文件列表的文件模板
    GameObject mUploadInfoItem;
    //上传文件字节进度
    Text mProgressText;

    GameObject mUpLoadList;

    //上传时弹出的提示框
    GameObject mTips;
    GameObject mTypeItem1;
    GameObject mTypeItem2;
    /// <summary>
    /// Current first-level category key, set by the Type1 buttons and read by the Send button.
    /// </summary>
    string mType1Str;
    /// <summary>
    /// Current second-level key inside mType1Str, set by the Type1 and Type2 buttons and read by
    /// the Send button.
    /// </summary>
    string mType2Str;
    InputField mFileTitle;

    /// <summary>
    /// Counter for task ids, starting at 0 and increasing by one on each CreateNewUploadTask call.
    /// </summary>
    int mUploadTaskId;
    Dictionary<int, UploadItemInfo> UploadInfoDic = new Dictionary<int, UploadItemInfo>();

    #region 外部调用

    void Start()
    {
        //初始化上传列表UI
        InitUploadUI();
        //初始化弹出窗口UI
        InitTipsUI();
    }
    void InitUploadUI()
    {
        //初始化上传ui界面
        mUpLoadList = transform.Find("UploadList").gameObject;
        mTips = transform.Find("Tips").gameObject;
        mTips.SetActive(false);
        mTypeItem1 = mTips.transform.Find("Type1/Mask/Group/Item").gameObject;
        mTypeItem2 = mTips.transform.Find("Type2/Mask/Group/Item").gameObject;
        mTypeItem1.SetActive(false);
        mTypeItem2.SetActive(false);
        mFileTitle = mTips.transform.Find("Title").GetComponent<InputField>();


        // The template row stays hidden under Mask/List, and each task's row is an active clone
        // placed beside it.
        mUploadInfoItem = mUpLoadList.transform.Find("Mask/List/Item").gameObject;
        mUploadInfoItem.SetActive(false);
        mUpLoadList.SetActive(false);
        //关闭上传列表
        mUpLoadList.transform.Find("UPUI/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Closing only tweens the scale to zero, so the list object stays active.
            SetUploadListActive(false);
        });
    }

    /// <summary>
    /// 创建一个新的上传任务UI对象
    /// </summary>
    /// <param name="name">文件名字</param>
    /// <param name="path">文件路径</param>
    /// <param name="size">文件大小</param>
    public UploadItemInfo CreateNewUploadTask(string name, string path, float size)
    {
        // The post-increment hands out the current value, so the first task gets id 0, the next
        // gets 1, and so on.
        int nowId = mUploadTaskId++;
        GameObject itemGo = GameObject.Instantiate(mUploadInfoItem);
        // Parenting the clone under the template's parent puts it in the same list, and the scale
        // is reset to one after the reparent.
        itemGo.transform.SetParent(mUploadInfoItem.transform.parent);
        itemGo.transform.localScale = Vector3.one;
        itemGo.SetActive(true);
        UploadItemInfo uploadItem = new UploadItemInfo(name, path, size, itemGo);
        uploadItem.UploadID = nowId;
        uploadItem.Item = itemGo;
        if (UploadInfoDic.ContainsKey(nowId) == true)
        {
            //当前任务已在队列中
            Debug.Log("上传任务已在队列中");
        }
        else
        {
            UploadInfoDic.Add(nowId, uploadItem);
        }
        return uploadItem;
    }
    /// <summary>
    /// 任务结束，删除一个UI界面
    /// </summary>
    /// <param name="id"></param>
    public void DeleteUploadTask(int id)
    {
        //找到任务
        if (UploadInfoDic.ContainsKey(id) == true)
        {
            // An unknown id is ignored, and a known one has its row destroyed before its entry is
            // removed.
            GameObject.Destroy(UploadInfoDic[id].Item);
            UploadInfoDic.Remove(id);
        }
    }
    /// <summary>
    /// 打开关闭上传面板
    /// </summary>
    /// <param name="active"></param>
    public void SetUploadListActive(bool active)
    {
        // The object is activated in both cases so that the scale tween can run.
        mUpLoadList.SetActive(true);
        Vector3 scale = active ? Vector3.one : Vector3.zero;
        mUpLoadList.transform.DOScale(scale, 0.3f);
    }
    #endregion
    /// <summary>
    /// 初始化弹窗Tips
    /// </summary>
    void InitTipsUI()
    {
        Button deleteBtn = mTips.transform.Find("Close").GetComponent<Button>();
        // The inner Close forwards its click to the outer Close button's listeners when clicked,
        // so it runs whatever handler ShowUploadTips last installed.
        mTips.transform.Find("UpRoot/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            deleteBtn.onClick.Invoke();
        });
    }
    /// <summary>
    /// 显示确认弹窗Tips
    /// </summary>
    /// <param name="path"></param>
    public void ShowUploadTips(string path, string str)
    {
        mTips.SetActive(true);
        // The popup starts at zero scale and grows to full size over 0.3 seconds.
        mTips.transform.localScale = Vector3.zero;
        mTips.transform.DOScale(Vector3.one, 0.3f);

        // str is shown as a size with "MB" appended, so passing "12.5" displays "12.5MB".
        mTips.transform.Find("Text").GetComponent<Text>().text = str + "MB";
        SetTipsTypeUI();

        Button closeBtn = mTips.transform.Find("Close").GetComponent<Button>();
        Button sendBtn = mTips.transform.Find("Send").GetComponent<Button>();
        //先移除点击事件再重新添加
        closeBtn.onClick.RemoveAllListeners();
        sendBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.AddListener(() =>
        {
            if (File.Exists(path) == true)
            {
                Debug.Log("删除文件" + path);
                // Cancelling deletes the local file at path if it exists, then hides the popup
                // without clearing the title.
                File.Delete(path);
                Global.Ins.FileTranMSrc.ShowTips("文件已删除");
            }
            mTips.SetActive(false);
        });
        sendBtn.onClick.AddListener(() =>
        {
            if (mFileTitle.text == "")
            {
                Global.Ins.FileTranMSrc.ShowTips("请输入标题");
                return;
            }
            // The nested indexers need both keys to be present in mVideoFileDic, or the lookup
            // throws before the upload starts.
            string url = Global.Ins.RemoteUIMan.EpFileMan.mVideoFileDic[mType1Str][mType2Str];
            Global.Ins.FileTranMSrc.UploadMediaFileByWWW(path, url, mType1Str, mType2Str);
            mTips.SetActive(false);
            // The title field is cleared only after a send.
            ResetTipsUI();
        });
    }
    /// <summary>
    /// 重置Tips弹窗
    /// </summary>
    void ResetTipsUI()
    {
        mFileTitle.text = "";
    }
    /// <summary>
    /// 设置Tips类型UI
    /// </summary>
    void SetTipsTypeUI()
    {
        // Every child of the Type1 group is hidden, including the template, and only children that
        // get a category are shown again.
        for (int i = 0; i < mTypeItem1.transform.parent.childCount; i++)
        {
            mTypeItem1.transform.parent.GetChild(i).gameObject.SetActive(false);
        }
        int type1Index = 0;
        foreach (var item in Global.Ins.RemoteUIMan.EpFileMan.mVideoFileDic)
        {
            type1Index++;
            GameObject itemGo = null;
            // A child is reused only while childCount is greater than the running count. For
            // example, with 3 children the first two categories reuse children 0 and 1, and the
            // third category creates a clone.
            if (mTypeItem1.transform.parent.childCount > type1Index)
            {
                itemGo = mTypeItem1.transform.parent.GetChild(type1Index - 1).gameObject;
            }
            else
            {
                itemGo = GameObject.Instantiate(mTypeItem1);
                itemGo.transform.SetParent(mTypeItem1.transform.parent);
                itemGo.transform.localScale = Vector3.one;
            }
            itemGo.SetActive(true);
            Button btn = itemGo.GetComponent<Button>();
            if (btn == null)
            {
                btn = itemGo.AddComponent<Button>();
            }
            // Reused buttons keep old listeners, so they are cleared before the current category
            // is bound.
            btn.onClick.RemoveAllListeners();
            btn.transform.Find("Text").GetComponent<Text>().text = item.Key;
            btn.onClick.AddListener(() =>
            {
                for (int i = 0; i < mTypeItem2.transform.parent.childCount; i++)
                {
                    mTypeItem2.transform.parent.GetChild(i).gameObject.SetActive(false);
                }
                int type2Index = 0;
                // Choosing a category rebuilds the Type2 list with that category's keys, using the
                // same reuse-or-clone rule as Type1.
                foreach (var flie in item.Value)
                {
                    type2Index++;
                    // The first key becomes the default second-level selection, so mType2Str
                    // always belongs to the chosen category.
                    if (type2Index == 1)
                    {
                        mTips.transform.Find("Type2/Text").GetComponent<Text>().text = flie.Key;
                        mType2Str = flie.Key;
                    }
                    GameObject itemGoItem = null;
                    if (mTypeItem2.transform.parent.childCount > type2Index)
                    {
                        itemGoItem = mTypeItem2.transform.parent.GetChild(type2Index - 1).gameObject;
                    }
                    else
                    {
                        itemGoItem = GameObject.Instantiate(mTypeItem2);
                        itemGoItem.transform.SetParent(mTypeItem2.transform.parent);
                        itemGoItem.transform.localScale = Vector3.one;
                    }
                    itemGoItem.SetActive(true);
                    Button btn2 = itemGoItem.GetComponent<Button>();
                    if (btn2 == null)
                    {
                        btn2 = itemGoItem.AddComponent<Button>();
                    }
                    btn2.onClick.RemoveAllListeners();
                    btn2.transform.Find("Text").GetComponent<Text>().text = flie.Key;
                    btn2.onClick.AddListener(() =>
                    {
                        mTips.transform.Find("Type2/Text").GetComponent<Text>().text = flie.Key;
                        mType2Str = flie.Key;
                        // Picking a subtype collapses the Type2 dropdown mask.
                        mTips.transform.Find("Type2/Mask").gameObject.SetActive(false);
                    });
                }
                mTips.transform.Find("Type1/Text").GetComponent<Text>().text = item.Key;
                mType1Str = item.Key;

                mTips.transform.Find("Type1/Mask").gameObject.SetActive(false);
            });
            if (type1Index == 1)
            {
                mTips.transform.Find("Type1/Text").GetComponent<Text>().text = item.Key;
                mType1Str = item.Key;
                // The first category is clicked automatically, so both selections and labels are
                // filled whenever the dictionary is not empty. If the dictionary is empty, the
                // previous selections remain.
                btn.onClick.Invoke();
            }
        }
        // Both dropdown masks end collapsed, including after the automatic click.
        mTips.transform.Find("Type1/Mask").gameObject.SetActive(false);
        mTips.transform.Find("Type2/Mask").gameObject.SetActive(false);
    }
    /// <summary>
    /// 上传信息
    /// </summary>
    public class UploadItemInfo
    {
        public int UploadID;
        public GameObject Item;
        public float FileSize;
        public string FileName;
        public string FliePath;
        /// <summary>
        /// The value is expected as a fraction, so setting 0.4567 fills the bar to 0.4567 and shows
        /// "45.67%".
        /// </summary>
        public float Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                // Only progressText is checked, because the constructor assigns ProgressImg and
                // progressText together.
                if (progressText != null)
                {
                    ProgressImg.fillAmount = progress;
                    progressText.text = (progress * 100).ToString("0.00") + "%";
                }
            }
        }
        Image ProgressImg;
        private float progress;
        Text progressText;
        public UploadItemInfo(string name, string path, float size, GameObject item)
        {
            FileName = name;
            FliePath = path;
            FileSize = size;
            Item = item;
            // The child lookups are optional, so a row without FileName or progress/Text still
            // builds, and its progress updates are only stored.
            if (Item.transform.Find("FileName") != null)
            {
                Item.transform.Find("FileName").GetComponent<Text>().text = name;
            }
            if (Item.transform.Find("progress/Text") != null)
            {
                ProgressImg = Item.transform.Find("progress").GetComponent<Image>();
                progressText = Item.transform.Find("progress/Text").GetComponent<Text>();
            }
        }
    }
}
