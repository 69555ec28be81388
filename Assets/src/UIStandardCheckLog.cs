/*
 * Shows the list of past inspection records, asking the server for them on every Show. The list
 * stays hidden until the reply arrives. An empty result shows the no-records label, and a failed
 * request only logs an error.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStandardCheckLog : UIBase
{
    public const string NAME = "UIStandardCheckLog";
    private Button _btnClose;

    private UIList _list;

    private Text _textNoData;

    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _list=TransformEx.FindInChildren(transform, "List").gameObject.AddComponent<UIList>();


        _textNoData=TransformEx.FindInChildren(transform,"TextNoData").GetComponent<Text>();
        _textNoData.text="-无记录-";

        _textNoData.gameObject.SetActive(false)	;
    }

    private void ClkBtnClose()
    {
        Hide();
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        // Hidden so the rows from an earlier opening are not shown while the new request is
        // pending.
        _list.gameObject.SetActive(false);
        ServerManager.GetStandardCheckInfo(HandlerData);
    }

    private void HandlerData(bool succ, object obj)
    {
        if (succ)
        {
            // The list is shown again even when empty, so the no-data label stands alone in the
            // window.
            _list.gameObject.SetActive(true);
            List<StandardCheckResultEntity> results = obj as List<StandardCheckResultEntity>;

            if (results.Count <= 0)
            {
                _textNoData.gameObject.SetActive(true);
            }
            else
            {
                _textNoData.gameObject.SetActive(false);
            }
            
            // Each entity becomes a StandardCheckLogListItem row.
            _list.SetData<StandardCheckLogListItem>(results);

        }
        else
        {
            Debug.LogError("获取标准化检查日志错误" + obj);
        }
    }
}
