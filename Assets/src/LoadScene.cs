using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LoadSceneByID(int _id)
    {
        // Sets the leave flag after loading starts; Single unloads the current scene.
        SceneManager.LoadScene(_id, LoadSceneMode.Single);
        TestLoadScene.mLeaveScene = true;
    }
}
