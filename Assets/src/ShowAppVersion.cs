/*
 * Writes "V" followed by the application version into the Text on this object at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowAppVersion : MonoBehaviour
{
    void Start()
    {
        if (GetComponent<Text>() != null)
        {
            GetComponent<Text>().text = "V" + Application.version;
        }
    }

    void Update()
    {

    }
}
