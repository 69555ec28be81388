using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class SYUserDataManager : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
/// <summary>
/// 用于上传视频和查看区域的时候传值
/// </summary>
public class UploadVideoRslt
{
    /// <summary>
    /// Service number, the same value sent as srvNo when uploading videos.
    /// </summary>
    public string srvNo;
    public string url;
}
