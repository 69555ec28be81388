/*
 * Slide-in dialog for rating one expert. Show takes the evaluation info, either the passed object
 * or the DataManager default, and InitUI fills in the name and avatar. The star image's fill
 * amount is read as the rating and uploaded with the comment text. Awake caches the widgets and
 * wires the buttons once, and OnEnable slides the root in. CloseUI slides it out and only then
 * resets the widgets and hides. A successful upload dispatches an event carrying the info with its
 * mapped score.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIEvaluation : UIBase
{
    public const string NAME = "UIEvaluation";

    private Image mStarUI;//星星UI
    private InputField mCpIpt;//评价输入框
    private Image mHeadIco;//专家头像
    private Text mName;//专家姓名

    private Sprite mSprite;//默认头像
    private Button mEvalBtn;//评价按键
    private Button mCloseBtn;//关闭按钮
    private EvaluationInfo mEvalInfo;//协助类参数

    private Transform mRoot;
    /// <summary>
    /// Cached on first access; if "Root" is not found, the search repeats on every access.
    /// </summary>
    private Transform Root
    {
        get
        {
            if (mRoot == null)
            {
                mRoot = transform.transform.Find("Root");
            }
            return mRoot;
        }
    }    

    public override void Show(object obj = null)
    {
        base.Show();
        if (obj == null)
        {
            // With no argument, the shared DataManager info is used.
            mEvalInfo = DataManager.EvaluationInfo;
        }
        else
        {
            mEvalInfo = obj as EvaluationInfo;
        }
        // InitUI reads Personal from mEvalInfo, so mEvalInfo must be assigned before this call.
        InitUI();

    }

    private void Awake()
    {
        InitData();
    }

    private void OnEnable()
    {
        SetViewActive(true);
    }

    private void InitUI()
    {
        mName.text = mEvalInfo.Personal.F_UserName;

        // The avatar loads asynchronously; on failure the default sprite stays in place.
        ResLoadManager.LoadRes(mEvalInfo.Personal.F_UserHeaderUrl, (bool res, object data) =>
        {
            if (res)
            {
                mHeadIco.sprite = data as Sprite;
            }
        }, ResType.Texture);

    }

    private void InitData()
    {
        mStarUI = Root.Find("MainRoot/StarRoot").GetComponent<Image>();
        mCpIpt = Root.Find("MainRoot/InputField").GetComponent<InputField>();
        mHeadIco = Root.Find("MainRoot/Icon/Image").GetComponent<Image>();
        mName = Root.Find("MainRoot/Icon/Name").GetComponent<Text>();
        // Keeps the prefab's default avatar so ResetState can restore it after a loaded one has
        // replaced it.
        mSprite = mHeadIco.sprite;
        mEvalBtn = Root.Find("MainRoot/BtnRoot/UPLoad").GetComponent<Button>();
        mCloseBtn = Root.Find("MainRoot/BtnRoot/Cancel").GetComponent<Button>();

        mEvalBtn.onClick.AddListener(UploadEvaluation);
        mCloseBtn.onClick.AddListener(CloseUI);
    }
    //初始化状态
    private void ResetState()
    {
        // Runs from CloseUI's tween callback, so the widgets clear once the panel has moved off
        // screen.
        mCpIpt.text = "";
        mCpIpt.gameObject.SetActive(false);
        mHeadIco.sprite = mSprite;
        mName.text = "";
    }


    public void SetViewActive(bool _active, System.Action act = null)
    {
        // Shown at half the screen width and hidden at 1.5 widths, past the right edge; a
        // 1920-wide screen gives 960 or 2880. The int division truncates odd widths.
        var to = (_active ? Screen.width / 2 : Screen.width * 1.5f);
        Root.DOMoveX(to, 0.3f).OnComplete(() =>
        {
            act?.Invoke();
        });
    }

    private void CloseUI()
    {
        SetViewActive(false, () =>
        {
            ResetState();
            Hide();
        });
        // The avatar load stops at once, while the reset and Hide wait for the 0.3 s tween to
        // finish.
        if (mEvalInfo != null && mEvalInfo.Personal != null)
        {
            ResLoadManager.StopLoadRes(mEvalInfo.Personal.F_UserHeaderUrl);
        }
    }


    //获取评价评分
    private int GetScore()
    {
        // Fill is turned into stars by truncation, then mapped: fill 1.0 → 5 → 10; fill 0.5 → 2.5
        // → 2 → 3; any fill below 0.4 (0 or 1 star) gives 1.
        int score = (int)(mStarUI.fillAmount * 5);
        if (score == 5)
        {
            return 10;
        }
        else if (score == 4)
        {
            return 8;
        }
        else if (score == 3)
        {
            return 5;
        }
        else if (score == 2)
        {
            return 3;
        }
        else
        {
            return 1;
        }
    }


    private void UploadEvaluation()
    {
        // Each failed check closes the dialog before alerting, so the alert shows while the panel
        // slides out.
        if (mEvalInfo == null)
        {
            CloseUI();
            Alert.Show("协助单信息无效，评分提交失败");
            return;
        }

        if (string.IsNullOrEmpty(mEvalInfo.RoomID))
        {
            CloseUI();
            Alert.Show("协助单号无效，评分提交失败");
            return;
        }

        if (mEvalInfo.Personal == null)
        {
            CloseUI();
            Alert.Show("专家信息无效，评分提交失败");
            return;
        }


        // The server receives the raw star count from 0 to 5. GetScore's mapped value is only
        // stored on the info after a successful upload.
        int score = (int)(mStarUI.fillAmount * 5);
        Tips.Show("评分提交中");

        ServerManager.EvaluateScore(mEvalInfo.RoomID, score.ToString(), mCpIpt.text, (bool res, object data) =>
        {
            Tips.Hide();
            if (res)
            {//评分提交成功
                CloseUI();
                // CloseUI does not clear mEvalInfo, so listeners of the event see this mapped
                // score.
                mEvalInfo.score = GetScore();
                EventCenter.DispatchEvent("EvaluateScore_rslt", mEvalInfo); //触发评分提交成功事件分发            
                Debug.Log("评分成功：" + JsonUtility.ToJson(data));
                Alert.Show("评分提交成功");
            }
            else
            {
                // A non-empty server message replaces the generic failure alert.
                if (!string.IsNullOrEmpty(data.ToString()))
                {
                    Alert.Show(data.ToString());
                    return;
                }
                Alert.Show("评分提交失败");
            }
        });
    }
}
