using System.Collections;
using UnityEngine;

/// <summary>
/// 屏幕纹理: while rendering, mTexture holds the last frame of the screen (what a call shares);
/// StartShotsOnce takes one screenshot at the end of the frame and raises "Shots_Finish" with a
/// ShotsInfo carrying the id it returned.
/// </summary>
public class ScreenTextureManager : MonoBehaviour
{
    public static Texture2D mTexture;

    static ScreenTextureManager _ins;
    static bool _isRender;
    static int _renderId;
    static int _shotsId;

    static ScreenTextureManager Ins
    {
        get
        {
            if (_ins == null)
            {
                GameObject go = new GameObject("ScreenTextureManager");
                DontDestroyOnLoad(go);
                _ins = go.AddComponent<ScreenTextureManager>();
                _isRender = false;
            }
            return _ins;
        }
    }

    /// <summary>
    /// (Re)makes mTexture at the screen's size, e.g. after the screen turned.
    /// </summary>
    public static void Init()
    {
        mTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
    }

    public static void StartRender()
    {
        if (mTexture == null)
        {
            Init();
        }
        ScreenTextureManager ins = Ins;
        if (!_isRender)
        {
            _isRender = true;
            ins.StartCoroutine(Render(++_renderId));
        }
    }

    public static void StopRender()
    {
        _isRender = false;
    }

    /// <summary>
    /// 截图一次. fromRender takes the last rendered frame (the one the peer saw), otherwise the
    /// screen is read, only inside rect when one is given. Returns the shot's id.
    /// </summary>
    public static int StartShotsOnce(bool fromRender = false, RectTransform rect = null)
    {
        _shotsId++;
        Ins.StartCoroutine(Shot(_shotsId, fromRender, rect));
        return _shotsId;
    }

    static IEnumerator Render(int renderId)
    {
        // A loop ends when rendering stops or a newer loop has started.
        while (_isRender && renderId == _renderId)
        {
            yield return new WaitForEndOfFrame();
            if (_isRender && renderId == _renderId)
            {
                mTexture.ReadPixels(new Rect(0, 0, mTexture.width, mTexture.height), 0, 0);
                mTexture.Apply();
            }
        }
    }

    static IEnumerator Shot(int id, bool fromRender, RectTransform rect)
    {
        yield return new WaitForEndOfFrame();
        Texture2D tex;
        if (fromRender && mTexture != null)
        {
            tex = new Texture2D(mTexture.width, mTexture.height, TextureFormat.RGBA32, false);
            tex.SetPixels32(mTexture.GetPixels32());
        }
        else
        {
            Rect area = new Rect(0, 0, Screen.width, Screen.height);
            if (rect != null)
            {
                // A screen-space view: its position is its centre in pixels.
                Vector2 size = rect.rect.size;
                float x = Mathf.Max(0, rect.position.x - size.x / 2);
                float y = Mathf.Max(0, rect.position.y - size.y / 2);
                area = new Rect(x, y, Mathf.Min(size.x, Screen.width - x), Mathf.Min(size.y, Screen.height - y));
            }
            tex = new Texture2D((int)area.width, (int)area.height, TextureFormat.RGB24, false);
            tex.ReadPixels(area, 0, 0);
        }
        tex.Apply();
        ShotsInfo info = new ShotsInfo();
        info.ShotsTex = tex;
        info.ShotsID = id;
        EventCenter.DispatchEvent("Shots_Finish", info);
    }
}
