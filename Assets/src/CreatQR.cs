/*
 * Renders a string as a QR code with ZXing and shows it on a RawImage; each CreatQrToRaw call
 * builds a new texture from Encode's pixels and stores it in the shared static field.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;
using UnityEngine.UI;

public class CreatQR : MonoBehaviour {

    //生成二维码图片
    static Texture2D encoded;
    static Color32[] Encode(string textForEncoding, int width, int height)
    {
        BarcodeWriter writer = new BarcodeWriter()
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }

    public static void CreatQrToRaw(string str,RawImage img,Vector2 size)
    {
        // Null or empty text, or no target image, leaves the image unchanged.
        if(str!=null&&str!=""&&img!=null)
        {
            encoded = new Texture2D((int)size.x, (int)size.y);

            var color32 = Encode(str, (int)size.x, (int)size.y);
            encoded.SetPixels32(color32);
            encoded.Apply();

            img.texture = encoded;
        } 
    }
}
