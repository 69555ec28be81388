/*
 * Translates fixed UI strings between Chinese and English using one table of "Chinese:English"
 * pairs. InitLangDic splits each pair into a Chinese-to-English dictionary and a reverse
 * English-to-Chinese one. GetLangText then picks a dictionary from the current UserLoad.mLangType
 * and maps the given text to the other language. InitLangDic must run first; until then both
 * dictionaries are empty and GetLangText returns its input unchanged.
 */
using System.Collections.Generic;
using Rokid.UXR.Service;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager
{
    /// <summary>
    /// GetLangText compares UserLoad.mLangType with these values to choose the direction of
    /// translation.
    /// </summary>
    public enum Language
    {
        ENGLISH,
        CHANESE,
    }

    /// <summary>
    /// Keyed by the Chinese half of each pair, so LangDic["登录"] is "Login".
    /// </summary>
    public Dictionary<string, string> LangDic = new Dictionary<string, string>();
    /// <summary>
    /// The reverse map, keyed by the English half, so LangDic1["Login"] is "登录".
    /// </summary>
    public Dictionary<string, string> LangDic1 = new Dictionary<string, string>();

    /// <summary>
    /// Each entry holds exactly one ':' that separates the Chinese text from its English text.
    /// Entries with no ':' or with more than one are ignored by InitLangDic.
    /// </summary>
    string[] LanguageArray = {
            "中:En",
            "用户名:Account",
            "密码:Password",
            "登录:Login",
            "关闭:Close",
            "登录异常:Login exception",
            "登录超时，请重新登录:Login timeout, please login again",
            "呼叫中:Call waiting",
            "专家:Expert",
            "呼叫:Call",
            "快速呼叫:Fast call",
            "正在呼叫您:Calling you",
            "呼叫远程专家:Call remote expert",
            "AR远程协同系统:AR Remote Guide",
            "输入专家名称:Enter the name of the expert",
            "画笔:Brush",
            "箭头:Arrow",
            "顺序:Number",
            "旋转:Rotate",
            "文件:File",
            "本地:Local",
            "云端:Server",
            "模型:Model",
            "对错:Judge",
            "静态标注:Frozen screen",
            "顺时针\n90°:+90",
            "顺时针\n180°:+180",
            "顺时针\n360°:+360",
            "逆时针\n90°:-90",
            "逆时针\n180°:-180",
            "逆时针\n360°:-360",
            "颜色:Color",
            "粗细:Size",
            "撤回:Revoke",
            "清空:Clear",
            "完成:Finish",
            "取消:Cancel",
            "查看:Show",
            "发送:Send",
            "确定:Confirm",
            "模型列表:Model List",
            "即将要发送模型:About to send model",
            "即将要发送图片:About to send image",
            "收到新的模型，是否要查看展示:New model received, do you want to show",
    "收到新的的图片:New picture received",
    "将要切换为:Will switch to",
    "模式:mode",
    "空间:'AR'",
    "屏幕:'Screen'",
    "已切换至空间标注模式:Switched to AR marker mode",
    "已切换至激光笔模式:Switched to laser pointer mode",
    "切换为激光笔模式将丢失当前的所有3D标注，是否切换？:Switching to laser pointer mode will lose all current 3D annotations. Do you want to switch?",
    "对方请求切换为空间标注模式，是否同意切换？:The other party requested to switch to spatial marker mode. Do you agree to switch?",
    "对方请求切换为激光笔模式，当前所有3D标注将丢失，是否同意切换？:The other party requested to switch to laser pointer mode, all current 3D annotations will be lost, do you agree to switch?",
    "模式切换请求已发出，请等待对方响应:Mode switch request has been sent, please wait for the response",
    "是否清除屏幕中的所有标注:Whether to clear all marks in the screen",
    "已将标注截屏发送给对方:Annotated screenshots have been sent to the other party",

    "对方已切换至空间标注模式:The other party has switched to spatial marker mode",
    "对方已切换至激光笔模式:The other party has switched to laser pointer mode",
    "对方当前为空间标记模式:The other party is currently in spatial marker mode",
    "对方当前为激光笔模式:The other party is currently in laser pointer mode",
    "已切换至静态标注模式:Switched to frozen screen mode"
    };

    public void InitLangDic()
    {
        foreach (var item in LanguageArray)
        {
            var kv = item.Split(':');//0:中  1:En
            if (kv.Length == 2)
            {

                // If a key repeats, the first pair wins and later ones are skipped rather than
                // making Add throw.
                if (!LangDic.ContainsKey(kv[0]))
                {
                    LangDic.Add(kv[0], kv[1]);
                }

                if (!LangDic1.ContainsKey(kv[1]))
                {
                    LangDic1.Add(kv[1], kv[0]);
                }
            }
        }
    }
    public string GetLangText(string _str)
    {
        // With English selected, Chinese text is translated, so "登录" returns "Login". English text
        // is not found in LangDic, so it falls through unchanged.
        if (LangDic.ContainsKey(_str) && UserLoad.mLangType == Language.ENGLISH)
        {
            return LangDic[_str];
        }
        if (LangDic1.ContainsKey(_str) && UserLoad.mLangType == Language.CHANESE)
        {
            return LangDic1[_str];
        }
        // Covers text missing from the selected dictionary, including text already in the target
        // language.
        return _str;
    }
}
