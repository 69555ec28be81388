using UnityEngine;

public class AgoraMessTest : MonoBehaviour
{
    public MesData data;

    // Start is called before the first frame update
    void Start()
    {
        AddAgoraMessListener();
    }

    private void AddAgoraMessListener()
    {
        // Listens on AgoraMess_1 to AgoraMess_29; 30 itself is excluded.
        for (int i = 1; i < 30; i++)
        {
            EventCenter.AddEventListener("AgoraMess_" + i, ShowAgoraMess);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
        }
    }

    private void ShowAgoraMess(object obj)
    {
        // Payloads that are not MesData become null and log as empty JSON.
        MesData d = obj as MesData;
        Debug.Log("收到消息:" + JsonUtility.ToJson(d));
    }
}
