using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点检管理器
/// </summary>
public class InspectionManager : MonoBehaviour
{
    /// <summary>
    /// Holds one entry per check task in the order the server returned them, so a task's list index
    /// is the id used by the task buttons, by mCurrInspId and by the step-image callbacks.
    /// </summary>
    public List<InspectionInfo> mInspList = new List<InspectionInfo>();
    private string mCurrIntro = "";

    [SerializeField]
    private Sprite mIconTemp;
    [SerializeField]
    private Sprite mInspSpr;
    [SerializeField]
    private Sprite mPhotoTemp;

    /// <summary>
    /// Index into mInspList of the task that is open; the task button sets it, and every CheckRoot
    /// handler reads it.
    /// </summary>
    private int mCurrInspId;

    /// <summary>
    /// Invoked by Logout before the panels are reset; it may be null.
    /// </summary>
    public System.Action LogoutAct;

    /// <summary>
    /// Set only once every step of the open task has a photo; the CheckRoot Logout button uploads
    /// only while it is true.
    /// </summary>
    private bool mFinishTakePhoto = false;

    private void Start()
    {
        // The task list UI is built only after this request succeeds and returns a non-empty list.
        GetStandardCheckList();
    }

    private void InitInspectionInfo()
    {
        // Random.Range with ints excludes the upper bound, so this creates 2 to 4 tasks.
        uint inspectCount = (uint)Random.Range(2, 5);
        for (int i = 1; i <= inspectCount; i++)
        {
            CreatAInspection(i);
        }
    }

    private void CreatAInspection(int id)
    {
        InspectionInfo detail = new InspectionInfo();
        detail.Title = "检查项" + id;
        detail.Icon = mIconTemp;
        // Gives 3 to 7 steps, and each step gets one entry in each of the four parallel lists.
        uint introCount = (uint)Random.Range(3, 8);
        detail.StepCount = introCount;
        for (int j = 1; j <= introCount; j++)
        {
            detail.Introduces.Add("检查点描述" + j);
            detail.Sprites.Add(mInspSpr);
            detail.StepInfo.Add(new InspStepInfo());
            detail.TexList.Add(null);
        }
        mInspList.Add(detail);
    }

    /// <summary>
    /// 获取标准化检查列表
    /// </summary>
    private void GetStandardCheckList()
    {
        Debug.Log("获取标准化检查列表");
        ServerMessManager.Ins.GetStandardCheckList(res =>
        {
            if (res.state == "success")
            {
                // An empty string and an empty JSON array are both treated as having no check
                // content.
                if (res.data != null && res.data != "" && res.data != "[]")
                {
                    // JsonUtility cannot parse a top-level array, so the array is wrapped as the
                    // "list" field of an object.
                    StandardCheckList list = JsonUtility.FromJson<StandardCheckList>("{\"list\":" + res.data + "}");
                    InitStandardCheckInfo(list);
                }
                else
                {
                    UIManagerOld.Ins.ShowTips("暂无检查内容");
                }
            }
            else
            {
                string message = "获取标准化检查列表失败";
                if (res.message != null)
                {
                    message = res.message;
                }
                UIManagerOld.Ins.ShowTips(message);
            }
        });
    }

