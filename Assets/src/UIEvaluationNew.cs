/*
 * Slide-in dialog that rates every expert-role participant of an assistance session at once. Show
 * takes the participant list, the room id and a file id, which is empty when read from
 * DataManager. InitUI adds one row per expert and registers its star image and comment field in
 * two dictionaries keyed by the participant's unique code. Upload turns those dictionaries into a
 * JSON array and sends it; on success the dialog closes and a refresh event is broadcast. The
 * dictionaries are emptied only in CloseUI's post-tween callback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEvaluationNew : UIBase
{
    public const string NAME = "UIEvaluationNew";

    /// <summary>
    /// Starts as an empty list so UploadEvaluation's count check works even before any Show.
    /// </summary>
    private List<ExpertRoleInfo> ParticipantList = new List<ExpertRoleInfo>();
    private string RoomId = "";
    private string Fid = "";
    /// <summary>
    /// Both dictionaries are filled together for each row, so they share the same keys, which
    /// GetEvaluationJson relies on.
    /// </summary>
    private Dictionary<string, Image> mStarUIDic = new Dictionary<string, Image>();
    private Dictionary<string, InputField> mCpIptDic = new Dictionary<string, InputField>();

    private Button mEvalBtn;//评价按键
    private Button mCloseBtn;//关闭按钮

    private GroupManager mExpertList;
    private Transform mRoot;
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

    private void Awake()
    {
        InitData();
    }

    private void OnEnable()
    {
        SetViewActive(true);
    }

    private void InitData()
    {
        mExpertList = Root.transform.FindInChildren("ExpertList").GetComponent<GroupManager>();
        mEvalBtn = Root.Find("MainRoot/BtnRoot/UPLoad").GetComponent<Button>();
        mCloseBtn = Root.Find("MainRoot/BtnRoot/Cancel").GetComponent<Button>();

        mEvalBtn.onClick.AddListener(UploadEvaluation);
        mCloseBtn.onClick.AddListener(CloseUI);
    }

    private void ResetData()
    {   
        mStarUIDic.Clear();
        mCpIptDic.Clear();
    }

    private void InitUI()
    {
        // Removes the previous rows before rebuilding; the dictionaries are not cleared here.
        mExpertList.HideAllChild();

        for (int i = 0; i < ParticipantList.Count; i++)
        {
            var expert = ParticipantList[i];
            // Only experts get a row; other roles are skipped and never appear in the upload.
            if (expert.F_UserRole != DataDef.USERROLE_EXPERT)
            {
                continue;
            }
            GameObject viewGo = mExpertList.AddChildByOrder();
            viewGo.SetActive(true);
            viewGo.transform.Find("UserInfo/Name").GetComponent<Text>().text = expert.F_UserName;

            AddStarComponent(expert.F_UserUniqueCode, viewGo.transform.Find("UserInfo/StarRoot").GetComponent<Image>());
            AddIptComponent(expert.F_UserUniqueCode, viewGo.transform.Find("InputField").GetComponent<InputField>());
        }
    }

    //添加星星UI对象到字典
    private void AddStarComponent(string code, Image img)
    {
        // A duplicate code replaces the earlier widget, so only the last row for that code is
        // submitted.
        if (mStarUIDic.ContainsKey(code))
        {
            mStarUIDic[code] = img;
        }
        else
        {
            mStarUIDic.Add(code, img);
        }
    }
    //添加评论对象到字典
    private void AddIptComponent(string code, InputField ipt)
    {
        if (mCpIptDic.ContainsKey(code))
        {
            mCpIptDic[code] = ipt;
        }
        else
        {
            mCpIptDic.Add(code, ipt);
        }
    }

    /// <summary>
    /// Moves the root to the screen centre when shown and to 1.5 screen widths when hidden; act
    /// runs after the 0.3 s move.
    /// </summary>
    public void SetViewActive(bool _active, System.Action act = null)
    {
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
            // Clearing after the tween drops this session's widgets, so the next Show starts with
            // empty dictionaries.
            ResetData();
            Hide();
        });
    }

    public override void Show(object obj = null)
    {
        base.Show();
        if (obj == null)
        {
            ParticipantList = DataManager.EvaluationInfo.ParticipantList;
            RoomId = DataManager.EvaluationInfo.RoomID;
            // No file id is available on this path, so an empty string is sent.
            Fid = "";
        }
        else
        {
            var info = obj as EvaluationInfo;
            ParticipantList = info.ParticipantList;
            RoomId = info.RoomID;
            Fid = info.FID;
        }
        InitUI();
    }


    //获取评价评分
    private int GetScore(Image starUI)
    {
        // Uses the same truncation table as the single-expert dialog: 4 stars (fill 1.0 gives 5,
        // fill 0.5 gives 2) map to 10 and 3, and 0 or 1 star maps to 1.
        int score = (int)(starUI.fillAmount * 5);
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

    private string GetEvaluationJson()
    {
        List<ExpertScore> scoreList = new List<ExpertScore>();

        // JsonUtility serializes single objects, so the brackets and commas are joined by hand;
        // two experts give [{...},{...}] and none give [].
        string json = "[";
        string split = "";
        foreach (var item in mStarUIDic)
        {            
            json += split;
            ExpertScore score = new ExpertScore();
            score.expertUniqueCode = item.Key;
            // Sends the raw 0–5 star count, not the GetScore mapping.
            score.star = (int)(item.Value.fillAmount * 5);
            // The indexer needs the comment dictionary to hold the same key, which InitUI ensures
            // by registering both together.
            score.description = mCpIptDic[item.Key].text;
            json += JsonUtility.ToJson(score);
            scoreList.Add(score);
            split = ",";
        }
        json += "]";
        return json;
    }

    private List<AssistParticipant> GetEvaluationList()
    {
        // Pairs each participant code with its mapped 1–10 score, stored as a string.
        List< AssistParticipant> scoreList = new List<AssistParticipant>();        
        foreach (var item in mStarUIDic)
        {
            AssistParticipant score = new AssistParticipant();
            score.F_UserUniqueCode = item.Key;
            score.F_Score = GetScore(item.Value).ToString();
            scoreList.Add(score);
        }
        return scoreList;
    }

    private void UploadEvaluation()
    {
        // The count includes non-experts, so a list with no experts passes this check and uploads
        // [].
        if (ParticipantList.Count <= 0)
        {
            CloseUI();
            Alert.Show("协助单信息无效，评分提交失败");
            return;
        }

        if (string.IsNullOrEmpty(RoomId))
        {
            CloseUI();
            Alert.Show("协助单号无效，评分提交失败");
            return;
        }
        

        Tips.Show("评分提交中");

        // The JSON is built at call time from the current star fills and comment text.
        ServerManager.EvaluateScoreNew(RoomId, Fid, GetEvaluationJson(), (bool res, object data) =>
        {
            Tips.Hide();
            if (res)
            {//评分提交成功
                CloseUI();
                GetEvaluationList();                
                // Success only signals a refresh; no participant data is sent with the event.
                EventCenter.DispatchEvent("RefreshUIassistanceLogBase");
                Debug.Log("评分成功：" + JsonUtility.ToJson(data));
                Alert.Show("评分提交成功");
            }
            else
            {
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
