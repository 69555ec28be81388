/*
 * A MonoBehaviour with a private Button field and an Awake that runs no code.
 */
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 按钮文字代色修改
/// </summary>
public class ButtonTextColor : MonoBehaviour
{
    Button _btn;
    void Awake()
    {
    }
}
