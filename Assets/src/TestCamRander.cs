/*
 * Copies CamView.Texture onto a RawImage and a mesh material every frame. At startup it logs an
 * MD5 test hash and makes one blocking HTTP login request, then parses the JSON reply. Two helpers
 * fill a screen-sized Texture2D, one from the current render target and one from a fresh render of
 * the main camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.IO;

public class TestCamRander : MonoBehaviour
{
    [SerializeField]
    private RawImage img;
    [SerializeField]
    private MeshRenderer plane;

    private Texture2D mTexture;
    private Rect mRect;
    private RenderTexture mRTex;
    // Start is called before the first frame update
    void Start()
    {
        // Both textures match the screen size at startup, so ReadPixels with mRect copies the
        // whole screen.
        mRect = new Rect(0, 0, Screen.width, Screen.height);
        mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        mRTex     = new RenderTexture((int)mRect.width, (int)mRect.height, 0);

        Debug.Log("加密测试：" + Md5Sum("123456"));
        httpTest("http://203.0.113.10:30002/Login/CheckLogin?username=<USERNAME>&password=<PASSWORD_MD5>&code=%27%27");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
        }

        img.texture = CamView.Texture;
        plane.material.mainTexture = CamView.Texture;
    }

    void GetSrnView() {
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
    }

    /// <summary>
    /// Renders the main camera once into mRTex and makes it the active target so ReadPixels reads
    /// from it. Afterwards both the camera target and the active target go back to null.
    /// </summary>
    void GetCamView() {
        Camera.main.targetTexture = mRTex;
        Camera.main.Render();
        RenderTexture.active = Camera.main.targetTexture;

        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
    
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
    }

    private static string Md5Sum(string s)
    {
        /// 创建MD5对象
        MD5 md5 = MD5.Create();
        //将输入字符转化成Byte类型数组，为转化成hash值做准备
        Byte[] bytes = Encoding.Default.GetBytes(s);
        /// 转化为hash值
        Byte[] hash = md5.ComputeHash(bytes);
        /// 转化为16进制
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // Each byte gives two lowercase hex digits, so the 16-byte MD5 becomes a 32-character
            // string.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    string httpTest(string _url) {
        StreamReader stream = new StreamReader(new WebClient().OpenRead(_url));
        string body = stream.ReadLine();
        Debug.Log(body);
        // Only the first line of the response is parsed. The message is split on ':'; the first
        // part is logged as the login result and the second, if present, as the account type.
        string[] rInfo = JsonUtility.FromJson<LoadInfo>(body).message.Split(':');
        Debug.Log("登录结果：" + rInfo[0]);
        if (rInfo.Length>1)
        {
            Debug.Log("账号类型：" + rInfo[1]);
        }

        return body;
    }

    private class LoadInfo
    {
        public string state = "";
        public string message = "";
        public string data = "";
    }
}
