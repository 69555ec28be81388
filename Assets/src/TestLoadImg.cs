/*
 * Holds separate test routines: line drawing with the mouse, a coroutine gated by key presses,
 * downloading a web image into an Image sprite, percent-encoding helpers, a one-shot capture after
 * the camera renders, and a blocking GET request. Update drives the coroutine's waits through the
 * shared field a. CaptureScreen arms a delegate that OnPostRender then runs once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.IO;
using System.Text;
using UnityEngine.UI;
using System;

public class TestLoadImg : MonoBehaviour
{
    [SerializeField]
    Image mImg;

    [SerializeField]
    Text mText;
    Sprite mSpr;
    Texture2D mTex;
    string mUrl = "https://images.example/2020/BinTest/ACImg.png";
    string a;

    byte[] mPngData;
    
    [SerializeField]
    private LineRenderer mLineRen;
    int linex;

    #region 画线
    /// <summary>
    /// On each frame the left button is held, the mouse position one unit in front of the camera is
    /// appended as a new point in the parent's local space.
    /// </summary>
    void showTime() {
        if (Input.GetMouseButton(0))
        {
            Vector3 v0 = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
            mLineRen.positionCount += 1;
            mLineRen.SetPosition(mLineRen.positionCount - 1, mLineRen.transform.parent.InverseTransformPoint(v0));
        }

    }
    #endregion

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.P))
        {
            a = "Hello";
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            a = "World";
        }
    }


    #region 程序阻塞
    IEnumerator test()
    {
        Debug.Log("IEnumerator test");
        // The waits resolve in order, so P must come before L. If L is pressed first, the later P
        // overwrites it, and L must be pressed again.
        yield return new WaitUntil(() => a == "Hello");
        Debug.Log(">>>>>" + a);
        yield return new WaitUntil(() => a == "World");
        Debug.Log("<<<<<" + a);
    }

    #endregion


    #region 设置图片
    IEnumerator DownloadImage(Image _ima, string _Url)
    {
        mText.text = "用WWW加载网络图片";
        Debug.Log("用WWW加载网络图片");
        WWW www = new WWW(_Url);
        yield return www;
        // The sprite is built only when the request finished with no error message.
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            showImg(_ima, www.texture);
        }
    }

    void showImg(Image _ima, Texture2D _tex)
    {
        // The sprite covers the whole texture and has a centred pivot. The colour is set to white
        // so the sprite is shown without a tint.
        mSpr = Sprite.Create(_tex, new Rect(0, 0, _tex.width, _tex.height), new Vector2(0.5f, 0.5f));
        _ima.sprite = mSpr;
        _ima.color = Color.white;
        mText.text = "加载完成";
        Debug.Log("加载完成"+Time.time);

    }
    #endregion


    #region URL编码
    void EncodeTest(string str)
    {
        string result = "";
        for (int i = 0; i < str.Length; ++i)
        {
            char ch = str[i];

            //做中文编码判断
            if (ch == '%')
            {
                // A '%' without two characters after it ends the decoding. For example, "a%41b"
                // gives "aAb", but "a%4" stops after "a".
                if (i + 2 >= str.Length)
                {
                    break;
                }
                ch = CodeToChar((str[(i + 1)].ToString() + str[(i + 2)].ToString()));
                i += 2;
            }
            result += ch.ToString();
        }
        Debug.Log("Test:");
    }

    char CodeToChar(string code)
    {
        // Parses the two characters as base 16, so "41" becomes 65, which is 'A'. Input that is
        // not hex makes Convert throw.
        int hex = Convert.ToInt32(code, 16);
        return (char)hex;
    }

    //中文编码但没有实际用到
    public static string UrlEncode(string str)
    {
        StringBuilder builder = new StringBuilder();
        byte[] bytes = Encoding.UTF8.GetBytes(str);
        for (int i = 0; i < bytes.Length; ++i)
        {
            // Each UTF-8 byte becomes '%' plus unpadded lowercase hex. For example, "中" gives
            // "%e4%b8%ad".
            builder.Append("%" + Convert.ToString(bytes[i], 16));
        }
        return builder.ToString();
    }
    #endregion


    /*------------------------------------------------截屏测试------------------------------------------------------*/
    #region 截图
    Rect rect;
    Texture2D tex;
    public RawImage img;

    void Start()
    {
        #region 截图测试
        rect = new Rect(0, 0, Screen.width, Screen.height);
        tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        #endregion



    }

    /// <summary>
    /// 相机渲染之后得值，有三种 OnPostRender/OnRenderImage/OnRenderObject
    /// </summary>
    Action CaptureEvent;
    public void CaptureScreen()
    {
        // This only stores the capture; the pixels are read later in OnPostRender, after the frame
        // has rendered.
        CaptureEvent = () =>
        {
            tex.ReadPixels(rect, 0, 0);
            tex.Apply();
            if (img != null)
                img.texture = tex;
        };
    }
    private void OnPostRender()
    {
        if (CaptureEvent != null)
        {
            Debug.Log("截屏");
            try
            {
                CaptureEvent();
                // The delegate is cleared after success and after an exception alike, so each
                // CaptureScreen call leads to at most one capture attempt.
                CaptureEvent = null;
            }
            catch (Exception)
            {

                CaptureEvent = null;
            }
        }
    }
    #endregion


    #region 发起Get请求
    public void HttpTest(string _url)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
        Debug.Log("请求路径：" + _url);
        request.ContentType = "application/x-www-form-urlencoded";//采用标准的格式
        request.Headers.Add("Accept-Language", "zh-CN");
        request.Headers.Add("X-Auth-Token", "<AUTH_TOKEN>");        
        request.Method = "get";
        request.KeepAlive = true;
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();             //发送请求并获取相应回应数据
        StreamReader streamReader = new StreamReader(response.GetResponseStream());
        string responseContent = streamReader.ReadToEnd();
        response.Close();
        streamReader.Close();
        request.Abort();
        response.Close();
        // Logs the text after the last "</script>". Empty pieces are dropped, so if the body ends
        // with that tag, the piece before it is logged.
        string[] scrSplit = responseContent.Split(new[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
        Debug.Log(scrSplit[scrSplit.Length-1]);
    }
    #endregion

}
