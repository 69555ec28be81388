/*
 * Static bridges from Unity to Android Java classes: setting a push alias derived from a code,
 * reporting that the scene finished loading, and installing an app from a path. Each bridge call
 * catches and logs any exception instead of throwing it.
 */
using System;
using UnityEngine;

public class PushManager : MonoBehaviour
{
    /// <summary>
    /// Shortens a code to at most 12 characters: the first 8 plus 4 more, taken from index 20 for
    /// lengths of 24 or more, from index 12 for lengths 16 to 23, or from the end for lengths 12 to
    /// 15. Shorter codes come back unchanged. Example: a 20-character code gives characters 0–7
    /// followed by 12–15.
    /// </summary>
    public static string GetUniqueCodeAlias(string uniqueCode)
    {
        if (uniqueCode.Length >= 24)
        {
            return uniqueCode.Substring(0, 8) + uniqueCode.Substring(20, 4);
        }
        else if (uniqueCode.Length >= 16)
        {
            return uniqueCode.Substring(0, 8) + uniqueCode.Substring(12, 4);
        }
        else if (uniqueCode.Length >= 12)
        {
            string str = uniqueCode.Substring(0, 8);
            uniqueCode = uniqueCode.Substring(uniqueCode.Length - 4, 4);
            return str+uniqueCode;
        }
        else
        {
            return uniqueCode;
        }
    }

    /// <summary>
    /// The Java setAlias method receives the shortened alias, not the full code.
    /// </summary>
    public static void SetAlias(string str) {
	    string alias = GetUniqueCodeAlias(str);
        Debug.Log("Set Alias:" + alias);
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.jalvoria.BaiduAR.DemoApplication");
            jc.CallStatic("setAlias", alias);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public static void GetTokenOnAwake()
    {
        try
        {
            Debug.Log("GetTokenOnAwake=>OnUnitySceneLoadFinish");
            AndroidJavaClass jc = new AndroidJavaClass("com.jalvoria.BaiduAR.login");
            jc.CallStatic("OnUnitySceneLoadFinish", "test");
        }
        catch (Exception e)
        {
            Debug.Log("GetTokenOnAwake=>OnUnitySceneLoadFinish catch");
            Debug.Log(e.ToString());
        }
    }

    public static void OpenEviApp(string url)
    {
    }

    public static void InstallApp(string path)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.jalvoria.BaiduAR.login");
            jc.CallStatic("InstallApp", path);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
	}
}
