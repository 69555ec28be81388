using UnityEngine;

public class AdjustQuitBtn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // On phones the button is moved up by 60 units in its own local space.
        if (SYLoadManager.Ins.RunPaltform == Platform.PHONE)
        {
            transform.Translate(0, 60, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
