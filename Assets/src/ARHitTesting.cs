/*
 * Works like ARHitPoint's placement query, with two differences. When TestHome.app.mUserType is
 * the Operator type, it skips raycasting and always uses the screen-to-world fallback. That
 * fallback takes its position from CamView.Cam and its rotation from Camera.main.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

/// <summary>
/// This attribute ensures that the GetComponent call in Start finds a raycast manager on the same
/// object.
/// </summary>
[RequireComponent(typeof(ARRaycastManager))]
public class ARHitTesting : MonoBehaviour
{
    // 射线追踪器可能被ARSessionOrigin对象挂载
    private static List<ARRaycastHit> Hits;
    private ARRaycastManager mRaycastManager;
    GameObject spawnedObject;
    static ARHitTesting ARHit;
    public static ARHitTesting Ins { get { return ARHit; } }
    void Awake()
    {
        ARHit = this;
    }
    void Start()
    {
        Hits = new List<ARRaycastHit>();
        mRaycastManager = GetComponent<ARRaycastManager>();
    }
    void Update() { }
    public Pose GetHitTran(Vector3 touchPos)
    {
        // For the Operator user type the pose never comes from tracked planes or feature points,
        // only from the camera projection below.
        if (TestHome.app.mUserType == (int)UserType.Operator) { return GetUsePose(touchPos); }
        if (mRaycastManager.Raycast(touchPos, Hits, TrackableType.PlaneWithinPolygon | TrackableType.PlaneWithinBounds | TrackableType.FeaturePoint))
        {
            return Hits[0].pose;
        }
        return GetUsePose(touchPos);
    }
    // 采用屏幕到世界的映射获取位置,用于无平面情况
    Pose GetUsePose(Vector3 touchPos)
    {
        // The point sits 0.5 units in front of CamView.Cam along the ray through the touch, while
        // the facing below is derived from Camera.main.
        var getPos = CamView.Cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 0.5f));
        var getRot = Quaternion.Euler(Camera.main.transform.eulerAngles.x, Camera.main.transform.eulerAngles.y + 180f, Camera.main.transform.eulerAngles.z);
        return new Pose(getPos, getRot);
    }
}
