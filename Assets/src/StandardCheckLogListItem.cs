/*
 * Turns one stored inspection result into a list row: header texts plus a nested list of step
 * rows. The step rows come from three pipe-separated fields that InitStepInfo splits and matches
 * up by position.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Per-step display data; a missing entry keeps the default empty URL and normal status.
/// </summary>
internal class StandardCheckStepInfo
{
    public string ImgUrl = "";
    public  string Intro;
    public  bool Normal = true;
}

public class StandardCheckLogListItem : UIListItemRenderer
{
    private Text _textCheckCode;
    private Text _textCheckName;
    private Text _textCheckDeviceNo;
    private Text _textCheckTime;

    private UIList _listStep;

    private void Awake()
    {
        _textCheckCode = TransformEx.FindInChildren(transform, "TextCheckCode").GetComponent<Text>();
        _textCheckName = TransformEx.FindInChildren(transform, "TextCheckName").GetComponent<Text>();
        _textCheckDeviceNo = TransformEx.FindInChildren(transform, "TextCheckDeviceNo").GetComponent<Text>();
        _textCheckTime = TransformEx.FindInChildren(transform, "TextCheckTime").GetComponent<Text>();

        _listStep = TransformEx.FindInChildren(transform, "ListStep").gameObject.AddComponent<UIList>();

    }

    public override void SetData(object data)
    {
        base.SetData(data);

        StandardCheckResultEntity info= data as StandardCheckResultEntity;
        _textCheckCode.text = info.F_CheckCode;
        _textCheckName.text = info.F_CheckName;
        _textCheckDeviceNo.text = info.F_CheckDeviceNo;
        _textCheckTime.text = info.F_CheckTime.ToString();

       // The nested list makes one StandardCheckLogListImgItem for each element InitStepInfo
       // returns.
       _listStep.SetData<StandardCheckLogListImgItem>(InitStepInfo(info));
    }


    /// <summary>
    /// The number of steps is set by the exception-reason field, and the path and status arrays are
    /// read at the same index when they are long enough. For example, reasons "a|b|c" with paths
    /// "x.jpg|y.jpg" give three steps, and the third keeps ImgUrl "". An empty reasons string still
    /// splits into one element and so one step.
    /// </summary>
    private List<StandardCheckStepInfo> InitStepInfo(StandardCheckResultEntity info)
    {
        string[] imgs = info.F_StepImagePaths.Split('|');
        string[] sts = info.F_StepStatus.Split('|');
        string[] reses = info.F_StepExceptionReasons.Split('|');


         List<StandardCheckStepInfo> l=new List<StandardCheckStepInfo>();
        for (int i = 0; i < reses.Length; i++)
        {
            StandardCheckStepInfo it=new StandardCheckStepInfo();
            if (i < imgs.Length)
            {
                // Stored paths may use backslashes; they are turned into forward slashes and
                // prefixed with the server address to make a URL.
                it.ImgUrl=ServerManager.HttpDN+imgs[i].Replace('\\','/');
            }
            if(i<sts.Length)
            {
                // A step counts as normal only on an exact match with the literal that
                // UIStandardCheck_Check.ClkBtnUpload writes for a normal step; any other value
                // shows the exception badge.
                it.Normal=sts[i]=="正常";
            }
            if(i<reses.Length)
            {
                it.Intro=reses[i];
            }
            l.Add(it);
        }

        return l;
    }
}
