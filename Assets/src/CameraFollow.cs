/*
 * Keeps this object tied to a target transform in one of four modes. It disables itself in Awake,
 * so Update runs only after StartFollow. ChangeType sets any one-off rotation, and Update then
 * applies the chosen mode each frame until StopFollow disables it again.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    //跟随物体
    private static CameraFollow _instance = null;
    private Transform _target = null;
    private CameraFollowType _type;

    public static CameraFollow GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
        // Update reads _target without a null check, so the component must stay off until
        // StartFollow supplies a target.
        this.enabled = false;
    }

    public float distanceUp = 15f;
    public float distanceAway = 30f;
    public float smooth = 2.0f;

    public void StartFollow(Transform target,CameraFollowType type) {
        _target = target;
        ChangeType(type);
        this.enabled = true;
    }

    public void StopFollow()
    {
        this.enabled = false;
    }

    public void ChangeType(CameraFollowType type)
    {
        _type = type;
        if (_target == null)
        {
            return;
        }
        switch (_type)
        {
            // Type3 and Type4 never rotate in Update, so their rotation is set only once, here.
            case CameraFollowType.Type3: transform.LookAt(_target.position); break;
            case CameraFollowType.Type4: transform.rotation = _target.rotation; break;
        }
    }
 
    void Update()
    {
        switch (_type)
        {
            case CameraFollowType.Type1: UpdateType1(); break;
            case CameraFollowType.Type2: UpdateType2(); break;
            case CameraFollowType.Type3: UpdateType3(); break;
            case CameraFollowType.Type4: UpdateType4(); break;
        }
    }

    void UpdateType1()
    {
        Vector3 pos = _target.position + Vector3.up * distanceUp - _target.forward * distanceAway;//计算摄像机位置
        // Each frame covers deltaTime*smooth of the gap; at 60 fps with smooth 2 that is about
        // 3.3% of the remaining distance.
        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * smooth);//经典的平滑差值公式
        transform.LookAt(_target.position);
    }

    void UpdateType2()
    {
        transform.position = _target.position;
        transform.rotation = _target.rotation;
    }

    void UpdateType3()
    {
        // The offset uses world forward rather than the target's forward, so the view direction
        // stays fixed as the target turns.
        Vector3 pos = _target.position + Vector3.up * distanceUp - Vector3.forward * distanceAway;//计算摄像机位置
        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * smooth);//经典的平滑差值公式
    }

    void UpdateType4()
    {
        transform.position = _target.position;
    }
}