    private void InitStandardCheckInfo(StandardCheckList list)
    {
        int id = 0;
        foreach (var item in list.list)
        {
            // id is incremented after the request is issued, so the callback needs its own copy to
            // find this task's index.
            int tempId = id;
            InspectionInfo detail = new InspectionInfo();
            detail.Title = item.F_CheckName;
            detail.Icon = mIconTemp;
            detail.F_Id = item.F_Id;
            detail.F_CheckSerialNo = item.F_CheckSerialNo;
            detail.checkCode = item.F_CheckCode;
            // Backslashes in the server path become forward slashes before the path is appended to
            // HttpDN to form the icon URL.
            detail.IconUrl = ServerMessManager.Ins.HttpDN + item.F_CheckImagePath.Replace('\\', '/');
            uint introCount = (uint)item.F_CheckStepCount;
            detail.StepCount = introCount;
            mInspList.Add(detail);
            ServerMessManager.Ins.GetStandardCheckStepList(item.F_Id, res =>
            {
                if (res.state == "success")
                {
                    if (res.data != null && res.data != "" && res.data != "[]")
                    {
                        StandardCheckStepList steps = JsonUtility.FromJson<StandardCheckStepList>("{\"list\":" + res.data + "}");
                        // The four lists are filled with placeholders first, because
                        // InitStandardCheckStepInfo writes into them by index. Their size comes
                        // from the returned step list, while StepCount comes from the check
                        // record.
                        for (int j = 1; j <= steps.list.Count; j++)
                        {
                            detail.Introduces.Add("检查点描述" + j);
                            detail.Sprites.Add(mInspSpr);
                            detail.StepInfo.Add(new InspStepInfo());
                            detail.TexList.Add(null);
                        }
                        InitStandardCheckStepInfo(tempId, steps);
                    }
                    else
                    {
                        UIManagerOld.Ins.ShowTips(item.F_CheckName + "步骤信息更新失败");
                    }
                }
                else
                {
                    string message = item.F_CheckName + "步骤信息更新失败";
                    if (res.message != null)
                    {
                        message = res.message;
                    }
                    UIManagerOld.Ins.ShowTips(message);
                }
            });
            id++;
        }

        // This runs as soon as all step requests are issued, before they answer; a task whose
        // steps have not arrived has no Introduces, and its button shows a tip instead of opening.
        InitUI();
    }

    private void InitStandardCheckStepInfo(int id, StandardCheckStepList list)
    {
        int step = 0;
        foreach (var item in list.list)
        {
            // stepId freezes this step's 0-based index for the image callback, since step keeps
            // changing.
            int stepId = step;
            mInspList[id].Introduces[step] = item.F_StepText;
            string url = ServerMessManager.Ins.HttpDN + item.F_StepImagePath.Replace('\\', '/');
            ServerMessManager.Ins.SetAsyncImage(null, url, (progress, spr) => {
                if (spr != null)
                {
                    mInspList[id].Sprites[stepId] = spr;
                    // CurrStep is 1-based and stepId is 0-based. The image on screen is replaced
                    // only when the loaded sprite belongs to the task and step being shown.
                    if (id == mCurrInspId && mInspList[mCurrInspId].CurrStep == stepId + 1)
                    {
                        Image image = transform.Find("CheckRoot").Find("Introduce/Image").GetComponent<Image>();
                        image.sprite = mInspList[mCurrInspId].Sprites[stepId];
                        KeepImgSizeRatio(image, new Vector2(250f, 250f));
                    }
                }
            }, false);
            step++;
        }
    }

