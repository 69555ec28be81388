/*
 * Holds shared constants: search field key strings, RGB colours for user-state badges and headers,
 * and three state icons loaded from Resources. The colours and icons are static fields that are
 * set up once, when the class's statics are first used.
 */
using UnityEngine;
public class ConstData
{
    public const string SearchStr_Name = "expertName";
    public const string SearchStr_Company = "companyName";
    public const string SearchStr_Department = "departmentName";
    public const string SearchStr_Area = "expertAreaIds";

    /// <summary>
    /// Each channel is divided by 255 as a float to map 0–255 values onto Unity's 0–1 range, e.g.
    /// 244/255 ≈ 0.957; alpha defaults to 1.
    /// </summary>
    public static Color Color_State_Bkg_Outline = new Color(244.0f / 255, 244.0f / 255, 244.0f / 255);
    public static Color Color_State_Text_Outline = new Color(164.0f / 255, 164.0f / 255, 164.0f / 255);

    public static Color Color_State_Bkg_Busy = new Color(236.0f / 255, 242.0f / 255, 253.0f / 255);
    public static Color Color_State_Text_Busy = new Color(86.0f / 255, 139.0f / 255, 239.0f / 255);

    public static Color Color_State_Bkg_Free = new Color(236.0f / 255, 242.0f / 255, 253.0f / 255);
    public static Color Color_State_Text_Free = new Color(31.0f / 255, 198.0f / 255, 142.0f / 255);

    public static Color Color_Blue_1 = new Color(34.0f / 255, 48.0f / 255, 114.0f / 255);
    public static Color Color_Blue_2 = new Color(44.0f / 255, 58.0f / 255, 126.0f / 255);

    public static Sprite Icon_Busy = Resources.Load<Sprite>("UI/Common/icon_busy");
    public static Sprite Icon_Free = Resources.Load<Sprite>("UI/Common/icon_free");
    public static Sprite Icon_Outline = Resources.Load<Sprite>("UI/Common/icon_outline");

}
