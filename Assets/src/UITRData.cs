/*
 * Polls real-time data for one device id every two seconds. It writes each field of the returned
 * RTDataDTO into the Text under the Root/Data/Group child with that field's name. The id comes
 * from the input field through Start, from Show's argument, or from SetViewActive's id. An empty
 * id or a false ISActive makes each poll do nothing, and a failed fetch clears the id and reopens
 * the input. The panel is shown and hidden by sliding Root horizontally with DOTween, and Share
 * sends the current id through AgoraStreamMsg after confirmation.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using agora_utilities;

public class UITRData : UIBase {

    //窗口名称
    public const string NAME = "UITRData";

    private Transform Root;

    private Transform DataGroup;

    private Transform InputRoot;

    private Button ShareBtn;

    private Button StartBtn;

    private Button CloseUIBtn;

    /// <summary>
    /// Maps each DataGroup child's name to its Key/Value Text; filled by InitDataTextDic.
    /// </summary>
    private Dictionary<string, Text> mDataTextDic = new Dictionary<string, Text>();

    /// <summary>
    /// Gates polling; set by SetViewActive and cleared on disable.
    /// </summary>
    private bool ISActive;

    /// <summary>
    /// An empty string means no device is chosen, and polling skips.
    /// </summary>
    private string mCurrDeviceID = "";

    private void Awake()
    {
        Root = transform.Find("Root");
        DataGroup = transform.Find("Root/Data/Group");
        InputRoot = transform.Find("Root/Data/InputRoot");

        ShareBtn = transform.Find("Root/UpUIRoot/Share").GetComponent<Button>();
        StartBtn = transform.Find("Root/Data/InputRoot/DRoot/BtnRoot/Start").GetComponent<Button>();
        CloseUIBtn = transform.Find("Root/UpUIRoot/Close").GetComponent<Button>();

        ShareBtn.onClick.AddListener(ShareTRData);
        StartBtn.onClick.AddListener(StartShowTRData);
        CloseUIBtn.onClick.AddListener(CloseUI);

        // Needs DataGroup, which is looked up above.
        InitDataTextDic();

        //每两秒更新一次实时数据
        InvokeRepeating("UpDataTRData", 0f, 2f);

        if (DataManager.runPlatform == Platform.PHONE || RoomUserManager.viewType == ViewType.Horizontal)
        {
            if (DataManager.runPlatform == Platform.PHONE)
            {
                // On phones Root is shown at half scale and can be dragged.
                Root.localScale = Vector3.one * 0.5f;
                Root.gameObject.AddComponent<UIElementDragger>();
            }
            this.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
            Root.Find("Black").gameObject.SetActive(true);
            // A 130-unit header, with the data area's top offset by the same 130, so the data
            // starts just below the header.
            Root.Find("UpUIRoot").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130);

            RectTransform rectDate = Root.Find("Data").GetComponent<RectTransform>();
            rectDate.offsetMax = new Vector2(rectDate.offsetMax.x, -130);

            AdjustForHorizontal();

            // In this layout the panel starts off-screen to the right.
            SetViewActive(false, 0.2f, "");
        }
    }

    private void OnEnable()
    {
        // Each enable slides the panel in and brings back the device-id input.
        SetViewActive(true);
        InvokeRepeating("UpDataTRData", 0f, 2f);
    }

    private void OnDisable()
    {
        ISActive = false;
        CancelInvoke("UpDataTRData");
        // Disabling stops the poll and destroys the whole window object.
        Destroy(gameObject);
    }

    private void StartShowTRData()
    {
        // Succeeds only when the input is non-empty. Success hides the input and offers Share.
        if (SetDeviceId())
        {
            InputRoot.gameObject.SetActive(false);
            ShareBtn.gameObject.SetActive(true);
        }
        else
        {
            Alert.Show("设备编号不能为空");
        }
    }

    private void CloseUI()
    {
        Hide();
    }

    public void SetViewActive(bool _active)
    {
        // Active target X is Screen.width / 3 on phones and / 2 elsewhere; inactive is 2 ×
        // Screen.width, which is off-screen to the right. For a 1080-wide phone the target is 360.
        float widthOffset = (DataManager.runPlatform == Platform.PHONE ? 3 : 2);

        var tagetX = _active ? Screen.width / widthOffset : Screen.width * 2;

        Root.DOMoveX(tagetX, 0.3f);

        ISActive = _active;

        if (_active)
        {
            InputRoot.gameObject.SetActive(true);
            ShareBtn.gameObject.SetActive(false);
        }
        else
        {
            // Hiding forgets the device, so polling stops.
            mCurrDeviceID = "";
        }
    }

    /// <summary>
    /// Lets callers set the slide duration. A non-empty id selects that device and skips the input,
    /// while an empty id shows the input. Unlike the other overload, it never touches ShareBtn.
    /// </summary>
    public void SetViewActive(bool _active,float dur,string id="")
    {
        float widthOffset = (DataManager.runPlatform == Platform.PHONE ? 3 : 2);
        
        var tagetX = _active ? Screen.width / widthOffset : Screen.width * 2;

        Root.DOMoveX(tagetX, dur);

        ISActive = _active;

        if (_active)
        {
            if (id!="")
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
        GridLayoutGroup gridLayout = Root.Find("Data/Group").GetComponent<GridLayoutGroup>();
        // Each grid cell becomes half the screen width and keeps its height.
        gridLayout.cellSize = new Vector2(Screen.width / 2f, gridLayout.cellSize.y);

        SetViewActive(false, 0, "");
    }

    /// <summary>
    /// 设置数据Id
    /// </summary>
    public bool SetDeviceId()
    {

        // Only an empty string is rejected; whitespace is accepted as an id.
        if (InputRoot.GetComponentInChildren<InputField>().text != "")
        {
            mCurrDeviceID = InputRoot.GetComponentInChildren<InputField>().text;
            
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 初始化个值Dictionary
    /// </summary>
    private void InitDataTextDic()
    {
        mDataTextDic.Clear();
        
        for (int i = 0; i < DataGroup.childCount; i++)
        {
            Transform target = DataGroup.GetChild(i);
            string key = target.gameObject.name;
            Text value = target.Find("Key/Value").GetComponent<Text>();

            // With duplicate child names the first child wins.
            if (!mDataTextDic.ContainsKey(key))
            {
                mDataTextDic.Add(key, value);
            }
        }
    }

    /// <summary>
    /// 共享实时数据
    /// </summary>
    public void ShareTRData()
    {
        // Sent only if the user confirms, using the id held at that moment.
        var confirmAction = new Action<object>((obj) =>
        {
            AgoraStreamMsg.GetInstance().SendShowTRData(mCurrDeviceID);
        });
        
        Confirm.Show("即将共享实时工况", confirmAction, null, null, "发送", "取消");
    }

    /// <summary>
    /// 更新实时数据
    /// </summary>
    private void UpDataTRData()
    {
        if (!ISActive || mCurrDeviceID == "")
        {
            return;
        }

        // A false result is treated as an unknown device id: the id is cleared and the input is
        // shown again.
        JalvoriaServerManager.GetRtData(mCurrDeviceID, (res, data) =>
        {
            if (!res)
            {
                //此设备编号不存在
                Alert.Show("设备编号无效，请重新输入");
                mCurrDeviceID = "";
                InputRoot.gameObject.SetActive(true);
                ShareBtn.gameObject.SetActive(false);
            }
            else
            {
                RTDataDTO dto = data as RTDataDTO;

                // Keys with no matching child under DataGroup are ignored by SetTRData.
                SetTRData("alarmCode1", dto.alarmCode1.ToString());
                SetTRData("alarmCode2", dto.alarmCode2.ToString());
                SetTRData("alarmCode3", dto.alarmCode3.ToString());
                SetTRData("alarmCode4", dto.alarmCode4.ToString());
                SetTRData("alarmCode5", dto.alarmCode5.ToString());
                SetTRData("alarmCodeBits", dto.alarmCodeBits.ToString());
                SetTRData("auxiliaryPumpPressure", dto.auxiliaryPumpPressure.ToString());
                SetTRData("batteryVoltage", dto.batteryVoltage.ToString());
                SetTRData("coolingWaterTemperature", dto.coolingWaterTemperature.ToString());
                SetTRData("currentSystemTime", dto.currentSystemTime.ToString());
                SetTRData("drillDownDepth", dto.drillDownDepth.ToString());
                SetTRData("drillingDepth", dto.drillingDepth.ToString());
                SetTRData("engineSpeed", dto.engineSpeed.ToString());
                SetTRData("errorCodeBits", dto.errorCodeBits.ToString());
                SetTRData("errorDealState", dto.errorDealState.ToString());
                SetTRData("fuelFlow", dto.fuelFlow.ToString());
                SetTRData("fuelLevel", dto.fuelLevel.ToString());
                SetTRData("gear", dto.gear.ToString());
                SetTRData("hydraulicOilTemperature", dto.hydraulicOilTemperature.ToString());
                SetTRData("instantFuelConsumption", dto.instantFuelConsumption.ToString());
                SetTRData("latitude", dto.latitude.ToString());
                SetTRData("lockLevel", dto.lockLevel.ToString());
                SetTRData("lockTimeLeft", dto.lockTimeLeft.ToString());
                SetTRData("longitude", dto.longitude.ToString());
                SetTRData("mainHoistSpeed", dto.mainHoistSpeed.ToString());
                SetTRData("mainRollTension", dto.mainRollTension.ToString());
                SetTRData("onlineState", dto.onlineState.ToString());
                SetTRData("powerHeadSpeed", dto.powerHeadSpeed.ToString());
                SetTRData("powerHeadSpeed1",dto.powerHeadSpeed1.ToString());
                SetTRData("pressurizedPressureMonitor", dto.pressurizedPressureMonitor.ToString());
                SetTRData("receiveTime", dto.receiveTime.ToString());
                SetTRData("satellitesCount", dto.satellitesCount.ToString());
                SetTRData("serialno", dto.serialno.ToString());
                SetTRData("signalQuality", dto.signalQuality.ToString());
                SetTRData("sysErrorCode", dto.sysErrorCode.ToString());
                SetTRData("totalWorktime", dto.totalWorktime.ToString());
                SetTRData("wordAlarmCode", dto.wordAlarmCode.ToString());
                SetTRData("worktime", dto.worktime.ToString());
            }
        });
    }

    /// <summary>
    /// 设置实时数据值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    private void SetTRData(string key, string value)
    {
        if (mDataTextDic.ContainsKey(key))
        {
            mDataTextDic[key].text = value;
        }
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        // A device id passed in skips the input and shows Share at once.
        if (obj !=null)
        {
            mCurrDeviceID = obj as string;
            InputRoot.gameObject.SetActive(false);
            ShareBtn.gameObject.SetActive(true);                      
        }
    }

}