    private void UploadStandardCheckInfo()
    {
        string data = "";

        UploadStandardCheckEntity checkInfo = new UploadStandardCheckEntity();
        // Every field is taken from the open task.
        checkInfo.checkStandardId = mInspList[mCurrInspId].F_Id;
        checkInfo.checkCode = mInspList[mCurrInspId].checkCode;
        checkInfo.checkName = mInspList[mCurrInspId].Title;
        checkInfo.checkDeviceNo = mInspList[mCurrInspId].DeviceID;
        // Formatted with the current culture's default DateTime format.
        checkInfo.checkTime = System.DateTime.Now.ToString();
        checkInfo.checkSerialNo = mInspList[mCurrInspId].F_CheckSerialNo;
        checkInfo.userUniqueCode = SYLoadManager.Ins.MainUserInfo.F_UniqueCode;
        string report = "";
        string content = "";
        string split = "";
        foreach (var item in mInspList[mCurrInspId].StepInfo)
        {
            // StateId 1 means normal. For three steps with states 1, 2, 1 the report is "正常|异常|正常"
            // and the content is "无|<reason>|无". The split is empty before the first item, so no
            // leading "|" appears.
            bool normal = item.StateId == 1;
            report += split + (normal ? "正常" : "异常");
            content += split + (normal ? "无" : item.Introduce);
            split = "|";
        }
        checkInfo.stepStatus = report;
        checkInfo.stepExceptionReasons = content;
        data = JsonUtility.ToJson(checkInfo);
        // The JSON is sent prefixed as a checkJson query parameter.
        data = "?checkJson=" + data;
        Debug.Log("点检步骤信息:" + data);
        List<string> names = new List<string>();
        List<byte[]> datas = new List<byte[]>();
        int i = 0;
        // Names are 1-based, so step1.jpg belongs to TexList[0]. This expects every entry to hold
        // a texture; the Logout handler calls this only when mFinishTakePhoto says each step has
        // been photographed.
        foreach (var item in mInspList[mCurrInspId].TexList)
        {
            i++;
            names.Add("step" + i + ".jpg");
            datas.Add(item.EncodeToJPG());
        }

        // The JPG bytes are already encoded here, so the caller clearing TexList right after this
        // does not change what is uploaded.
        StartCoroutine(ServerMessManager.Ins.UploadStandardCheckInfo(names, datas, data));
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitUI()
    {
        // 检查任务列表
        GroupManager group = transform.Find("TaskLisk/Group").GetComponent<GroupManager>();

        // 输入设备编号
        Transform dRoot = transform.Find("DRoot");
        // CheckRoot holds the step view for the open task; DRoot asks for the device number before
        // it.
        Transform cRoot = transform.Find("CheckRoot");
        InputField inputDevID = dRoot.Find("Input/InputField").GetComponent<InputField>();
        dRoot.Find("BtnRoot/Start").GetComponent<Button>().onClick.AddListener(() => {
            // An empty device number keeps the user on DRoot.
            if (inputDevID.text != "")
            {
                mInspList[mCurrInspId].DeviceID = inputDevID.text;
                inputDevID.text = "";
                dRoot.gameObject.SetActive(false);
                cRoot.gameObject.SetActive(true);
            }
        });
        // Going back to the task list discards the step states and photos of the open task.
        dRoot.Find("BtnRoot/Logout").GetComponent<Button>().onClick.AddListener(() => {
            inputDevID.text = "";
            InitStepInfo();
            dRoot.gameObject.SetActive(false);
            transform.Find("TaskLisk").gameObject.SetActive(true);
        });

        // 检查任务
        for (int i = 0; i < mInspList.Count; i++)
        {
            // This copy gives each button's listener its own task index.
            int id = i;
            GameObject item = group.AddItemById(id);
            item.SetActive(true);
            item.transform.Find("Text").GetComponent<Text>().text = mInspList[i].Title;
            Image icon = item.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = mInspList[i].Icon;
            // The remote icon is requested only when the URL contains "http" in any case;
            // otherwise the template icon stays.
            if (mInspList[i].IconUrl.ToUpper().Contains("HTTP"))
            {
                ServerMessManager.Ins.SetAsyncImage(icon, mInspList[i].IconUrl, null, false);
            }
            item.transform.GetComponent<Button>().onClick.AddListener(() => {
                // Empty Introduces means the step list has not loaded or failed to load.
                if (mInspList[id].Introduces.Count == 0)
                {
                    UIManagerOld.Ins.ShowTips(mInspList[id].Title + "步骤信息更新失败");
                    return;
                }
                transform.Find("TaskLisk").gameObject.SetActive(false);
                transform.Find("DRoot").gameObject.SetActive(true);
                mCurrInspId = id;
                InitInspUIById(id);
                transform.Find("DRoot/Input/Text").GetComponent<Text>().text = mInspList[mCurrInspId].Title;
                // Opening a task always starts with upload disabled.
                mFinishTakePhoto = false;
            });
        }

        // After an optional upload, InitInspUIById rebuilds the thumbnails and resets all step
        // states and photos. The task restarts whether or not it was uploaded.
        cRoot.Find("Logout").GetComponent<Button>().onClick.AddListener(() => {
            dRoot.gameObject.SetActive(true);
            cRoot.gameObject.SetActive(false);
            if (mFinishTakePhoto)
            {
                UploadStandardCheckInfo();
                mFinishTakePhoto = false;
                UIManagerOld.Ins.ShowTips("上传完成");
                cRoot.Find("Logout/Text").GetComponent<Text>().text = "退出检查";
            }
            InitInspUIById(mCurrInspId);
        });

        cRoot.Find("PhotoRoots/SwitchStep/Last").GetComponent<Button>().onClick.AddListener(() => {
            // SwitchInspInfoById ignores targets outside 1..StepCount, so Last on step 1 and Next
            // on the final step do nothing.
            SwitchInspInfoById(mCurrInspId, (int)mInspList[mCurrInspId].CurrStep - 1);
        });

        cRoot.Find("PhotoRoots/SwitchStep/Next").GetComponent<Button>().onClick.AddListener(() => {
            SwitchInspInfoById(mCurrInspId, (int)mInspList[mCurrInspId].CurrStep + 1);
        });

        cRoot.Find("PhotoRoots/StateRoot/SaveBtn").GetComponent<Button>().onClick.AddListener(() => {
            SaveCurrStepInfo(mCurrInspId);
            UIManagerOld.Ins.ShowTips("保存成功", 1f);
        });

        RawImage camView = cRoot.Find("CamView").GetComponent<RawImage>();
        cRoot.Find("PhotoRoots/SwitchStep/TakePhoto").GetComponent<Button>().onClick.AddListener(() => {
            // The camera texture is copied to a readable Texture2D and then rotated. The copy is
            // destroyed because only the rotated result is kept.
            Texture2D tex = TextureToTexture2D(camView.texture);
            Texture2D sprTex = TextureRotete(tex);
            Destroy(tex);
            Sprite spr = Sprite.Create(sprTex, new Rect(0, 0, sprTex.width, sprTex.height), new Vector2(0.5f, 0.5f));

            // Thumbnail children are ordered by step, so child CurrStep-1 is the slot for the
            // current step.
            Transform tran = cRoot.Find("PhotoRoots/Scroll/Group").GetChild((int)mInspList[mCurrInspId].CurrStep - 1);
            tran.GetComponent<Image>().sprite = spr;
            tran.gameObject.SetActive(true);
            tran.Find("State").gameObject.SetActive(true);
            Texture2D oldTex = mInspList[mCurrInspId].TexList[(int)mInspList[mCurrInspId].CurrStep - 1];
            // A retaken photo replaces the earlier texture, which is destroyed rather than left
            // alive.
            if (oldTex != null) Destroy(oldTex);
            mInspList[mCurrInspId].TexList[(int)mInspList[mCurrInspId].CurrStep - 1] = sprTex;
            cRoot.Find("PhotoRoots/StateRoot").gameObject.SetActive(true);
            // Upload is offered only when no step's photo entry is still null.
            bool takeOver = true;
            foreach (var item in mInspList[mCurrInspId].TexList)
            {
                if (item == null)
                {
                    takeOver = false;
                    break;
                }
            }
            if (takeOver)
            {
                cRoot.Find("Logout/Text").GetComponent<Text>().text = "上传";
                mFinishTakePhoto = true;
            }
        });


        GridLayoutGroup photoGroup = cRoot.Find("PhotoRoots/Scroll/Group").GetComponent<GridLayoutGroup>();
        // Cell width equals cell height times the screen aspect. On 1080x1920 with a height of
        // 200, the width is 112.5.
        photoGroup.cellSize = new Vector2(Screen.width * photoGroup.cellSize.y / Screen.height, photoGroup.cellSize.y);

        RectTransform camView_rcf = cRoot.Find("CamView").GetComponent<RectTransform>();
        // The height becomes width × Screen.width / Screen.height. For a width of 1000 on
        // 1080x1920, the height is 562.5.
        camView_rcf.sizeDelta = new Vector2(camView_rcf.sizeDelta.x, Screen.width * camView_rcf.sizeDelta.x / Screen.height);

        // 顶部UI
        transform.Find("UpUIRoot/Close").GetComponent<Button>().onClick.AddListener(Logout);

        // 设置分辨率比例 图片内容
        float refHeight = Screen.width * 1.0f / 1080 * 1920;
        // refHeight is the height a 16:9 portrait screen of this width would have, so
        // Screen.height / refHeight is the stretch factor. On a 1080x2340 screen, refHeight is 1920
        // and the factor is 1.21875.
        float screenW_H = Screen.width * 1.0f / Screen.height;
        RectTransform intro_rcf = cRoot.Find("Introduce").GetComponent<RectTransform>();
        Vector2 introSize = intro_rcf.sizeDelta;
        // refHeight is the height a 1080x1920-proportioned screen of this width would have, so the
        // factor is 1 on such a screen.
        intro_rcf.sizeDelta = new Vector2(introSize.x, introSize.y * Screen.height / refHeight);
        // The panel moves down by half its growth, so with a centered pivot its top edge stays in
        // place.
        intro_rcf.Translate(0, (introSize.y - intro_rcf.sizeDelta.y) / 2, 0);
        // 底部UI
        RectTransform photo_rcf = cRoot.Find("PhotoRoots").GetComponent<RectTransform>();
        Vector2 photoSize = photo_rcf.sizeDelta;
        photo_rcf.sizeDelta = new Vector2(photoSize.x, photoSize.y * Screen.height / refHeight);
        // This moves the bottom panel up by half its growth, keeping its bottom edge in place.
        photo_rcf.Translate(0, (photo_rcf.sizeDelta.y - photoSize.y) / 2, 0);
        // 拍照栏
        RectTransform scroll_rcf = photo_rcf.Find("Scroll/Group").GetComponent<RectTransform>();
        GridLayoutGroup photoGrid = photo_rcf.GetComponentInChildren<GridLayoutGroup>();
        Vector2 scrollSize = scroll_rcf.sizeDelta;
        scroll_rcf.sizeDelta = new Vector2(scrollSize.x, scrollSize.y * Screen.height / refHeight);
        // Cells are 20 units shorter than the scaled strip and keep the screen aspect. A 220-high
        // strip on 1080x1920 gives 112.5x200 cells.
        photoGrid.cellSize = new Vector2((scroll_rcf.sizeDelta.y - 20f) * screenW_H, scroll_rcf.sizeDelta.y - 20f);
    }

    private void InitInspUIById(int id)
    {
        Transform cRoot = transform.Find("CheckRoot");
        // The callbacks below capture info and the step index, so they keep reading this task's
        // step data.
        InspectionInfo info = mInspList[id];
        GroupSizeNew group = cRoot.Find("PhotoRoots/Scroll/Group").GetComponent<GroupSizeNew>();
        group.HideAllChild();
        for (int i = 0; i < info.StepCount; i++)
        {
            GameObject photo = group.AddItemById(i - 1, true);
            photo.GetComponent<Image>().sprite = mPhotoTemp;
            photo.GetComponentInChildren<Text>().text = "Step" + (i + 1);
            photo.SetActive(true);
            photo.transform.Find("State").gameObject.SetActive(false);
            ImageControl photoControl = photo.GetComponent<ImageControl>();

            Transform sta = photo.transform.Find("StateInfo");
            int stepid = i;
            photoControl.OnImgFullScreen = () => {
                Debug.Log("显示步骤异常状态");
                bool isNormal = info.StepInfo[stepid].StateId == 1;
                // Dividing by the photo's world scale cancels the enlargement from full-screen
                // display, so the state panel appears at normal size. It is then reparented out of
                // the photo, and OnResetImg puts it back.
                sta.localScale = Vector3.one / photo.transform.lossyScale.x;
                // Screen coordinates: horizontally centered, 200 pixels above the bottom.
                sta.position = new Vector3(Screen.width / 2f, 200f);
                sta.gameObject.SetActive(true);
                sta.transform.Find("State1").gameObject.SetActive(isNormal);
                sta.transform.Find("State2").gameObject.SetActive(!isNormal);
                sta.transform.Find("State2/Intro/Text").GetComponent<Text>().text = info.StepInfo[stepid].Introduce;
                sta.transform.SetParent(photo.transform.parent);
            };
            photoControl.OnResetImg = () => {
                sta.transform.SetParent(photo.transform);
            };
        }

        // Every step is reset before step 1 is shown, so reopening a task never shows old states
        // or photos.
        InitStepInfo();
        SwitchInspInfoById(id, 1);
    }

    private void InitStepInfo()
    {
        // This only acts on mCurrInspId, so the caller must set it first.
        for (int i = 0; i < mInspList[mCurrInspId].StepInfo.Count; i++)
        {
            mInspList[mCurrInspId].StepInfo[i] = new InspStepInfo();
        }
        for (int i = 0; i < mInspList[mCurrInspId].TexList.Count; i++)
        {
            mInspList[mCurrInspId].TexList[i] = null;
        }
    }

    private void SaveCurrStepInfo(int inspId)
    {
        Transform stateRoot = transform.Find("CheckRoot/PhotoRoots/StateRoot");
        InspectionInfo info = mInspList[inspId];
        InputField input = stateRoot.GetComponentInChildren<InputField>();
        Transform group = stateRoot.Find("Group");
        // The thumbnail is found through the open task's CurrStep.
        Transform photo = transform.Find("CheckRoot").Find("PhotoRoots/Scroll/Group").GetChild((int)mInspList[mCurrInspId].CurrStep - 1);
        int id = 0;
        // Toggles are numbered by their order in the hierarchy starting from 1, and the first one
        // means normal. If no toggle is on, the stored state stays unchanged.
        foreach (var item in group.GetComponentsInChildren<Toggle>())
        {
            id++;
            if (item.isOn)
            {
                info.StepInfo[(int)info.CurrStep - 1].StateId = id;
                // The reason text is saved only for an abnormal state; choosing normal keeps
                // whatever reason was stored before.
                if (id != 1)
                {
                    info.StepInfo[(int)info.CurrStep - 1].Introduce = input.text;
                }
                break;
            }
        }
        photo.Find("State").GetComponent<BtnLikeToggle>().ChangeSprite(info.StepInfo[(int)info.CurrStep - 1].StateId == 1);
    }

    private void SetStepUIById(int inspId, int id)
    {
        Transform stateRoot = transform.Find("CheckRoot/PhotoRoots/StateRoot");
        InspectionInfo info = mInspList[inspId];
        InputField input = stateRoot.GetComponentInChildren<InputField>();
        // The toggle is found by name, so StateId 2 selects Group/State2. Each possible StateId
        // needs a matching child.
        stateRoot.Find("Group/State" + info.StepInfo[id - 1].StateId).GetComponent<Toggle>().isOn = true;
        input.text = info.StepInfo[id - 1].Introduce;
        // The state editor appears only for a step that already has a photo.
        stateRoot.gameObject.SetActive(info.TexList[id - 1] != null);
    }

    private void SwitchInspInfoById(int inspId, int id)
    {
        Transform cRoot = transform.Find("CheckRoot");
        InspectionInfo info = mInspList[inspId];
        // id is 1-based; values outside 1..StepCount are ignored before any state changes.
        if (id <= 0 || id > info.StepCount)
        {
            return;
        }
        // CurrStep is set first, because the thumbnail lookup below reads it.
        info.CurrStep = (uint)id;
        cRoot.Find("Introduce/Step").GetComponent<Text>().text = "Step " + id + "/" + info.StepCount;
        cRoot.Find("Introduce/Text").GetComponent<Text>().text = info.Introduces[id - 1];
        cRoot.Find("Introduce/Image").GetComponent<Image>().sprite = info.Sprites[id - 1];
        cRoot.Find("PhotoRoots/Scroll/Group").GetChild((int)mInspList[mCurrInspId].CurrStep - 1).Find("State").GetComponent<BtnLikeToggle>().ChangeSprite(info.StepInfo[id - 1].StateId == 1);
        KeepImgSizeRatio(cRoot.Find("Introduce/Image").GetComponent<Image>(), new Vector2(250f, 250f));
        Transform photoGroup = cRoot.Find("PhotoRoots/Scroll/Group");
        int showPhotoCount = 0;
        // Only active thumbnails are counted, so the Choice marker lands on the id-th visible
        // child and skips hidden children left in the group.
        for (int i = 0; i < photoGroup.childCount; i++)
        {
            photoGroup.GetChild(i).Find("Choice").gameObject.SetActive(false);
            if (photoGroup.GetChild(i).gameObject.activeSelf)
            {
                showPhotoCount++;
                photoGroup.GetChild(i).Find("Choice").gameObject.SetActive(showPhotoCount == id);
            }
        }
        SetStepUIById(inspId, id);
    }

    /// <summary>  
    /// 将一个Texture转换为一个新的Texture2D，原始Texture不会被改变  
    /// </summary>  
    private Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        // ReadPixels reads from the active RenderTexture. The previous one is saved here and
        // restored afterwards, and the temporary texture is then released.
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }

