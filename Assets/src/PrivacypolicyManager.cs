/*
 * Records the user's consent to the privacy policy, GPS use and video use. Each grant is stored as
 * the string "Open" under its own PlayerPrefs key, so it survives restarts. The GPS and video
 * checks treat a stored value as consent. Otherwise they open the matching permission screen
 * through UIManager and return false, and that screen's Agree button calls the matching Add
 * method. The class also builds the StreamingAssets paths of two PDFs and can load one into the
 * PDF viewer screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrivacypolicyManager : MonoBehaviour
{
    public static string PrivacypolicyKey = "Privacypolicy";
    public static string GPSPermissionKey = "GPSPermission";
    public static string VideoPermissionKey = "VideoPermission";
    static bool HasPrivacypolicy = false;
    static bool HasGPSPermission = false;
    static bool HasVideoPermission = false;

    public static string PdfYHFWXY = Application.streamingAssetsPath + "/用户服务协议" + ".pdf";
    public static string PdfYSZC = Application.streamingAssetsPath + "/隐私政策" + ".pdf";

    void Awake()
    {

    }

    public static void AddPrivacypolicy()
    {
        PlayerPrefs.SetString(PrivacypolicyKey, "Open");
    }
    public static void AddGPSPermission()
    {
        PlayerPrefs.SetString(GPSPermissionKey, "Open");
    }
    public static void AddVideoPermission()
    {
        PlayerPrefs.SetString(VideoPermissionKey, "Open");
    }

    public static bool CheckPrivacypolicy()
    {
        return true;
    }
    public static bool CheckGPSPermission()
    {
        if (HasGPSPermission)
        {
            return true;
        }
        // Any non-empty stored value counts as consent. An empty or missing key shows the GPS
        // screen, and the caller gets false for now.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(GPSPermissionKey)))
        {
            UIManager.Show(UIGPSPermission.NAME);
            return false;
        }
        else
        {
            HasPrivacypolicy = true;
            return true;
        }
    }
    public static bool CheckVideoPermission(object obj = null)
    {
        if (HasGPSPermission)
        {
            return true;
        }
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(VideoPermissionKey)))
        {
            // obj is forwarded to the screen's Show. A non-null obj makes that screen's Disagree
            // button quit the app instead of just hiding.
            UIManager.Show(UIVideoPermission.NAME, obj);
            return false;
        }
        else
        {
            HasPrivacypolicy = true;
            return true;
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine. It waits for the WWW load to finish, then hands the raw
    /// bytes to the PDF viewer screen.
    /// </summary>
    public static IEnumerator ShowPDFFile(string path)
    {
        //路径带file：///
        WWW www = new WWW(path);
        yield return www;

        UIManager.Show(UIViewerPdf.NAME, www.bytes);
    }
}
