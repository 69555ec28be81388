/*
 * Builds and drives a two-pane file browser. CreateFileTemplate can generate the UI hierarchy: two
 * grid roots, each with an item template. InitUI wires the return button and shows mFileList at
 * the top level. ShowFileList swaps which root is current, slides the old one out and the new one
 * in with DOTween, and fills the new root from its GroupSize pool, folders first. Opening a folder
 * pushes the list being left onto mPathList and the folder name onto mTitleList, and the return
 * button pops both stacks; item clicks, shows and hides are reported through the three FileData
 * events.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FileViewManager : MonoBehaviour
{
    /// <summary>
    /// mFileRoot and mTempRoot take turns as the visible grid; mCurrRoot names the one that
    /// received the latest list.
    /// </summary>
    public Transform mFileRoot;
    public Transform mTempRoot;
    public Transform mCurrRoot;
    public Button mReturnBtn;
    /// <summary>
    /// Set by InitUI or CreateFileTemplate; ShowFileList writes its content on every animated
    /// switch, so it must exist before any call with a showType other than 0.
    /// </summary>
    private ScrollRect mScroll;
    public Text mTitle;

    /// <summary>
    /// Indexed by the FLIE_TYPE value cast to int; InitFileObj leaves the icon unchanged for a type
    /// whose index is past the end of the list.
    /// </summary>
    [Header("图标列表，0.文件夹，1.图片，2.PDF，3.模型, 4.视频")]
    public List<Sprite> mFileIconList = new List<Sprite>();

    /// <summary>
    /// FileOnClickEvent fires only for non-folder items. FileOnEnableEvent fires for every item
    /// once it is filled in. FileOnDisableEvent fires for each entry of the outgoing list before a
    /// new list is shown, after which that entry's obj is cleared.
    /// </summary>
    public Action<FileData> FileOnClickEvent;
    public Action<FileData> FileOnEnableEvent;
    public Action<FileData> FileOnDisableEvent;

    /// <summary>
    /// Read only by CreateFile for display names; CreateFile produces only Folder, Image and Pdf,
    /// so the lookup always finds its key.
    /// </summary>
    private Dictionary<FLIE_TYPE, string> fileTypeName = new Dictionary<FLIE_TYPE, string>()
    {
        { FLIE_TYPE.Folder, "文件夹" },
        { FLIE_TYPE.Image, "图片" },
        { FLIE_TYPE.Pdf, "PDF文件" },
        { FLIE_TYPE.Model, "模型"}
    };

    public List<FileData> mFileList = new List<FileData>();
    /// <summary>
    /// The list on screen; ShowFileList replaces it by reference, and that same reference is what
    /// AddCurrPathList pushes.
    /// </summary>
    private List<FileData> mCurrFileList = new List<FileData>();


    //文件夹历史记录
    private List<List<FileData>> mPathList = new List<List<FileData>>();
    /// <summary>
    /// Parallel stack of titles whose first entry is the root title set by InitUI; LoadTitle never
    /// removes that entry.
    /// </summary>
    private List<string> mTitleList = new List<string>();

    /// <summary>
    /// 文件数据存储
    /// </summary>
    public class FileData
    {
        public string FID;
        public FLIE_TYPE Type;
        public string Name;
        public string Url;
        /// <summary>
        /// Download progress from 0 to 1; InitFileObj sets the dark overlay's fill to 1 -
        /// DLprogress, so 0.25 leaves three quarters covered.
        /// </summary>
        public float DLprogress;
        public bool NeedDownLoad = true;
        public FileData ParentFile;
        /// <summary>
        /// Only opened for folders; CreateFile replaces this empty default only for folders built
        /// at levels 1 to 4, so deeper folders open as empty.
        /// </summary>
        public List<FileData> SubFileList = new List<FileData>();

        /// <summary>
        /// The pooled slot currently showing this entry, or null once its list has been replaced.
        /// </summary>
        public GameObject obj;
        public Sprite spr;
    }

    /// <summary>
    /// Values double as indexes into mFileIconList.
    /// </summary>
    public enum FLIE_TYPE
    {
        Folder,
        Image,
        Pdf,
        Model,
        Video,
        None
    }

    /// <summary>
    /// Fills mFileList with 2 to 5 random entries, since the int overload of Random.Range excludes
    /// its upper bound.
    /// </summary>
    private void CreateFileList()
    {
        int mFileCount = UnityEngine.Random.Range(2, 6);
        for (int i = 0; i < mFileCount; i++)
        {
            FileData tempFileData = CreateFile(1);
            mFileList.Add(tempFileData);
        }
    }

    /// <summary>
    /// Builds one random entry: Range(0, 3) yields Folder, Image or Pdf. A folder at levels 1 to 4
    /// gets 2 to 19 children built one level deeper, so nesting stops at level 5, where folders
    /// keep an empty SubFileList.
    /// </summary>
    private FileData CreateFile(int level)
    {
        FileData fileData = new FileData();
        fileData.Type = (FLIE_TYPE)UnityEngine.Random.Range(0, 3);

        //纯粹是为了方便显示
        fileData.Name = fileTypeName[fileData.Type];

        if (fileData.Type == FLIE_TYPE.Folder)
        {
            if (level < 5)
            {
                int subFileCount = UnityEngine.Random.Range(2, 20);
                List<FileData> subFileList = new List<FileData>();
                for (int i = 0; i < subFileCount; i++)
                {
                    subFileList.Add(CreateFile(level + 1));
                }

                fileData.SubFileList = subFileList;
            }
        }


        return fileData;
    }

    void Awake()
    {
        // The return button stays hidden until AddCurrPathList records a level to go back to.
        mReturnBtn.gameObject.SetActive(false);
    }

    void Start()
    {
    }

    /// <summary>
    /// Needs the roots to exist already, from the inspector or CreateFileTemplate. The first
    /// ShowFileList uses showType 0, so there is no slide, and with mCurrFileList still empty
    /// nothing is pushed to history.
    /// </summary>
    public void InitUI()
    {
        RectTransform tRoot = gameObject.transform.GetComponent<RectTransform>();
        mScroll = gameObject.GetComponent<ScrollRect>() == null ? gameObject.AddComponent<ScrollRect>() : gameObject.GetComponent<ScrollRect>();
        mScroll.horizontal = false;


        mReturnBtn.onClick.AddListener(() =>
        {
            // Pops one level: the title goes first, then the previous list is shown with showType
            // -1, which slides the other way and skips the history push. Only after that is the
            // list removed from mPathList, and the button hides once history is empty.
            if (mPathList.Count > 0)
            {
                LoadTitle();
                ShowFileList(mPathList[mPathList.Count - 1], -1);
                mPathList.Remove(mPathList[mPathList.Count - 1]);
                if (mPathList.Count <= 0)
                {
                    mReturnBtn.gameObject.SetActive(false);
                }
            }
        });
        // Both roots get the container's size with centered anchors, so each can sit exactly one
        // container width to either side.
        SetRectSize(mFileRoot, tRoot.rect.size);
        SetRectSize(mTempRoot, tRoot.rect.size);
        mCurrRoot = mFileRoot;
        ShowTitle("企业知识库");
        ShowFileList(mFileList, 0);
    }

    private void ShowTitle(string title)
    {
        mTitleList.Add(title);
        mTitle.text = mTitleList[mTitleList.Count - 1];
    }

    /// <summary>
    /// Pops the top title but always keeps the last one, so going back never clears the root title.
    /// </summary>
    private void LoadTitle()
    {
        if (mTitleList.Count > 1)
        {
            mTitleList.Remove(mTitleList[mTitleList.Count - 1]);
            mTitle.text = mTitleList[mTitleList.Count - 1];
        }
    }

    /// <summary>
    /// This stores the list reference itself, not a copy. InitFileObj relies on that when it
    /// compares with == to decide whether to push a title.
    /// </summary>
    public void AddCurrPathList()
    {
        mPathList.Add(mCurrFileList);
        mReturnBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// showType picks the transition: 1 slides the new root in from the right, -1 from the left,
    /// and 0 refills the current root with no switch. An empty list only calls ShowTips and
    /// returns, so opening an empty folder leaves history, titles and the view untouched.
    /// </summary>
    public void ShowFileList(List<FileData> list, int showType = 1)
    {
        if (list.Count == 0)
        {
            UIManagerOld.Ins.ShowTips("空文件夹", 1.5f);
            return;
        }

        //1.切换根节点
        if (showType != 0)
        {
            RectTransform tContainerRect = gameObject.transform.GetComponent<RectTransform>();

            //切换根节点到另一个Temp根节点
            mCurrRoot = mCurrRoot == mFileRoot ? mTempRoot : mFileRoot;

            Transform tMoveOutRoot = mCurrRoot == mFileRoot ? mTempRoot : mFileRoot;
            Transform tMoveInRoot = mCurrRoot;

            //移动位置，为动画做准备
            tMoveInRoot.localPosition = new Vector3(showType * tContainerRect.rect.size.x, mCurrRoot.localPosition.y, mCurrRoot.localPosition.z);
            // Trace for showType 1 and a width of 1000: the incoming root starts at x 1000 and
            // tweens to 0, while the outgoing root tweens to -1000, both over 0.3 seconds.
            tMoveOutRoot.DOLocalMoveX(-showType * tContainerRect.rect.size.x, 0.3f);
            tMoveInRoot.DOLocalMoveX(0, 0.3f);

            //接管滚动列表的根节点
            RectTransform tTargetRect = tMoveInRoot.GetComponent<RectTransform>();
            // The scroll view follows the incoming root, so dragging scrolls the list now shown.
            mScroll.content = (RectTransform)tMoveInRoot;
        }

        //2.将文件添加至根节点下
        //将上一层文件进行删除
        if (mCurrFileList.Count > 0)
        {
            // The outgoing entries' slots are about to be hidden or reused for the new list, so
            // listeners are told first and the stale links cleared.
            foreach (var tFileData in mCurrFileList)
            {
                FileOnDisableEvent?.Invoke(tFileData);
                tFileData.obj = null;
            }
        }

        //将现在的显示文件保存到历史记录中
        if (showType != -1)
        {
            // Only forward navigation pushes the list being left; a -1 return skips this, and the
            // first fill has nothing to push.
            if (mCurrFileList.Count >= 1)
            {
                AddCurrPathList();
            }
        }

        //读取现在的文件
        mCurrFileList = list;
        GroupSize tGroupSize = mCurrRoot.GetComponent<GroupSize>();
        // Hiding every slot first makes AddChildByOrder hand them out again from the first slot
        // after the template.
        tGroupSize.HideAllChild();

        //优先展示文件夹
        foreach (FileData tFileData in list)
        {
            // Two passes put all folders ahead of files while keeping each group's original order.
            if (tFileData.Type == FLIE_TYPE.Folder)
            {
                GameObject tItem =tGroupSize.AddChildByOrder();
                InitFileObj(tFileData, tItem,list);
            }
        }

        //然后展示文件
        foreach (FileData tFileData in list)
        {
            if (tFileData.Type != FLIE_TYPE.Folder)
            {
                GameObject tItem = tGroupSize.AddChildByOrder();
                InitFileObj(tFileData, tItem, list);
            }
        }
    }

    /// <summary>
    /// Fills one pooled slot and activates it first; GroupSize counts active children to pick the
    /// next slot, so an inactive slot would be handed out again.
    /// </summary>
    private void InitFileObj(FileData _fileData, GameObject _obj,List<FileData> _list)
    {
        _obj.SetActive(true);
        //设置图标
        if (mFileIconList.Count > (int)_fileData.Type)
        {
            _obj.transform.Find("Icon").GetComponent<Image>().sprite = mFileIconList[(int)_fileData.Type];
        }

        //设置文件名称
        _obj.transform.Find("Name").GetComponent<Text>().text = _fileData.Name;


        //加载进度
        _obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = (1 - _fileData.DLprogress);

        //文件按钮绑定
        _fileData.obj = _obj;
        var tBtn = _obj.GetComponent<Button>();
        // Slots are reused across lists, so earlier listeners are removed before binding this
        // entry.
        tBtn.onClick.RemoveAllListeners();

        if (_fileData.Type == FLIE_TYPE.Folder)
        {
            // Folders never show the progress overlay.
            _obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = 0;

            tBtn.onClick.AddListener(() =>
            {
                ShowFileList(_fileData.SubFileList);
                // For a folder with entries, ShowFileList has just pushed _list, so the top of
                // history matches and the title is pushed. For an empty folder it returned early,
                // the top is still the level above _list, and no title is added.
                if(mPathList.Count>0&&mPathList[mPathList.Count-1]==_list) 
                {
                    ShowTitle(_fileData.Name);
                }
            });
        }
        else
        {
            _obj.transform.Find("Icon/Image").GetComponent<Image>().fillAmount = (1 - _fileData.DLprogress);
            tBtn.onClick.AddListener(() =>
            {
                FileOnClickEvent?.Invoke(_fileData);
            });
        }
        // Raised after the slot is bound, so listeners can use _fileData.obj.
        FileOnEnableEvent?.Invoke(_fileData);
    }

    // Update is called once per frame
    void Update()
    {

    }


    #region 控件组合件生成

    /// <summary>
    /// Builds the browser at run time: a stretched FileView with a background Image and two
    /// identical grid roots. TempRoot is then moved along x by the container width, and a
    /// RectMask2D on this object clips whatever lies outside it.
    /// </summary>
    public void CreateFileTemplate()
    {
        RectTransform tRoot = gameObject.transform.GetComponent<RectTransform>();

        Transform tFileView = CreateChildUI(transform, "FileView", new Vector4(0, 0, 1, 1), 0);
        CreateChildUI(tFileView, "Black", new Vector4(0, 0, 1, 1), 0, 0).gameObject.AddComponent<Image>();
        mFileRoot = CreateFileRoot(tFileView, "FileRoot", new Vector4(0, 0, 1, 1), 0);
        mTempRoot = CreateFileRoot(tFileView, "TempRoot", new Vector4(0, 0, 1, 1), 0);
        mTempRoot.Translate(tRoot.rect.size.x, 0, 0);

        mScroll = gameObject.GetComponent<ScrollRect>() == null ? gameObject.AddComponent<ScrollRect>() : gameObject.GetComponent<ScrollRect>();
        mScroll.content = (RectTransform)mFileRoot;

        if (gameObject.GetComponent<RectMask2D>() == null)
        {
            gameObject.AddComponent<RectMask2D>();
        }
    }

    /// <summary>
    /// Each root gets a GridLayoutGroup with 600 by 150 cells, a GroupSize, and an Item template as
    /// its first child, which GroupSize later hides and clones. The child paths Icon, Icon/Image
    /// and Name are the ones InitFileObj looks up.
    /// </summary>
    public Transform CreateFileRoot(Transform _parent, string _name, Vector4 _anchors, float _left = 0)
    {
        Transform tFileRoot = CreateChildUI(_parent, _name, _anchors, _left);
        GridLayoutGroup tLayoutGroup = tFileRoot.gameObject.AddComponent<GridLayoutGroup>();
        tFileRoot.gameObject.AddComponent<GroupSize>();

        tLayoutGroup.cellSize = new Vector2(600, 150);

        Transform tItem = CreateChildUI(tFileRoot, "Item");
        tItem.gameObject.AddComponent<Button>();
        tItem.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0);

        Transform tIconRoot = CreateChildUI(tItem, "Icon", new Vector4(0f, 0.5f, 0f, 0.5f));
        tIconRoot.transform.localPosition = new Vector3(50, 0, 0);
        // Clips the progress overlay to the icon's area.
        tIconRoot.gameObject.AddComponent<Mask>();

        Transform tProgress = CreateChildUI(tIconRoot, "Image", new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
        var tProgressImage = tProgress.gameObject.AddComponent<Image>();
        tProgressImage.sprite = GetNewSprite();
        tProgressImage.color = new Color(0, 0, 0, 0.4f);
        // A radial fill, so the fillAmount set by InitFileObj sweeps the dark overlay around the
        // icon.
        tProgressImage.type = Image.Type.Filled;
        tProgressImage.fillMethod = Image.FillMethod.Radial360;
        tProgressImage.fillOrigin = 3;

        // Adds an Image only if the icon object has none yet.
        Image tFileIconImage = tIconRoot.gameObject.GetComponent<Image>() == null ? tIconRoot.gameObject.AddComponent<Image>() : tIconRoot.gameObject.GetComponent<Image>();
        tFileIconImage.color = Color.white;
        if (mFileIconList.Count > 0)
        {
            tFileIconImage.sprite = mFileIconList[0];
        }


        // Stretches across the item, inset 180 from the left to clear the icon.
        Transform tNameTran = CreateChildUI(tItem, "Name", new Vector4(0f, 0f, 1f, 1f), 180f);
        // Adds a Text only when the object has none yet.
        Text tName = tNameTran.gameObject.GetComponent<Text>() == null ? tNameTran.gameObject.AddComponent<Text>() : tNameTran.gameObject.GetComponent<Text>();
        tName.alignment = TextAnchor.MiddleLeft;
        tName.fontSize = 30;
        tName.color = new Color(0.2f, 0.2f, 0.2f, 1f);
        tName.text = "文件名";

        return tFileRoot;
    }

    /// <summary>
    /// Creates an empty UI child with zero local position and unit scale; the longer overloads also
    /// set anchors from a Vector4 read as (minX, minY, maxX, maxY), and then offsets.
    /// </summary>
    public Transform CreateChildUI(Transform _parent, string _name)
    {
        RectTransform tParent = _parent.GetComponent<RectTransform>();

        GameObject tChild = new GameObject(_name);
        tChild.transform.SetParent(tParent);

        RectTransform tChildRect = tChild.AddComponent<RectTransform>();
        tChildRect.localPosition = Vector3.zero;
        tChildRect.localScale = Vector3.one;

        return tChild.transform;
    }

    public Transform CreateChildUI(Transform _parent, string _name, Vector4 _anchors)
    {
        RectTransform tParent = _parent.GetComponent<RectTransform>();

        GameObject tChild = new GameObject(_name);
        tChild.transform.SetParent(tParent);

        RectTransform tChildRect = tChild.AddComponent<RectTransform>();
        tChildRect.localPosition = Vector3.zero;
        tChildRect.localScale = Vector3.one;

        tChildRect.anchorMin = new Vector2(_anchors.x, _anchors.y);
        tChildRect.anchorMax = new Vector2(_anchors.z, _anchors.w);

        return tChild.transform;
    }

    public Transform CreateChildUI(Transform _parent, string _name, Vector4 _anchors, float _left, float _right = 0, float _top = 0, float _bottom = 0)
    {
        RectTransform tParent = _parent.GetComponent<RectTransform>();

        GameObject tChild = new GameObject(_name);
        tChild.transform.SetParent(tParent);

        RectTransform tChildRect = tChild.AddComponent<RectTransform>();
        tChildRect.localPosition = Vector3.zero;
        tChildRect.localScale = Vector3.one;

        tChildRect.anchorMin = new Vector2(_anchors.x, _anchors.y);
        tChildRect.anchorMax = new Vector2(_anchors.z, _anchors.w);

        // Positive margins inset the child: offsetMax is negated, so a _right of 10 puts the right
        // edge 10 units inside the anchors.
        tChildRect.offsetMin = new Vector2(_left, _bottom);
        tChildRect.offsetMax = new Vector2(-_right, -_top);

        return tChild.transform;
    }

    /// <summary>
    /// Each call creates a new 4 by 4 texture and a sprite covering all of it, with a centered
    /// pivot.
    /// </summary>
    private Sprite GetNewSprite()
    {
        Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Centered anchors make sizeDelta the rect's actual size, whatever the size of its parent.
    /// </summary>
    private void SetRectSize(Transform _tran, Vector2 _size)
    {
        RectTransform tRectTran = _tran.GetComponent<RectTransform>();
        tRectTran.anchorMin = new Vector2(0.5f, 0.5f);
        tRectTran.anchorMax = new Vector2(0.5f, 0.5f);
        tRectTran.sizeDelta = _size;
    }

    #endregion
}
