using UnityEngine;

public class TestIsTouchUI : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            TouchDown();
        }
    }

    private void TouchDown() {
        //点击时 是否点击在了UI上 返回一个bool变量
        int pointerId = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;
        bool isUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(pointerId);
        
        if (isUI)
            Debug.Log("点击在UI上");
        else
            Debug.Log("没有点击在UI上");
    }

}
