/*
 * Moves this object along a list of points and makes CameraFollow track it. MovePath raises each
 * point by 1.6 units, places the object on the first point and starts following. Update then steps
 * toward the current point and picks the next one on arrival, while FixedUpdate turns toward the
 * heading that Update chose. ReMovePath replays the stored path from its start.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraAutoMove : MonoBehaviour
{

    private static CameraAutoMove _instance = null;
    private bool _isMoving = false;
    private int _index = 0;
    private Vector3[] _pathList = null;
    private Quaternion _targetQuaternion;
    public static CameraAutoMove GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
    }

    public void ReMovePath()
    {
        if (_pathList == null)
        {
            return;
        }
        _isMoving = true;
        _index = 0;
        this.transform.position = _pathList[0];
        this.transform.LookAt(_pathList[1]);
    }

    private Vector3 _offsetV = new Vector3(0, 1.6f, 0);
    /// <summary>
    /// A path with fewer than two points clears the stored path and stops movement, because the
    /// setup below needs a point at index 1 to look at.
    /// </summary>
    public void MovePath(List<Vector3> pathList,CameraFollowType type = CameraFollowType.Type1)
    {
        if (pathList != null && pathList.Count > 1)
        {
            _isMoving = true;
            _pathList = pathList.ToArray();
            for (int i = 0; i < _pathList.Length; i++)
            {
                // Example: the point (2, 0, 5) becomes (2, 1.6, 5).
                _pathList[i] += _offsetV;
            }
            _index = 0;
            this.transform.position = _pathList[0];
            this.transform.LookAt(_pathList[1]);
            CameraFollow.GetInstance().StartFollow(this.transform, type);
            return;
        }
        _pathList = null;
        _isMoving = false;

    }

    public void StopMove()
    {
        _isMoving = false;
        CameraFollow.GetInstance().StopFollow();
    }

    private void MovePoints()
    {
        var pos = _pathList[_index];
        // Moves at most 0.08 units per frame and lands exactly on the point once it is closer than
        // that, so a point 0.4 units away is reached after 5 frames.
        transform.position = Vector3.MoveTowards(transform.position, pos, 0.08f);
    }

    void Update()
    {
        if (_isMoving == false)
        {
            return;
        }
        if (transform.position != _pathList[_index])
        {
            MovePoints();
        }
        else
        {
            _index++;
            if (_index >= _pathList.Length)
            {
                _isMoving = false;
                return;
            }

            var pos = _pathList[_index];
            // The new heading is not applied here; FixedUpdate turns toward it gradually.
            _targetQuaternion = Quaternion.LookRotation(pos - transform.position);

        }
    }

    void FixedUpdate()
    {
        if (_isMoving == false)
        {
            return;
        }
        if (transform.rotation != _targetQuaternion)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, _targetQuaternion, Time.fixedDeltaTime * 5f);
        }

    }

}