    private Texture2D TextureRotete(Texture2D Tex)
    {
        // The output swaps width and height and halves both. Every second pixel is sampled, so a
        // 640x480 source gives a 240x320 result.
        Texture2D TempSaveTex = new Texture2D(Tex.height / 2, Tex.width / 2);
        for (int j = 0; j < Tex.width - 1; j += 2)
        {
            for (int i = 0; i < Tex.height - 1; i += 2)
            {
                Color temp = Tex.GetPixel(j, i);
                // Source (x, y) maps to (y/2, (width-1-x)/2), a quarter turn. Source (0, 0) of a
                // 640-wide texture lands at (0, 319).
                TempSaveTex.SetPixel(i / 2, (Tex.width - 1 - j) / 2, temp);
            }
        }
        TempSaveTex.Apply();
        return TempSaveTex;
    }

    /// <summary>
    /// 保持图片大小比例
    /// 图片不会超出imgSize范围
    /// </summary>
    /// <param name="img">需要调整的图片</param>
    private void KeepImgSizeRatio(Image img, Vector2 imgSize, bool full = false)
    {
        // The preferred size is the sprite's native size and gives the aspect ratio to keep.
        Vector2 imgOriSize = new Vector2(img.preferredWidth, img.preferredHeight);
        RectTransform rcf = img.GetComponent<RectTransform>();
        float scaleX = imgSize.x / imgOriSize.x;
        float scaleY = imgSize.y / imgOriSize.y;
        // Comparison binds before ==, so this tests (scaleX > scaleY) == full. With full false, a
        // 500x250 image in a 250x250 box has scaleX 0.5 and scaleY 1, takes the width branch, and
        // becomes 250x125. With full true, the image covers the box instead of fitting inside it.
        if (scaleX > scaleY == full)//宽度控制
        {
            float rateY = imgOriSize.y / imgOriSize.x;
            rcf.sizeDelta = new Vector2(imgSize.x, imgSize.x * rateY);
        }
        else//高度控制
        {
            float rateX = imgOriSize.x / imgOriSize.y;
            rcf.sizeDelta = new Vector2(imgSize.y * rateX, imgSize.y);
        }
    }

    private void Logout()
    {
        if (LogoutAct != null)
        {
            LogoutAct();
        }
        // The panels are reset so the next activation opens on the task list.
        transform.Find("TaskLisk").gameObject.SetActive(true);
        transform.Find("DRoot").gameObject.SetActive(false);
        transform.Find("CheckRoot").gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
