/*
 * Shows a panel of standard inspection records that slides in from the right of the screen. The
 * panel is reached through a static Ins set by the first instance to wake. Opening the panel can
 * fetch the records, and each record fills a row of text fields and a grid of step thumbnails.
 * Image downloads are queued as actions, and Update runs one of them per frame.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ServerMessManager;

/// <summary>
/// 巡检数据
/// </summary>
public class StandardCheckInfoManager : MonoBehaviour
{
    private static StandardCheckInfoManager checkInfoMan;
    public static StandardCheckInfoManager Ins
    {
        get
        {
            return checkInfoMan;
        }
    }
    Transform Root;
    private void Awake()
    {
        // Only the first instance becomes Ins, and later instances leave it unchanged.
        if (checkInfoMan == null)
        {
            checkInfoMan = this;
        }
        OnAwake();
    }
    private void OnAwake()
    {

    }
    void Start()
    {
        // Root is set only in Start, so SetViewActive needs Start to have run first.
        Root = transform.transform.Find("Root");
    }

    bool GetCheckInfo = false;

    /// <summary>
    /// 设置UI的显示状态
    /// </summary>
    /// <param name="_active"></param>
    public void SetViewActive(bool _active)
    {
        // With a 1920 px wide screen, opening moves Root to x 960 (centred) and closing moves it
        // to x 2880 (off to the right), over 0.3 s.
        float posX = _active  ? Screen.width / 2 : Screen.width * 1.5f;
        Root.DOMoveX(posX,0.3f);
        // Records are fetched only when opening while GetCheckInfo is false.
        if(!GetCheckInfo&&_active)
            UpdataCheckInfo();
    }

    void UpdataCheckInfo()
    {
        ServerMessManager.Ins.GetStandardCheckInfo(SYLoadManager.Ins.MainUserInfo.F_UniqueCode, (res)=> {
            if (res.state == "success")
            {
                if (res.data != null)
                {
                    // The server data is a bare JSON array. JsonUtility cannot parse a top-level
                    // array, so the data is wrapped as the list field of an object.
                    StanderCInfoList list = JsonUtility.FromJson<StanderCInfoList>("{\"list\":" + res.data + "}");
                    AddCheckInfoUI(list);
                }
            }
        });
    }

    class StanderCInfoList
    {
        public List<StandardCheckResultEntity> list = new List<StandardCheckResultEntity>();
    }

    class StepInfo
    {
        public string ImgUrl = "";
        public bool Normal = true;
        public string Intro = "无";
    }

    /// <summary>
    /// The step count follows the '|' pieces of the exception reasons. For example, images "a|b",
    /// status "正常|x" and reasons "r1|r2|r3" give 3 steps, and the third keeps ImgUrl "" and Normal
    /// true. A status counts as normal only if it equals "正常". Image paths have backslashes turned
    /// into slashes and are prefixed with HttpDN.
    /// </summary>
    List<StepInfo> InitStepInfo(StandardCheckResultEntity info)
    {
        var imgs = info.F_StepImagePaths.Split('|');
        var status = info.F_StepStatus.Split('|');
        var intros = info.F_StepExceptionReasons.Split('|');
        List<StepInfo> list = new List<StepInfo>();
        for (int i = 0; i < intros.Length; i++)
        {
            StepInfo step = new StepInfo();
            if (i < imgs.Length)
            {
                step.ImgUrl = ServerMessManager.Ins.HttpDN + imgs[i].Replace('\\', '/');
            }
            if (i < status.Length)
            {
                step.Normal = status[i] == "正常";
            }
            if (i < intros.Length)
            {
                step.Intro = intros[i];
            }
            list.Add(step);
        }
        return list;
    }

    void AddCheckInfoUI(StanderCInfoList list)
    {
        var group = Root.Find("MainRoot/Group").GetComponent<GroupSize>();
        // Existing rows are hidden before new ones are added, so the list can be filled again.
        group.HideAllChild();

        int idx = 0;

        foreach (var item in list.list)
        {
            var child = group.AddChildByOrder().transform;
            
            child.gameObject.SetActive(true);
            var data = child.Find("TextRoot");
            data.Find("F_CheckCode/Value").GetComponent<Text>().text = item.F_CheckCode.ToString();
            data.Find("F_CheckName/Value").GetComponent<Text>().text = item.F_CheckName.ToString();
            data.Find("F_CheckDeviceNo/Value").GetComponent<Text>().text = item.F_CheckDeviceNo.ToString();
            data.Find("F_CheckTime/Value").GetComponent<Text>().text = item.F_CheckTime.ToString();

            var inofList = InitStepInfo(item);
            var imgGroup = child.Find("Mask/ImgGroup").GetComponent<GroupSize>();
            imgGroup.HideAllChild();
            GridLayoutGroup grid = imgGroup.GetComponent<GridLayoutGroup>();
            int sid = 1;
            foreach (var step in inofList)
            {
                var stepItem = imgGroup.AddChildByOrder().transform;
                stepItem.gameObject.SetActive(true);
                stepItem.Find("State").GetComponent<BtnLikeToggle>().ChangeSprite(step.Normal);
                stepItem.Find("Text").GetComponent<Text>().text = "Step" + sid;
                stepItem.GetComponent<ImageControl>().OnImgFullScreen = () => {
                    ShowImgCanvas.SetDesc(step.Intro);
                };
                var img = stepItem.GetComponent<Image>();
                // This copies the current step number, so the queued callback sees this step's
                // number and not sid after later increments.
                int _sid = sid;
                loadList.Add(() => {
                    ServerMessManager.Ins.SetAsyncImage(null, step.ImgUrl, (progress, spr) =>
                    {
                        if (spr != null)
                        {
                            img.sprite = spr;
                            //根据第一张图计算大小
                            if (_sid == 1)
                            {
                                // The cell height stays the same and the width follows the first
                                // image's aspect ratio. A 300 px high cell with a 400×200 sprite
                                // becomes 600×300.
                                grid.cellSize = new Vector2(grid.cellSize.y * spr.rect.width / spr.rect.height,grid.cellSize.y);
                            }
                                
                        }
                    }, false, 0, false);
                });

                sid ++;
            }

            // The check uses the value before the increment, so at most 51 records are shown.
            if (idx ++ >= 50) return;
        }
    }



    List<System.Action> loadList = new List<System.Action>();
    /// <summary>
    /// Runs one queued image request per frame, which spreads the downloads over several frames.
    /// </summary>
    private void Update()
    {
        if(loadList.Count >= 1)
        {
            loadList[0]();
            loadList.Remove(loadList[0]);
        }
    }
}
