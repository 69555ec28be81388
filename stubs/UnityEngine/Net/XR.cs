// Stand-in for AR Foundation (UnityEngine.XR.ARFoundation / ARSubsystems): AR is not supported on this
// desktop player, so availability checks end at once with ARSessionState.Unsupported and raycasts hit nothing.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARSubsystems
{
    [System.Flags]
    public enum TrackableType
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        PlaneEstimated = 8,
        Planes = 15,
        FeaturePoint = 16,
        Image = 32,
        Face = 64,
        All = 127
    }
}

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSessionState
    {
        None = 0,
        Unsupported = 1,
        CheckingAvailability = 2,
        NeedsInstall = 3,
        Installing = 4,
        Ready = 5,
        SessionInitializing = 6,
        SessionTracking = 7
    }

    public sealed class ARSession : MonoBehaviour
    {
        public static ARSessionState state { get; private set; }

        [SerializeField] bool m_MatchFrameRate = true;

        public bool matchFrameRate { get { return m_MatchFrameRate; } set { m_MatchFrameRate = value; } }

        public static IEnumerator CheckAvailability()
        {
            state = ARSessionState.Unsupported;
            yield break;
        }

        public static IEnumerator Install()
        {
            state = ARSessionState.Unsupported;
            yield break;
        }
    }

    public struct ARRaycastHit
    {
        public Pose pose { get; private set; }
    }

    public sealed class ARRaycastManager : MonoBehaviour
    {
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            hitResults.Clear();
            return false;
        }
    }
}
