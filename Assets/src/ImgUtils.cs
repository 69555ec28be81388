using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片工具.
/// </summary>
public static class ImgUtils
{
    /// <summary>
    /// Sizes the image to fit inside its parent, keeping the sprite's aspect ratio.
    /// </summary>
    public static void AutoSizeByParent(this Image img)
    {
        if (img.sprite == null)
        {
            return;
        }
        Vector2 size = img.transform.parent.GetComponent<RectTransform>().rect.size;
        Rect r = img.sprite.rect;
        float scale = Mathf.Min(size.x / r.width, size.y / r.height);
        img.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width * scale, r.height * scale);
    }

    /// <summary>
    /// Sizes the image to its parent's width, keeping the sprite's aspect ratio.
    /// </summary>
    public static void AutoSizeByParentWidth(this Image img)
    {
        if (img.sprite == null)
        {
            return;
        }
        float width = img.transform.parent.GetComponent<RectTransform>().rect.width;
        Rect r = img.sprite.rect;
        img.GetComponent<RectTransform>().sizeDelta = new Vector2(width, r.height * width / r.width);
    }

    /// <summary>
    /// 裁剪: the w x h block of t whose lower left corner is (x, y), as a new texture.
    /// </summary>
    public static Texture2D CutOut(Texture2D t, int x, int y, int w, int h)
    {
        Color32[] src = t.GetPixels32();
        Color32[] dst = new Color32[w * h];
        for (int j = 0; j < h; j++)
        {
            for (int i = 0; i < w; i++)
            {
                dst[j * w + i] = src[(y + j) * t.width + x + i];
            }
        }
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels32(dst);
        tex.Apply();
        return tex;
    }
}
