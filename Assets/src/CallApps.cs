/*
 * Opens whatever URL is typed into the input field, and ignores a null or empty entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CallApps : MonoBehaviour
{
    public InputField Ipt;
    void Start()
    {

    }

    public void OpenApps()
    {
        if (Ipt.text != null && Ipt.text != "")
            Application.OpenURL(Ipt.text);
    }
}
