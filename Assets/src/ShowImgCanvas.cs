/*
 * Gives static access to an image description panel through the instance set in Awake. SetDesc
 * shows the text in both labels, and HideDesc, which ImageControl calls, hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowImgCanvas : MonoBehaviour
{
    public Text textDesc;
    public Text textDesc2;
    public Transform transPanel;
    /// <summary>
    /// Each Awake overwrites this, so the last instance to wake up is the one used.
    /// </summary>
    static ShowImgCanvas _instance;
    private void Awake()
    {
        _instance = this;
    }

    public static void HideDesc()
    {
        _instance.transPanel.gameObject.SetActive(false);
    }

    public static void SetDesc(string str)
    {
        // For null, empty or "无", the panel keeps its current state.
        if (string.IsNullOrEmpty(str) || str == "无")
        {
            return;
        }
        _instance.transPanel.gameObject.SetActive(true);
        // Moving the panel to the last sibling draws it above its siblings.
        _instance.transPanel.SetAsLastSibling();
        _instance.textDesc.text = str;
        _instance.textDesc2.text = str;
    }

    private void OnDisable()
    {
        _instance.transPanel.gameObject.SetActive(false);
    }
}
