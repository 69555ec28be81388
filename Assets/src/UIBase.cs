using UnityEngine;

/// <summary>
/// 界面基类: a screen that UIManager opens by its name. Show makes it visible, Hide hides it; a
/// screen may override both (and must call the base).
/// </summary>
public class UIBase : MonoBehaviour
{
    /// <summary>
    /// Each screen declares its own NAME, the name UIManager opens it by (its prefab's name).
    /// </summary>
    public const string NAME = "UIBase";

    public virtual void Show(object obj = null)
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
