/*
 * Sets the linked Text to a fixed string at start, then keeps the rect's original width and
 * resizes its height to the text's preferred height so the text fits.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustTextSize : MonoBehaviour
{
    public Text Text;

    // Start is called before the first frame update
    void Start()
    {
        RectTransform rectTransform = Text.GetComponent<RectTransform>();
        Vector2 oSize = rectTransform.rect.size;
        Text.text = "这是一堆文字，具体多少我也不知道，反正就是一堆文字";

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, oSize.x);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Text.preferredHeight);
    }
}
