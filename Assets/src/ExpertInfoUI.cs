/*
 * Fills an expert detail panel from a UserInfo and a slash-separated expertise string, binds the
 * call button to the given action, and slides the panel in.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExpertInfoUI : MonoBehaviour
{
    private Transform mRoot;
    Transform Root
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
    void Start()
    {
        
    }
    public void InitExpertInfo(UserInfo info,string areasInfo, Action btnEvent)
    {
        var Root = this.Root.Find("MainRoot");
        Root.Find("UpInfo/Account").GetComponent<Text>().text = info.F_UserName;
        // Stars map onto a 0–1 fill; 3 stars gives 0.6.
        Root.Find("UpInfo/StarRoot").GetComponent<Image>().fillAmount = (float)info.F_UserStar / 5;
        Root.Find("Info/Group/F_UserSkillLevel/Value").GetComponent<Text>().text = info.F_UserSkillLevel;
        Root.Find("Info/Group/F_UserDepartment/Value").GetComponent<Text>().text = info.F_UserDepartment;

        // The parts are areas, products and product types in that order; "a/b" shows "a" and "b",
        // and the third field gets the fixed placeholder text.
        var infoA = areasInfo.Split('/');
        if (infoA.Length > 0)
        {
            Root.Find("Info/Group/ExpertiseAreas/Value").GetComponent<Text>().text = infoA[0];
        }
        else
        {
            Root.Find("Info/Group/ExpertiseAreas/Value").GetComponent<Text>().text = "无";
        }
        if (infoA.Length > 1)
        {
            Root.Find("Info/Group/ExpertiseProducts/Value").GetComponent<Text>().text = infoA[1];
        }
        else
        {
            Root.Find("Info/Group/ExpertiseProducts/Value").GetComponent<Text>().text = "无";
        }
        if (infoA.Length > 2)
        {
            Root.Find("Info/Group/ExpertiseProductTypes/Value").GetComponent<Text>().text = infoA[2];
        }
        else
        {
            Root.Find("Info/Group/ExpertiseProductTypes/Value").GetComponent<Text>().text = "无";
        }
        var btn = Root.Find("CallBtn").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        // Old listeners are removed first, so only the latest btnEvent runs on click.
        btn.onClick.AddListener(btnEvent.Invoke);
        SetViewActive(true);
    }
    public void SetViewActive(bool _active)
    {
        // Same slide as the other panels: mid-screen when shown, one and a half widths right when
        // hidden.
        var x = _active ? Screen.width / 2 : Screen.width * 1.5f;
        Root.DOMoveX(x, 0.3f);
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
