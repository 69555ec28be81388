using UnityEngine;

/// <summary>
/// Only flips a flag; no flashlight is driven here.
/// </summary>
public class CamTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    bool mflIsOPen;
    public void OpenFlashLight()
    {
        mflIsOPen = !mflIsOPen;
    }
}
