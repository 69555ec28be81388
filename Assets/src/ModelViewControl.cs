/*
 * A click takes the scene object named in ModelName as the target. Each frame the camera then
 * looks at it and a drag rotates it by the mouse delta. The scroll wheel zooms by stepping both
 * field of view and orthographic size.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModelViewControl : MonoBehaviour
{
    [SerializeField]
    private Text ModelName;
    private Vector2 LastTouchPos = Vector2.zero;
    private GameObject TargetModel;

    void Start()
    {

    }

    void Update()
    {
        ControlModel();
    }

    private void ControlModel()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (ModelName.text != "")
            {
                if (GameObject.Find(ModelName.text) != null)
                {
                    // Searches again only on a click and only when the name differs from the
                    // current target's.
                    if(TargetModel == null || ModelName.text != TargetModel.name) TargetModel = GameObject.Find(ModelName.text);
                }
            }
        }
        if (TargetModel == null) return;
        Camera.main.transform.LookAt(TargetModel.transform);

        if (Input.GetMouseButtonDown(0))
        {
            LastTouchPos = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector2 _offset = (Vector2)Input.mousePosition - LastTouchPos;
            LastTouchPos = Input.mousePosition;
            // Rotation in degrees is pixel delta × deltaTime × 5, e.g. a 10-pixel drag right at
            // deltaTime 0.02 turns it 1 degree about world y.
            TargetModel.transform.Rotate(new Vector3(_offset.y * Time.deltaTime * 5f, -_offset.x * Time.deltaTime * 5f), Space.World);
        }

        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            // Checks happen before stepping, so FOV can reach 82 and orthographic size 20.5.
            if (Camera.main.fieldOfView <= 80)
            {
                Camera.main.fieldOfView += 2;
            }
            if (Camera.main.orthographicSize <= 20)
            {
                Camera.main.orthographicSize += 0.5f;
            }
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (Camera.main.fieldOfView > 20)
            {
                Camera.main.fieldOfView -= 2;
            }
            // Likewise orthographic size can drop to 0.5.
            if (Camera.main.orthographicSize >= 1)
            {
                Camera.main.orthographicSize -= 0.5f;
            }
        }
    }
}
