/*
 * Each frame, gets the tracked faces from the AR session. While the first face is tracking, it
 * moves this object to that face's pose and copies the face geometry into the mesh. When that face
 * is not tracking, the mesh is emptied; when no face comes back at all, the last mesh stays.
 */
using System.Collections.Generic;
using HuaweiARUnitySDK;
using UnityEngine;

public class ARFaceMeshManager : MonoBehaviour
{
    private List<ARFace> m_newFaces = new List<ARFace>();
    private Mesh faceMesh;
    private void Start()
    {
        // Reading MeshFilter.mesh gives this object its own mesh instance, which is cleared so
        // nothing shows until a face is tracked.
        faceMesh = GetComponent<MeshFilter>().mesh;
        faceMesh.Clear();
    }

    private void Update()
    {
        // get all ARFaces in the current frame and save to m_newFaces list
        m_newFaces.Clear();
        ARFrame.GetTrackables<ARFace>(m_newFaces, ARTrackableQueryFilter.ALL);
        if (m_newFaces.Count > 0)
        {
            if (m_newFaces[0].GetTrackingState() == ARTrackable.TrackingState.TRACKING)
            {
                _DrawFace(m_newFaces[0]);
                return;
            }
            faceMesh.Clear();
        }
    }

    private void _DrawFace(ARFace face)
    {
        Pose pose = face.GetPose();
        Vector3 tempV = pose.position;
        pose.position.x = tempV.x;
        pose.position.y = tempV.y;
        // Only z changes sign; x and y are copied unchanged.
        pose.position.z = -tempV.z;
        tempV = pose.rotation.eulerAngles;
        this.gameObject.transform.position = pose.position;
        this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(tempV.x, tempV.y, tempV.z));
        // render the mesh facegeometry of ARFace
        faceMesh.vertices = face.GetFaceGeometry().Vertices;
        // Vertices are assigned before UVs and triangles so the new indices refer to vertices that
        // already exist.
        faceMesh.uv = face.GetFaceGeometry().TextureCoordinates;
        faceMesh.triangles = face.GetFaceGeometry().TriangleIndices;
        faceMesh.RecalculateBounds();
        faceMesh.RecalculateNormals();
    }

}
