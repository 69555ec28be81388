/*
 * Downscales a texture by nearest-neighbour sampling: CompressTex picks source pixels at fixed
 * steps into a new w×h texture. It returns the source itself when either target side is not
 * smaller.
 */
using UnityEngine;

public class CompressImage
{
    void Start()
    {

    }

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {

        }
    }

    //压缩纹理
    public static Texture2D CompressTex(Texture2D tex,int w,int h = 0)
    {
        if (h == 0)
        {
            // A height of 0 keeps the aspect; a 1920x1080 source with w 480 gives h 270, steps of
            // 4, so pixel (10,5) copies source (40,20).
            h = (int)((float)tex.height * w / tex.width);
        }
        int w0 = tex.width;
        int h0 = tex.height;

        if (w >= w0 || h >= h0)
        {
            return tex;
        }
        Texture2D aimTex = new Texture2D(w, h, TextureFormat.ARGB32, false);
        float rw = (float)w0 / w;
        float rh = (float)h0 / h;

        for (int i = 0; i < w; i++)
            for (int j = 0; j < h; j++)
            {
                int x = (int)(i * rw);
                int y = (int)(j * rh);
                if (x < w0 && y < h0)
                {
                    aimTex.SetPixel(i, j, tex.GetPixel(x, y));
                }
            }
        aimTex.Apply();
        return aimTex;
    }


}
