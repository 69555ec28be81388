/*
 * Serializable data holders for an inspection flow: InspectionInfo keeps a device's step count and
 * current step, its check ids, and per-step text, sprites, textures and InspStepInfo entries,
 * while two small classes wrap lists of StandardCheckStep and StandardCheck.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

[System.Serializable]
public class InspStepInfo
{
    public int StateId = 1;
    public string Introduce = "";
}
[System.Serializable]
public class InspectionInfo
{
    /// <summary>
    /// Both counters are unsigned, so they cannot be negative.
    /// </summary>
    public uint StepCount;
    public uint CurrStep;
    public Sprite Icon;
    public string DeviceID = "";
    //查验流程序号
    public string F_Id = "";
    //检查批号
    public string F_CheckSerialNo = "";
    public string checkCode = "";
    public string Title = "";
    public string IconUrl = "";
    public List<string> Introduces = new List<string>();
    public List<Sprite> Sprites = new List<Sprite>();
    public List<InspStepInfo> StepInfo = new List<InspStepInfo>();
    public List<Texture2D> TexList = new List<Texture2D>();
}

internal class StandardCheckStepList
{
    public List<StandardCheckStep> list = new List<StandardCheckStep>();
}
internal class StandardCheckList
{
    public List<StandardCheck> list = new List<StandardCheck>();
}
