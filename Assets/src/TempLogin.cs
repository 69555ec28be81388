/*
 * Test login picker: the selected Dropdown index chooses a preset refresh token from mTokenList on
 * phones or mTokenListPC otherwise, stores it on SYServerManager, records the index plus one as
 * SYLoadManager.UserTestId and starts login. The object hides itself when
 * SYLoadManager.Ins.LoginOnStart is set. The recording methods pass channel and uid on to
 * ServerMessManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TempLogin : MonoBehaviour
{
    //在应用市场没有条件录制的
    List<string> mTokenList = new List<string>()
    {
        /*1で */"<TEST_REFRESH_TOKEN_1>", // 首页
        /*3で */"<TEST_REFRESH_TOKEN_2>", // 指标错误
        /*4で */"<TEST_REFRESH_TOKEN_2>", // 物联网主板没有上线；设备所属企业合同已过期；您不属于本体销售项目管理的客户
        "<TEST_REFRESH_TOKEN_2>", // 物联网主板没有上线；设备所属企业合同已过期；您不属于本体销售项目管理的客户
        /*5で */"<TEST_REFRESH_TOKEN_2>", // 车辆未进入本企业系统
        /*6で */"<TEST_REFRESH_TOKEN_2>", // 功能超限
        /*7で */"<TEST_REFRESH_TOKEN_3>", // 无查看权限
        /*8で */"<TEST_REFRESH_TOKEN_4>", // KOF客户
        /*9で */"<TEST_REFRESH_TOKEN_4>", // 非本体客户
    };

    //在应用市场有条件录制的
    List<string> mTokenListPC = new List<string>()
    {
        "<TEST_REFRESH_TOKEN_1>", // 首页
        "<TEST_REFRESH_TOKEN_2>", // 首页
        "<TEST_REFRESH_TOKEN_2>", // 指标错误
        "<TEST_REFRESH_TOKEN_2>", // 物联网主板没有上线；设备所属企业合同已过期；您不属于本体销售项目管理的客户
        "<TEST_REFRESH_TOKEN_2>", // 物联网主板没有上线；设备所属企业合同已过期；您不属于本体销售项目管理的客户
        "<TEST_REFRESH_TOKEN_2>", // 车辆未进入本企业系统
        "<TEST_REFRESH_TOKEN_2>", // 功能超限
        "<TEST_REFRESH_TOKEN_4>", // 无查看权限
        "<TEST_REFRESH_TOKEN_4>", // KOF客户
    };

    Dropdown mDropdown;
    private void Start()
    {
        if (SYLoadManager.Ins.LoginOnStart)
        {
            // SetActive(false) does not end this Start call, so mDropdown is still assigned on the
            // next line.
            gameObject.SetActive(false);
        }
        mDropdown = transform.GetComponent<Dropdown>();
    }

    public void LoginEvent()
    {
        // mDropdown.value indexes the list directly; both lists hold nine entries, so the Dropdown
        // must offer no more than nine options. Example: value 2 picks the third entry and sets
        // UserTestId to 3.
        SYServerManager.Ins.RefreshToken = SYLoadManager.Ins.RunPaltform == Platform.PHONE ? mTokenList[mDropdown.value] : mTokenListPC[mDropdown.value];
        SYLoadManager.UserTestId = mDropdown.value + 1;
        SYLoadManager.Ins.LoginEvent();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public string channel = "";//频道号
    public string uid = "";//uid为0或空值,代表由系统自动分配随机Uid

    //初始化录制功能
    public void InitRecording()
    {
        Debug.Log("获取录制资源");
        ServerMessManager.Ins.GetVideoResourceId(channel, null);

    }

    //开始录制
    public void StartRecording()
    {
        Debug.Log("开始录制");
        ServerMessManager.Ins.StartRecording(channel, uid);
    }

    //查询录制
    public void CheckRecording()
    {
        Debug.Log("查询录制状态");

        ServerMessManager.Ins.CheckRecordQuery();
    }

    //停止录制
    public void StopRecording()
    {
        Debug.Log("停止录制");

        ServerMessManager.Ins.StopRecording(channel);
    }
}
