/*
 * Runs a slide-in panel that shows one device's live working values. Start finds the UI nodes,
 * maps each Group child's name to its Key/Value Text, starts polling every 2 seconds, applies the
 * PAD layout and hides the panel. SetViewActive slides Root on x and sets or clears mCurrDeviceID,
 * and SetDeviceId takes the ID from the input field. While the panel is shown and an ID is set,
 * UpDataTRData asks SYServerManager for data and writes each field into the Text whose name
 * matches. ShareTRData sends the current ID after the user confirms.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class TRDataManager : MonoBehaviour
{
    Transform Root; Transform DataGroup, InputRoot, ShareBtn;
    // Start is called before the first frame update
    void Start()
    {
        Root = transform.Find("Root");
        DataGroup = transform.Find("Root/Data/Group");
        InputRoot = transform.Find("Root/Data/InputRoot");
        ShareBtn = transform.Find("Root/UpUIRoot/Share");
        InitDataTextDic();

        InvokeRepeating("UpDataTRData", 0, 2);
        if (UserLoad.Ins.RunPaltform == Platform.PAD)
        {
            // PAD layout: half scale, canvas matching 0.5, and a 130-high top bar.
            Root.localScale = Vector3.one * 0.5f;
            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
            Root.Find("Black").gameObject.SetActive(true);

            Root.Find("UpUIRoot").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130f);
            RectTransform dataRect = Root.Find("Data").GetComponent<RectTransform>();
            // Moves the data area's top edge down 130 to sit below the top bar.
            dataRect.offsetMax = new Vector2(dataRect.offsetMax.x, -130f);

            AdjustForHorizontal();
            SetViewActive(false, 0.2f);
            //适配平板控制
            Root.gameObject.AddComponent<agora_utilities.UIElementDragger>();
        }
        else
        {
            SetViewActive(false, 0);
        }
    }

    /// <summary>
    /// Together with a non-empty mCurrDeviceID this allows polling.
    /// </summary>
    private bool ISActive;
    private void OnEnable()
    {
        InvokeRepeating("UpDataTRData", 0, 2);
    }
    private void OnDisable()
    {
        CancelInvoke("UpDataTRData");
    }
    private void Update()
    {
    }

    public void SetViewActive(bool _active)//实时工况的开启和关闭
    {
        // Shown x is Screen.width/3 on PAD and /2 elsewhere, e.g. 640 at width 1920 on PAD; hidden
        // x is twice the width.
        float devp = UserLoad.Ins.RunPaltform == Platform.PAD ? 3 : 2;
        float acpos = _active ? Screen.width / devp : Screen.width * 2f;
        Root.DOMoveX(acpos, 0.3f);
        ISActive = _active;
        if (_active)
        {
            InputRoot.gameObject.SetActive(true);
            ShareBtn.gameObject.SetActive(false);
        }
        else
        {
            // Clearing the ID stops UpDataTRData from polling.
            mCurrDeviceID = "";
        }
    }
    public void SetViewActive(bool _active, float dur, string id = "")//实时工况的开启和关闭
    {
        float devp = UserLoad.Ins.RunPaltform == Platform.PAD ? 3 : 2;
        float acpos = _active ? Screen.width / devp : Screen.width * 2f;
        Root.DOMoveX(acpos, dur);
        ISActive = _active;
        if (_active)
        {
            // With an ID the input is hidden and that device is polled; this overload leaves
            // ShareBtn as it is.
            if (id != "")
            {
                mCurrDeviceID = id;
                InputRoot.gameObject.SetActive(false);
            }
            else
            {
                InputRoot.gameObject.SetActive(true);
            }
        }
        else
        {
            mCurrDeviceID = "";
        }
    }
    public void AdjustForHorizontal()
    {
        GridLayoutGroup group = Root.Find("Data/Group").GetComponent<GridLayoutGroup>();
        // Each cell is half the screen wide; the cell height is kept.
        group.cellSize = new Vector2(Screen.width / 2f, group.cellSize.y);
        SetViewActive(false, 0);
    }
    public void SetDeviceId()
    {
        // Empty input is ignored; the ID is checked only by the server reply in UpDataTRData.
        if (InputRoot.GetComponentInChildren<InputField>().text != "")
        {
            mCurrDeviceID = InputRoot.GetComponentInChildren<InputField>().text;
            InputRoot.gameObject.SetActive(false);
            ShareBtn.gameObject.SetActive(true);
        }
    }
    private Dictionary<string, Text> mDataTextDic = new Dictionary<string, Text>();
    private void InitDataTextDic()
    {
        mDataTextDic.Clear();
        // Keys are child names; for duplicate names the first child wins. Each child needs a
        // Key/Value node with a Text.
        for (int i = 0; i < DataGroup.childCount; i++)
        {
            Transform child = DataGroup.GetChild(i);
            string key = child.gameObject.name;
            Text value = child.Find("Key/Value").GetComponent<Text>();
            if (!mDataTextDic.ContainsKey(key))
            {
                mDataTextDic.Add(key, value);
            }
        }
    }
    public void ShareTRData()
    {
        // The remote send runs only in the confirm callback.
        Global.Ins.FileTranMSrc.ShowTips("即将共享实时工况", "确定", null, delegate {
            Global.Ins.RemoteUIMan.ShowRemoteStateIcon(1);
            Global.Ins.RemoteSrc.SendShowTRData(mCurrDeviceID);
        });
    }

    private void UpDataTRData()
    {
        if (ISActive && mCurrDeviceID != "")
        {
            SYServerManager.Ins.GetRtData(mCurrDeviceID, (res) =>
            {
                // Any result other than 1 counts as a bad ID: the ID is cleared and the input
                // shown again, which stops polling.
                if (res.result != 1)
                {
                    Global.Ins.FileTranMSrc.ShowTips("设备编号无效，请重新输入");
                    mCurrDeviceID = "";
                    InputRoot.gameObject.SetActive(true);
                    ShareBtn.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("实时工况参数：" + res.data.serialno);
                    // Each key must match a Group child's name to be shown.
                    SetTRData("alarmCode1", res.data.alarmCode1.ToString());
                    SetTRData("alarmCode2", res.data.alarmCode2.ToString());
                    SetTRData("alarmCode3", res.data.alarmCode3.ToString());
                    SetTRData("alarmCode4", res.data.alarmCode4.ToString());
                    SetTRData("alarmCode5", res.data.alarmCode5.ToString());
                    SetTRData("alarmCodeBits", res.data.alarmCodeBits.ToString());
                    SetTRData("auxiliaryPumpPressure", res.data.auxiliaryPumpPressure.ToString());
                    SetTRData("batteryVoltage", res.data.batteryVoltage.ToString());
                    SetTRData("coolingWaterTemperature", res.data.coolingWaterTemperature.ToString());
                    SetTRData("currentSystemTime", res.data.currentSystemTime.ToString());
                    SetTRData("drillDownDepth", res.data.drillDownDepth.ToString());
                    SetTRData("drillingDepth", res.data.drillingDepth.ToString());
                    SetTRData("engineSpeed", res.data.engineSpeed.ToString());
                    SetTRData("errorCodeBits", res.data.errorCodeBits.ToString());
                    SetTRData("errorDealState", res.data.errorDealState.ToString());
                    SetTRData("fuelFlow", res.data.fuelFlow.ToString());
                    SetTRData("fuelLevel", res.data.fuelLevel.ToString());
                    SetTRData("gear", res.data.gear.ToString());
                    SetTRData("hydraulicOilTemperature", res.data.hydraulicOilTemperature.ToString());
                    SetTRData("instantFuelConsumption", res.data.instantFuelConsumption.ToString());
                    SetTRData("latitude", res.data.latitude.ToString());
                    SetTRData("lockLevel", res.data.lockLevel.ToString());
                    SetTRData("lockTimeLeft", res.data.lockTimeLeft.ToString());
                    SetTRData("longitude", res.data.longitude.ToString());
                    SetTRData("mainHoistSpeed", res.data.mainHoistSpeed.ToString());
                    SetTRData("mainRollTension", res.data.mainRollTension.ToString());
                    SetTRData("onlineState", res.data.onlineState.ToString());
                    SetTRData("powerHeadSpeed", res.data.powerHeadSpeed.ToString());
                    SetTRData("powerHeadSpeed1", res.data.powerHeadSpeed1.ToString());
                    SetTRData("pressurizedPressureMonitor", res.data.pressurizedPressureMonitor.ToString());
                    SetTRData("receiveTime", res.data.receiveTime.ToString());
                    SetTRData("satellitesCount", res.data.satellitesCount.ToString());
                    SetTRData("serialno", res.data.serialno.ToString());
                    SetTRData("signalQuality", res.data.signalQuality.ToString());
                    SetTRData("sysErrorCode", res.data.sysErrorCode.ToString());
                    SetTRData("totalWorktime", res.data.totalWorktime.ToString());
                    SetTRData("wordAlarmCode", res.data.wordAlarmCode.ToString());
                    SetTRData("worktime", res.data.worktime.ToString());
                }
            });
        }
    }

    private void SetTRData(string key, string value)
    {
        // Keys with no matching child are skipped.
        if (mDataTextDic.ContainsKey(key))
        {
            mDataTextDic[key].text = value;
        }
    }

    /// <summary>
    /// An empty string means no device is selected.
    /// </summary>
    private string mCurrDeviceID = "";
}
