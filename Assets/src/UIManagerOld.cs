/*
 * Scene singleton that runs lists of actions registered per ButtonName and shows tip and dialog
 * popups. Start instantiates the TipsCanvas prefab from Resources, keeps it across scenes, and
 * collapses its Tips, TipsB1, TipsB2 and DownTips children to zero scale. The show methods then
 * scale a popup up with DOTween and back down when done. The one-button and two-button dialogs
 * clone their template on each call, so several can be open at once, and each clone destroys
 * itself after a button press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;


public class UIManagerOld : MonoBehaviour
{
    static UIManagerOld mUIman;
    public static UIManagerOld Ins { get { return mUIman; } }

    public Dictionary<ButtonName, List<Action>> BtnEventDic = new Dictionary<ButtonName, List<Action>>();

    public Transform mTips;
    private Transform mTipsB1;
    private Transform mTipsB2;
    private Transform mDownTips;
    private GameObject mBlack;

    private void Awake()
    {
        // Only the first instance becomes Ins. Later instances still work but cannot be reached
        // through it.
        if (mUIman == null)
        {
            mUIman = this;
        }
    }

    /// <summary>
    /// 添加按钮的事件，并初始化了按钮
    /// </summary>
    public void AddBtnEvent(ButtonName name, Action act)
    {
        if (!BtnEventDic.ContainsKey(name))
        {
            BtnEventDic.Add(name, new List<Action>());
        }
        // A new or empty list gets BeforeBtnEvent first, so it always runs before the actions
        // added for that button.
        if (BtnEventDic[name].Count == 0)
        {
            BtnEventDic[name].Add(BeforeBtnEvent);
        }
        BtnEventDic[name].Add(act);
    }

    /// <summary>
    /// Runs the actions in the order they were added. A name with nothing registered does nothing.
    /// </summary>
    public void DoBtnEvent(ButtonName name)
    {
        if (BtnEventDic.ContainsKey(name))
        {
            foreach (Action item in BtnEventDic[name])
            {
                item();
            }
        }
    }

    void BeforeBtnEvent()
    {

    }

    void Start()
    {
        InitTips();
    }

    private void InitTips()
    {
        // Skipped when mTips is assigned in the inspector. In that case the template and
        // bottom-tip fields stay null, and the dialog and bottom-tip methods return early.
        if (mTips == null)
        {
            GameObject tipsCanvas = Instantiate(Resources.Load<GameObject>("UI/TipsCanvas"));
            DontDestroyOnLoad(tipsCanvas);
            mTips = tipsCanvas.transform.Find("Tips");
            mTips.localScale = Vector3.zero;
            mBlack = tipsCanvas.transform.Find("Black").gameObject;
            mBlack.SetActive(false);

            mTipsB1 = tipsCanvas.transform.Find("TipsB1");
            mTipsB1.localScale = Vector3.zero;

            mTipsB2 = tipsCanvas.transform.Find("TipsB2");
            mTipsB2.localScale = Vector3.zero;

            mDownTips = tipsCanvas.transform.Find("DownTips");
            mDownTips.localScale = Vector3.zero;
        }
    }

    public void ShowTips(string str, float daly = 3)
    {
        Debug.Log("ShowTips" + str);
        StartCoroutine(ShowTipsIE(str, daly));
    }

    IEnumerator ShowTipsIE(string str, float daly)
    {
        if (mTips == null)
        {
            yield break;
        }
        if (str == null || str == "")
        {
            yield break;
        }
        mBlack.SetActive(true);
        mTips.gameObject.SetActive(true);
        mTips.Find("Text").GetComponent<Text>().text = str;
        mTips.DOScale(Vector3.one, 0.3f);
        // A daly of zero or less leaves the tip and the dark backdrop on screen. Otherwise, after
        // daly seconds the tip shrinks over 0.1 s, and the backdrop hides when that tween
        // completes.
        if (daly <= 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(daly);
        mTips.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
        {
            mBlack.SetActive(false);
        });
    }

    public void ShowDTips(string str, float daly = 3)
    {
        StartCoroutine(ShowDTipsIE(str, daly));
    }

    IEnumerator ShowDTipsIE(string str, float daly)
    {
        if (mDownTips == null)
        {
            yield break;
        }
        if (str == null || str == "")
        {
            yield break;
        }
        mDownTips.gameObject.SetActive(true);
        mDownTips.Find("Text").GetComponent<Text>().text = str;
        mDownTips.DOScale(Vector3.one, 0.3f);
        yield return new WaitForSeconds(daly);
        // The bottom tip has no backdrop and stays active at zero scale after shrinking, ready for
        // the next call.
        mDownTips.DOScale(Vector3.zero, 0.1f);
    }

    public Text ShowBtnTips(string str, Action doAct, string name = "确定")
    {
        if (mTipsB1 == null)
        {
            Debug.Log("无法显示对话框");
            return null;
        }
        // Clones the hidden template under the same parent, leaving the template itself at zero
        // scale for reuse.
        Transform tips = Instantiate(mTipsB1.gameObject).transform;
        tips.parent = mTipsB1.parent;
        tips.gameObject.SetActive(true);
        tips.localPosition = Vector3.zero;
        tips.DOScale(Vector3.one, 0.3f);

        tips.Find("Text").GetComponent<Text>().text = str;

        tips.Find("Btn/Text").GetComponent<Text>().text = name;
        tips.Find("Btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (doAct != null)
            {
                doAct();
            }
            // doAct runs before the dialog shrinks. The clone is destroyed 0.2 s after the 0.1 s
            // shrink ends.
            tips.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
            {
                Destroy(tips.gameObject, 0.2f);
            });
        });
        // Returns the clone's message Text, so the caller can change the message while the dialog
        // is open.
        return tips.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// Btn1 is cancel (cancelText) and Btn2 is confirm (confirmText). doAct must not be null,
    /// because it is called without a check.
    /// </summary>
    public void ShowChoiceTips(string str, string confirmText, Action doAct, string cancelText = "取消", Action cancel = null)
    {
        if (mTipsB2 == null)
        {
            Debug.Log("无法显示对话框");
            return;
        }
        // Same cloning and closing as ShowBtnTips, using the two-button template; either button
        // closes the dialog.
        Transform tips = Instantiate(mTipsB2.gameObject).transform;
        tips.parent = mTipsB2.parent;
        tips.gameObject.SetActive(true);
        tips.localPosition = Vector3.zero;
        tips.DOScale(Vector3.one, 0.3f);

        tips.Find("Text").GetComponent<Text>().text = str;

        tips.Find("Btn1/Text").GetComponent<Text>().text = cancelText;
        tips.Find("Btn1").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (cancel != null)
            {
                cancel();
            }
            tips.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
            {
                Destroy(tips.gameObject, 0.2f);
            });
        });

        tips.Find("Btn2/Text").GetComponent<Text>().text = confirmText;
        tips.Find("Btn2").GetComponent<Button>().onClick.AddListener(() =>
        {
            doAct();
            tips.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
            {
                Destroy(tips.gameObject, 0.2f);
            });
        });
    }
}
