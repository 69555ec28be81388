/*
 * Holds one standard-check step's index, normal flag, description, text, image path and loaded
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class StandardCheckStep_UI
{
    public int index;
    public bool isNormal;
    public string desc;
    public string F_StepText;
    public string F_StepImagePath;
    public Texture2D tex;
}
