/*
 * Keeps shared static capture state: a capture rectangle mRect, three textures and a render
 * texture mRTex that either the main camera or the child "ShareCamera" renders into. OnStart sizes
 * mRect and the textures, then a second later points a camera at mRTex. Each Update copies mRTex
 * into mTexture while mDrawView is set, and into mTexTemp or a new mCamTex once after TexTemp is
 * read or SetCamTex is called. mCam is assigned only inside the Cam getter, so members that use
 * mCam rely on Cam having been read first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CamView : MonoBehaviour
{
    public static Texture2D Texture
    {
        get
        {
            // Returns the live drawing texture when drawing happens in screen, otherwise the last
            // snapshot in mTexTemp.
            if (Global.Ins.DrawTouSrc.mDrawInScreen)
            {
                return mTexture;
            }
            else
            {
                return mTexTemp;
            }
        }
    }
    public static bool mShowCmaview = false;
    public static bool mDrawView = true;
    /// <summary>
    /// Raised by the TexTemp getter and cleared by Update after one read, so each TexTemp read asks
    /// for one fresh capture on a later frame; the getter itself returns the previous snapshot.
    /// </summary>
    public static bool mNeedReadTex = false;
    public static void SetCamTex()
    {
        mShowCmaview = true;
        // mCamTex stays null until the next Update rebuilds it at mRTex size, so readers in that
        // gap get null.
        mCamTex = null;
    }
    public static Texture2D TexTemp
    {
        get
        {
            mNeedReadTex = true;
            return mTexTemp;
        }
    }

    public static Camera Cam
    {
        get
        {
            if (mCam == null)
            {
                // Lazy setup: the render texture takes mRect's size, so OnStart should have run
                // first; the ShareCamera's own mask is saved for SetCamMask before being replaced
                // by the main camera's mask.
                mCam = Camera.main.transform.Find("ShareCamera").GetComponent<Camera>();

                mRTex = new RenderTexture((int)mRect.width, (int)mRect.height, 32);
                mCam.targetTexture = mRTex;
                mStartCamMask = mCam.cullingMask;
                mCam.cullingMask = Camera.main.cullingMask;
            }
            // Main camera when operator status and draw-in-screen differ; an operator drawing in
            // screen, or a non-operator not drawing in screen, gets mCam.
            if ((TestHome.app.mUserType == (int)UserType.Operator) != Global.Ins.DrawTouSrc.mDrawInScreen)
            {
                return Camera.main;
            }
            else
            {
                return mCam;
            }
        }
    }
    public static int SetCamMask
    {
        set
        {
            if (Global.Ins.mPlayingAR)
            {
                // A value of 0 shows every layer (-1); any other value restores the mask the
                // ShareCamera had before Cam overwrote it.
                Camera.main.cullingMask = value == 0 ? -1 : mStartCamMask;
            }
            mCam.cullingMask = value == 0 ? -1 : mStartCamMask;
        }
    }
    public static Rect mRect;
    Rect mRectemp;
    public static Texture2D mTexture;//绘制图

    public static Texture2D mTexTemp;

    public static Texture2D mCamTex;//相机图

    [SerializeField]
    private RawImage img;
    private static int mStartCamMask;

    /// <summary>
    /// 拉伸比:触点屏幕比
    /// </summary>
    public static Vector2 ViewRadio = Vector2.one;
    private static Camera mCam = null;
    public static RenderTexture mRTex = null;
    /// <summary>
    /// 实际的触点位置
    /// </summary>
    public static Vector3 MousePos
    {
        get
        {
            // Only a normal user taking a shot gets the mouse position scaled by ViewRadio into
            // capture-texture pixels.
            if (Global.Ins.IsShotsing && Global.Ins.mUserType == (int)UserType.Normal)
            {
                return (Vector2)Input.mousePosition * ViewRadio;
            }
            else
            {
                return Input.mousePosition;
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        OnStart();
    }
    public void OnStart()
    {
        if (Global.Ins.mUserType == (int)UserType.Normal)
        {
            // Normal users capture at a fixed width of 720 with the screen's aspect, e.g. a
            // 1080x1920 screen gives 720x1280.
            mRect = new Rect(0, 0, 720, (int)(720f / Screen.width * Screen.height));
        }
        else
        {
            mRect = new Rect(0, 0, Screen.width, Screen.height);
        }
        mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.ARGB32, false);
        mTexTemp = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.ARGB32, false);
        mCamTex = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.ARGB32, false);

        // Capture-to-screen ratio, e.g. 720x1280 on a 1080x1920 screen gives (0.667, 0.667).
        ViewRadio = new Vector2(mRect.width / Screen.width, mRect.height / Screen.height);
        // Delayed by one second before assigning a camera target.
        Invoke("SetRawImgTex", 1f);
    }
    private void SetRawImgTex()
    {
        //将相机画面显示到图片上
        if (UserLoad.Ins.RunPaltform != Platform.PAD)
        {
            // Only non-PAD platforms get a new render texture here; PAD keeps the one created in
            // the Cam getter.
            mRTex = new RenderTexture((int)mRect.width, (int)mRect.height, 32);
        }
        if (Global.Ins.mPlayingAR)
        {
            Camera.main.targetTexture = mRTex;
        }
        else
        {
            mCam.targetTexture = mRTex;
        }
    }

    public static void SetShotsRect(RectTransform rect)
    {
        // Scales the rect's size by Screen.width/1920 and treats its position as the centre, e.g.
        // a 400x300 rect at screen width 960 becomes 200x150 starting 100 and 75 pixels left of
        // and below the centre.
        Vector2 _size = Screen.width * rect.rect.size / 1920f;
        float x, y;
        x = rect.position.x - _size.x / 2;
        // Keeps y with the origin at the bottom-left, as the capture expects.
        y = rect.position.y - _size.y / 2;//目标矩形截图坐标，左下角为基点
        mRect = new Rect((int)x, (int)y, (int)_size.x, (int)_size.y);
        // Only mTexture is reallocated to the new rect size; mTexTemp and mCamTex keep their
        // sizes.
        mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.ARGB32, false);
    }
    public static void SetTargetTexForCam(bool main)
    {
        // Exactly one camera renders into mRTex; the other gets a null target and draws to the
        // screen.
        if (main)
        {
            mCam.targetTexture = null;
            Camera.main.targetTexture = mRTex;
        }
        else
        {
            mCam.targetTexture = mRTex;
            Camera.main.targetTexture = null;
        }
    }
    //取屏幕图
    IEnumerator GetCamView()
    {
        //等到渲染线程结束
        yield return new WaitForEndOfFrame();
        // Runs after WaitForEndOfFrame so the frame is finished before the screen pixels are read.
        mTexture.ReadPixels(mRect, 0, 0);//从屏幕读取像素到纹理
        mTexture.Apply();
    }

    private void Update()
    {
        // The user type 1 branch reads into mTexture only when a read was requested.
        if (UserLoad.UserType == 1)//如果是助手端，将照片转为主变为画板，转到FileTransferUI.cs
        {
            if (mNeedReadTex)
            {
                RenderTexture.active = mRTex;
                mTexture.ReadPixels(mRect, 0, 0, false);
                mNeedReadTex = false;
            }
            RenderTexture.active = null;
        }
        else
        {
            if (mDrawView)//绘制拉取背景图
            {
                // In AR the main camera is rendered by hand into mRTex so the read sees the
                // current frame.
                if (Global.Ins.mPlayingAR)
                {
                    Camera.main.targetTexture = mRTex;
                    Camera.main.Render();
                }
                RenderTexture.active = mRTex;
                mTexture.ReadPixels(mRect, 0, 0, false);
            }
            if (mNeedReadTex)//录制视频拉取
            {
                if (Global.Ins.mPlayingAR)
                {
                    Camera.main.targetTexture = mRTex;
                    Camera.main.Render();
                }
                RenderTexture.active = mRTex;
                mTexTemp.ReadPixels(mRect, 0, 0, false);
                mTexTemp.Apply();
                mNeedReadTex = false;
                // After the snapshot, a nonzero value restores the saved culling mask.
                SetCamMask = 1;
            }
            if (mShowCmaview)
            {
                mShowCmaview = false;
                // A new texture sized to mRTex, read over its whole area rather than over mRect.
                mCamTex = new Texture2D(mRTex.width, mRTex.height, TextureFormat.ARGB32, false);
                if (Global.Ins.mPlayingAR)
                {
                    Camera.main.targetTexture = mRTex;
                    Camera.main.Render();
                }
                RenderTexture.active = mRTex;
                mCamTex.ReadPixels(new Rect(0, 0, mRTex.width, mRTex.height), 0, 0, false);
            }
            RenderTexture.active = null;

            // Drops the main camera's redirect set above so the AR view draws to the screen again;
            // otherwise the ShareCamera target follows IsShotsing.
            if (Global.Ins.mPlayingAR && Camera.main.targetTexture != null)
            {
                Camera.main.targetTexture = null;
            }
            else
            {
                if (Global.Ins.mPlayingAR && Global.Ins.IsShotsing && mCam.targetTexture == null)
                {
                    mCam.targetTexture = mRTex;
                }
                else if (Global.Ins.mPlayingAR && !Global.Ins.IsShotsing && mCam.targetTexture != null)
                {
                    mCam.targetTexture = null;
                }
            }
        }

    }
}
