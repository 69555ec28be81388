// Stand-in for the Unity flavour of ZXing.Net (zxing.unity.dll): BarcodeReader decodes Unity's Color32[]
// pixels and BarcodeWriter renders to Color32[], over the ZXing.Net NuGet package, which does the decoding
// and encoding. Unity pixel arrays start at the bottom row; ZXing's images start at the top.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = rawColor32[row + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            return Decode(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }

    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }
}

namespace ZXing.Rendering
{
    // Renders a BitMatrix as black on white Color32[], bottom row first as Texture2D.SetPixels32 expects.
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32 Foreground = new Color32(0, 0, 0, 255);
        public Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var result = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                int row = (matrix.Height - 1 - y) * matrix.Width;
                for (int x = 0; x < matrix.Width; x++)
                {
                    result[row + x] = matrix[x, y] ? Foreground : Background;
                }
            }
            return result;
        }
    }
}
