// Stand-in for HuaweiARUnitySDK (AR Engine): this desktop player has no AR session, so ARFrame reports no
// trackables and face tracking never starts.
using System.Collections.Generic;
using UnityEngine;

namespace HuaweiARUnitySDK
{
    public enum ARTrackableQueryFilter { NEW, ALL, UPDATED }

    public abstract class ARTrackable
    {
        public enum TrackingState { TRACKING, PAUSED, STOPPED }

        public abstract TrackingState GetTrackingState();
    }

    public class ARFaceGeometry
    {
        public Vector3[] Vertices { get; internal set; }
        public Vector2[] TextureCoordinates { get; internal set; }
        public int[] TriangleIndices { get; internal set; }
    }

    public class ARFace : ARTrackable
    {
        readonly ARFaceGeometry geometry = new ARFaceGeometry { Vertices = new Vector3[0], TextureCoordinates = new Vector2[0], TriangleIndices = new int[0] };

        internal ARFace()
        {
        }

        public override TrackingState GetTrackingState()
        {
            return TrackingState.STOPPED;
        }

        public Pose GetPose()
        {
            // Fixed at the origin with no rotation; the SDK returns the face's tracked pose.
            return new Pose(Vector3.zero, Quaternion.identity);
        }

        public ARFaceGeometry GetFaceGeometry()
        {
            return geometry;
        }
    }

    public static class ARFrame
    {
        public static void GetTrackables<T>(List<T> trackables, ARTrackableQueryFilter filter) where T : ARTrackable
        {
            trackables.Clear();
        }
    }
}
