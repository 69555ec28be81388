/*
 * Draws a textured quad over the full viewport after the camera renders. It uses a material built
 * from a shader that Start finds by name.
 */
using UnityEngine;

public class TestDrawLineOnUI : MonoBehaviour
{
    #region 直接自定义一个shader渲染

    public Shader shader;
    public Texture2D t2d;
    public Material mat;
    // Start is called before the first frame update
    void Start()
    {
        shader = Shader.Find("Custom/GLDrawLine");
        mat = new Material(shader);
        mat.mainTexture = t2d;
    }

    private void OnPostRender()
    {
        if (!mat)
        {
            Debug.LogError("Please Assign a material on the inspector");
            return;
        }
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadOrtho();
        // LoadOrtho maps 0..1 to the viewport, so these four corners cover the whole view at depth
        // 0.1. OnPostRender only runs when this component is on a camera.
        GL.Begin(GL.QUADS);
        GL.Vertex3(0, 0, 0.1f);
        GL.Vertex3(1, 0, 0.1f);
        GL.Vertex3(1, 1, 0.1f);
        GL.Vertex3(0, 1, 0.1f);
        GL.End();

        GL.PopMatrix();
    }

    #endregion



}
