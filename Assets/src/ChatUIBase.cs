/*
 * Drives a chat panel built from hidden template children. Awake finds the mask, the list, the
 * input field and four item templates, and each text, image or PDF message added later is a clone
 * of one of them placed under the list. A text message goes through a coroutine that waits for its
 * label to get a height, then sizes the bubble, aligns it left or right by sender, and scrolls the
 * list. Image and PDF items fetch their URL through ResLoadManager only after their load button is
 * pressed, or at once when auto is set, and poll the progress each frame until done. Subclasses
 * hook in through OnAwake and AfterSend.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatUIBase : MonoBehaviour
{
    /// <summary>
    /// Templates for text bubbles: mChatItem2 is cloned for messages whose sender equals MyName,
    /// and mChatItem1 for everyone else.
    /// </summary>
    protected GameObject mChatItem1;
    protected GameObject mChatItem2;
    /// <summary>
    /// Templates for image and PDF items. All four templates are hidden in InitChatUI, and only
    /// their clones are ever shown.
    /// </summary>
    protected GameObject mImgItem;
    protected GameObject mPdfItem;

    //聊天内容显示区域
    protected RectTransform mChatMask;

    /// <summary>
    /// Parent of all templates and cloned items. Its height is compared with mChatMask to decide
    /// when to scroll.
    /// </summary>
    protected RectTransform mChatList;

    //IPF节点的位置
    protected Vector3 mIpfRootStartPos = Vector3.zero;
    //此节点基本都不需要移动  就用初始位置当做起始位置
    protected Vector3 mStartPos = Vector3.zero;

    /// <summary>
    /// The panel's own RectTransform, cached in Awake after InitChatUI has run.
    /// </summary>
    protected RectTransform mRect;

    //聊天输入框所在节点
    protected Transform mInputFieldRoot;

    //聊天输入框
    protected InputField mInputField;

    /// <summary>
    /// Set by OnIptValueChange once the field holds non-empty text, and cleared by DoOnEndEdit
    /// after the next left mouse release.
    /// </summary>
    protected bool mIsIptEdit;

    /// <summary>
    /// Compared with the sender name in DoAddChatItem to choose the right-aligned template for the
    /// user's own messages.
    /// </summary>
    protected string MyName
    {
        get
        {
            return DataManager.userInfo.F_UserName;
        }
    }

    /// <summary>
    /// InitChatUI runs first so that the templates and the input field exist before mRect,
    /// mStartPos and the subclass hook OnAwake touch the hierarchy.
    /// </summary>
    void Awake()
    {
        InitChatUI();
        mRect = GetComponent<RectTransform>();
        mStartPos = transform.position;
        OnAwake();
    }

    /// <summary>
    /// Override point for subclasses. It runs at the end of Awake, after every field here has been
    /// set.
    /// </summary>
    protected virtual void OnAwake()
    {

    }
    //创建和隐藏一样 都会操作UI点，手浮在上面可能会导致后续的相关获取
    public void Show()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
    }

    //初始化聊天窗口
    private void InitChatUI()
    {
        // Each Find expects these exact child names. If a child is missing, Find returns null and
        // the chained GetComponent or gameObject access throws.
        mChatMask = transform.Find("Mask").GetComponent<RectTransform>();
        mChatList = mChatMask.Find("List").GetComponent<RectTransform>();
        mInputFieldRoot = transform.Find("InputFieldRoot");
        mIpfRootStartPos = mInputFieldRoot.localPosition;
        mChatItem1 = mChatList.Find("ChatItem1").gameObject;
        mChatItem2 = mChatList.Find("ChatItem2").gameObject;
        mImgItem = mChatList.Find("ChatItem3").gameObject;
        mPdfItem = mChatList.Find("ChatItem4").gameObject;
        // The templates stay hidden; every visible item is an Instantiate clone that the Add
        // methods set active.
        mChatItem1.SetActive(false);
        mChatItem2.SetActive(false);
        mImgItem.SetActive(false);
        mPdfItem.SetActive(false);
        mInputField = mInputFieldRoot.GetComponentInChildren<InputField>();
        // The send button calls OnSendBtnClick with no argument, so the typed text is sent under
        // UserLoad.UserName.
        mInputFieldRoot.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            OnSendBtnClick();
        });
        mInputField.onValueChanged.AddListener(OnIptValueChange);
        mInputField.onEndEdit.AddListener(OnEndEdit);
    }

    //点发送按钮的时候做的处理
    public virtual void OnSendBtnClick(string mess = "")
    {
        // When mess is not empty, the user's draft is stashed and mess is pushed through the input
        // field as a '系统提示' message. The draft is put back afterwards. Example: with draft "hel"
        // and mess "joined", the list gets "系统提示:joined" and "hel" stays in the field.
        string draft = "";
        if (mess != "")
        {
            draft = mInputField.text;
            mInputField.text = mess;
        }
        if (mInputField.text != "")
        {
            string userName = mess == "" ? UserLoad.UserName : "系统提示";
            string sentText = mInputField.text;
            // Passing '远端用户' makes DoAddChatItem split this "name:text" string back into sender
            // and message.
            string content = userName + ":" + mInputField.text;
            AddChatItem(content, "远端用户");
            mInputField.text = "";
            if (draft != "")
            {
                mInputField.text = draft;
            }
            // Subclasses receive the raw text without the name prefix, after the field has been
            // cleared or restored.
            AfterSend(sentText);
        }
    }

    protected virtual void AfterSend(string mess = "")
    {

    }

    public void AddFileItem(string url)
    {
    }

    public void AddChatItem(string str, string name = "远端用户")
    {
        // The work is deferred to a coroutine because the bubble size can only be read once the
        // label has been laid out.
        StartCoroutine(DoAddChatItem(str, name));
    }

    /// <summary>
    /// Adds an image item whose download starts only when its load button is pressed. With auto
    /// set, the button is pressed at once, and a confirm dialog offers to open the viewer when the
    /// sprite arrives.
    /// </summary>
    public void AddImgItem(string url, string name, bool auto = false)
    {
        GameObject tempObj = Instantiate(mImgItem);
        tempObj.transform.SetParent(mImgItem.transform.parent);
        tempObj.transform.localScale = Vector3.one;
        tempObj.SetActive(true);
        tempObj.transform.Find("Name").GetComponent<Text>().text = name + ":";
        tempObj.transform.Find("Time").GetComponent<Text>().text = DateTime.Now.ToString();

        // The label shows the last path segment, so "a/b/pic.png" gives "pic.png". A URL with no
        // '/' is shown whole.
        string[] arrURL = url.Split('/');
        string imgName = arrURL[arrURL.Length - 1];
        tempObj.transform.Find("Image/ImgName").GetComponent<Text>().text = imgName;
        GameObject loadUI = tempObj.transform.Find("Image/Load").gameObject;
        Button loadBtn = tempObj.transform.Find("Image/LoadBtn").GetComponent<Button>();
        Button imgBtn = tempObj.transform.Find("Image").GetComponent<Button>();
        Image img = tempObj.transform.Find("Image/Mask/Icon").GetComponent<Image>();
  
        loadUI.SetActive(false);
        // The image button stays disabled until the download succeeds.
        imgBtn.enabled = false;
        loadBtn.onClick.AddListener(() =>
        {
            loadBtn.gameObject.SetActive(false);
            loadUI.SetActive(true);
            Slider slider = loadUI.GetComponentInChildren<Slider>();
            Text loadState = loadUI.transform.Find("LoadState").GetComponent<Text>();
            // Shared by the load callback and the polling coroutine. Either one setting it true
            // stops the polling.
            bool loadFinish = false;
            ResLoadManager.LoadRes(url, (res, Obj) =>
            {
                if (res)
                {
                    img.sprite = Obj as Sprite;
                    loadFinish = true;
                    loadState.text = "下载完成";
                    slider.gameObject.SetActive(false);
                    imgBtn.enabled = true;
                    imgBtn.onClick.RemoveAllListeners();
                    // A click on the item is forwarded to the Button on the Icon image.
                    imgBtn.onClick.AddListener(() =>
                    {
                        img.GetComponent<Button>().onClick.Invoke();
                    });
                    if (auto)
                    {
                        Confirm.Show("收到图片文件是否要立即查看", (ob) =>
                        {
                            UIViewerImageInfo info = new UIViewerImageInfo();
                            info.sprite = img.sprite;
                            UIManager.Show("UIViewerImage", info);
                        }, null, null, "查看", "取消");
                    }
                }
                else
                {
                    Alert.Show("下载失败");
                }
            }, ResType.Texture);
            // Each frame, the download progress is copied to the slider. Reaching 1 ends the
            // polling even if the load callback has not run yet.
            StartCoroutine(UpdataIE(() => !loadFinish, () => {
                slider.value= ResLoadManager.GetProgress(url);
                loadState.text = "正在下载...";
                if(slider.value>=1)
                {
                    loadFinish = true;
                    loadState.text = "下载完成";
                }
            }));
        });
        if (auto)
        {
            loadBtn.onClick.Invoke();
        }
    }

    /// <summary>
    /// Follows the same flow as AddImgItem, but loads bytes and opens the 'UIViewerPdf' UI with
    /// them. On failure it posts a '系统提示' chat line naming the URL instead of showing an alert.
    /// </summary>
    public void AddPdfItem(string url, string name, bool auto = false)
    {

        GameObject tempObj = Instantiate(mPdfItem);
        // mImgItem's parent is mChatList, which is also the parent of the PDF template.
        tempObj.transform.SetParent(mImgItem.transform.parent);
        tempObj.transform.localScale = Vector3.one;
        tempObj.SetActive(true);
        tempObj.transform.Find("Name").GetComponent<Text>().text = name + ":";
        tempObj.transform.Find("Time").GetComponent<Text>().text = DateTime.Now.ToString();
        string[] arrURL = url.Split('/');
        string imgName = arrURL[arrURL.Length - 1];
        tempObj.transform.Find("Image/ImgName").GetComponent<Text>().text = imgName;
        GameObject loadUI = tempObj.transform.Find("Image/Load").gameObject;
        Button loadBtn = tempObj.transform.Find("Image/LoadBtn").GetComponent<Button>();
        Button pdfBtn = tempObj.transform.Find("Image").GetComponent<Button>();
        loadUI.SetActive(false);
        pdfBtn.enabled = false;
        loadBtn.onClick.AddListener(() =>
        {
            loadBtn.gameObject.SetActive(false);
            loadUI.SetActive(true);
            
            Slider slider = loadUI.GetComponentInChildren<Slider>();
            Text loadState = loadUI.transform.Find("LoadState").GetComponent<Text>();
            bool loadFinish = false;
            ResLoadManager.LoadRes(url, (res, data) =>
            {
                if (res)
                {
                    loadFinish = true;
                    loadState.text = "下载完成";
                    slider.gameObject.SetActive(false);
                    pdfBtn.enabled = true;
                    pdfBtn.onClick.RemoveAllListeners();
                    pdfBtn.onClick.AddListener(() =>
                    {
                        UIManager.Show("UIViewerPdf", data);
                    });
                    if (auto)
                    {
                        Confirm.Show("收到Pdf文件是否要立即查看", (ob) =>
                        {
                            pdfBtn.onClick.Invoke();
                        }, null, null, "查看", "取消");
                    }
                }
                else
                {
                    AddChatItem($"文件({url})下载失败","系统提示");
                }
            }, ResType.Bytes);
            StartCoroutine(UpdataIE(() => !loadFinish, () => {
                slider.value = ResLoadManager.GetProgress(url);
                loadState.text = "正在下载...";
                if (slider.value >= 1)
                {
                    loadFinish = true;
                    loadState.text = "下载完成";
                }
            }));
        });
        if (auto)
        {
            loadBtn.onClick.Invoke();
        }
    }

    /// <summary>
    /// Instantiates the 'UI/PDFView' prefab from Resources and points its PDFViewer at a file path.
    /// Pressing its Close button destroys the whole instance.
    /// </summary>
    private void CreatePdfUI(string path)
    {
        GameObject pdf = Instantiate(Resources.Load<GameObject>("UI/PDFView"));
        Paroxe.PdfRenderer.PDFViewer viewer = pdf.GetComponentInChildren<Paroxe.PdfRenderer.PDFViewer>();
        viewer.FileSource = Paroxe.PdfRenderer.PDFViewer.FileSourceType.FilePath;
        viewer.FilePath = path;

        pdf.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(pdf);
        });
        pdf.SetActive(true);
    }

    IEnumerator DoAddChatItem(string str, string name = "远端用户")
    {
        // A message sent under the default name in the form "name:text" is split at the first ':'.
        // Example: "Tom:hi:there" gives name "Tom" and text "hi:there". When an explicit name is
        // given, the whole string is kept as the text.
        string[] arrName = str.Split(':');
        if (arrName.Length > 1 && name == "远端用户")
        {
            name = arrName[0];
            str = str.Substring(name.Length + 1);
        }
        str = "\n" + str + "\n";
        GameObject item = name == MyName ? mChatItem2 : mChatItem1;
        GameObject obj = Instantiate(item);
        RectTransform rech = obj.GetComponent<RectTransform>();
        obj.transform.SetParent(item.transform.parent);
        // On phones the bubble width is the parent panel's width minus 80; on other platforms the
        // template's width is kept.
        if (DataManager.runPlatform==Platform.PHONE)
        {
            rech.sizeDelta = new Vector2(transform.parent.GetComponent<RectTransform>().sizeDelta.x - 80, rech.sizeDelta.y);
        }
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.SetActive(true);
        obj.transform.Find("Time").GetComponent<Text>().text = DateTime.Now.ToString();
        GameObject text = obj.transform.Find("Text").gameObject;
        RectTransform rechText = text.GetComponent<RectTransform>();
        Text textCompt= text.GetComponent<Text>();
        textCompt.text = str;
        obj.transform.Find("Name").GetComponent<Text>().text = name + "：";
        // Waits until the label's RectTransform has a non-zero height, then copies that height to
        // the item.
        yield return new WaitUntil(() => rechText.sizeDelta.y != 0);
        // The preferred text width plus 100 becomes the bubble width passed to SetChatUISize.
        float w = textCompt.preferredWidth;
        rech.sizeDelta = new Vector2(rech.sizeDelta.x, rechText.sizeDelta.y);
        StartCoroutine(ResetChatListSize(rech));
        SetChatUISize(rech, obj.transform.Find("Image").gameObject, w+100, name == MyName);
    }
    /// <summary>
    /// 设定聊天UI尺寸
    /// </summary>
    /// <param name="root"></param>自己
    /// <param name="obj"></param>看UI设计图得知 text文本位于系统图标上  聊天文本节点
    /// <param name="w"></param>自己预计的宽度
    /// <param name="right"></param>是否对其右边
    private void SetChatUISize(RectTransform root, GameObject obj, float w , bool right = false)
    {
        RectTransform rect = obj.GetComponent<RectTransform>();
        // If the wanted width exceeds the item's width, the bubble takes the item's full size and
        // keeps its current position.
        if (w > root.sizeDelta.x)
        {
            rect.sizeDelta = root.sizeDelta;
            return;
        }
        Vector2 size = new Vector2(w>0?w: rect.sizeDelta.x, root.sizeDelta.y);
        rect.sizeDelta = size;
        // Moves the bubble by half the unused width, toward the left edge, or toward the right
        // edge when right is set. Example: an item 600 wide with w 300 gives x -150 on the left or
        // +150 on the right.
        obj.transform.localPosition = new Vector2(w - root.sizeDelta.x,0) * 0.5f * (right ? -1 : 1);
        if(right)
        {
            root.transform.Find("Text").GetComponent<Text>().alignment = TextAnchor.UpperRight;
        }
    }
    /// <summary>
    /// 刷新整个聊天列表高度
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    private IEnumerator ResetChatListSize(RectTransform rect)
    {
        // Waits one frame so the new item is part of the list before sizes are read.
        yield return null;
        // The height is lowered by 1 and then raised by 1, so it ends unchanged after two
        // assignments.
        mChatList.sizeDelta = new Vector2(mChatList.sizeDelta.x, mChatList.sizeDelta.y - 1);
        mChatList.sizeDelta = new Vector2(mChatList.sizeDelta.x, mChatList.sizeDelta.y + 1);
        // Once the list is taller than the mask, it is pushed up by 1.3 times the new item's
        // height, so a 100-high item moves it 130 units.
        if(mChatList.sizeDelta.y>mChatMask.sizeDelta.y)
        {
            mChatList.transform.localPosition += new Vector3(0, rect.sizeDelta.y*1.3f , 0);
        }
    }

    //过滤掉没输入值的改变
    void OnIptValueChange(string str)
    {
        // Only the first non-empty change sets the flag; later changes leave it set.
        if (!mIsIptEdit && mInputField.text!="")
        {
            mIsIptEdit = true;
        }
    }

    void OnEndEdit(string str)
    {
        StartCoroutine(DoOnEndEdit(str));
    }

    IEnumerator DoOnEndEdit(string str)
    {
        // The flag is cleared one frame after the first left mouse release that follows the end of
        // editing, not at onEndEdit itself.
        yield return new WaitUntil(() =>
        {
            return Input.GetMouseButtonUp(0);
        });
        yield return null;
        if (mIsIptEdit)
        {
            mIsIptEdit = false;
        }
    }
    
    public void ShowChatList()
    {
        // Tweens the local Y to 0 over 0.3 seconds and leaves the local X and Z as they are.
        transform.DOLocalMoveY(0, 0.3f);
    }

    /// <summary>
    /// WaitWhile calls its predicate once per frame, so act runs every frame before run is checked.
    /// The coroutine ends on the first frame that run returns false.
    /// </summary>
    IEnumerator UpdataIE(Func<bool> run, Action act)
    {
        yield return new WaitWhile(() =>
        {
            act?.Invoke();
            return run();
        });
    }

    void Update()
    {
    }

    /// <summary>
    /// 获取键盘高度
    /// </summary>
    /// <returns></returns>
    public int GetKeyboardHeight()
    {
        // Queries the Android activity's views through JNI. It returns 0 when either the view or
        // the object read from field 'b' is null.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var javaObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer");
            AndroidJavaObject androidView = javaObject.Call<AndroidJavaObject>("getView");
            AndroidJavaObject unityActivity = javaObject.Get<AndroidJavaObject>("b");
            if (unityActivity == null || androidView == null) return 0;
            int stateBarHeight = 0;
            AndroidJavaObject view = unityActivity.Call<AndroidJavaObject>("getWindow").Call<AndroidJavaObject>("getDecorView");
            if (view != null) {
                stateBarHeight = view.Call<int>("getHeight");
            }
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect")) {
                androidView.Call("getWindowVisibleDisplayFrame", rect);
                // The result is the display height minus the visible frame height, plus the decor
                // view's height when that view is found. Example: 2400 - 1500 + 0 gives 900.
                return Display.main.systemHeight - rect.Call<int>("height") + stateBarHeight;
            }
        }
    }
   
}
