/*
 * Turns a screen position into a world pose for placing content. Awake publishes the instance
 * through Ins, and Start creates the hit list and fetches the ARRaycastManager on this object.
 * GetHitTran raycasts against planes and feature points, and falls back to a point just in front
 * of the main camera when nothing is hit. GetHitTran therefore needs Start to have run first.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class ARHitPoint : MonoBehaviour
{
    // 射线追踪器可能被ARSessionOrigin对象挂载
    private static List<ARRaycastHit> Hits;
    private ARRaycastManager mRaycastManager;
    GameObject spawnedObject;
    static ARHitPoint ARHit;
    public static ARHitPoint Ins { get { return ARHit; } }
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
        // Plane polygons, plane bounds and feature points are all accepted, so a hit can land even
        // where no plane has been found yet.
        if (mRaycastManager.Raycast(touchPos, Hits, TrackableType.PlaneWithinPolygon | TrackableType.PlaneWithinBounds | TrackableType.FeaturePoint))
        {
            return Hits[0].pose;
        }
        return GetUsePose(touchPos);
    }
    // 采用屏幕到世界的映射获取位置,用于无平面情况
    Pose GetUsePose(Vector3 touchPos)
    {
        // A depth of 0.5 projects the touch half a unit along the camera's view ray.
        var getPos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 0.5f));
        // Adding 180 to the yaw turns the pose back toward the camera while keeping its pitch and
        // roll.
        var getRot = Quaternion.Euler(Camera.main.transform.eulerAngles.x, Camera.main.transform.eulerAngles.y + 180f, Camera.main.transform.eulerAngles.z);
        return new Pose(getPos, getRot);
    }
}
