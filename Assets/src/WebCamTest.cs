using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;

public class WebCamTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
}
