/*
 * Shows a marker briefly: SetPostion moves and activates it with a countdown of mShowTime seconds,
 * which Update lowers each frame, hiding the object at zero.
 */
using UnityEngine;

public class PointUIControl : MonoBehaviour
{
    public float mShowTime = 2;

    public float mActiveDaly;



    public void SetPostion(Vector3 _pos)
    {
        transform.position = _pos;

        mActiveDaly = mShowTime;

        gameObject.SetActive(true);
    }

    public void SetColor(Color _col)
    {
        SpriteRenderer[] sprs = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach(SpriteRenderer _spr in sprs)
        {
            _spr.color = new Color(_col.r, _col.g, _col.b, 0.3f);
        }

        // GetComponentsInChildren also returns this object's own renderer, so this later
        // assignment raises its alpha from 0.3 to 0.5.
        gameObject.GetComponent<SpriteRenderer>().color = new Color(_col.r, _col.g, _col.b, 0.5f);
    }


    void Update()
    {
        if(mActiveDaly<=0)
        {
            gameObject.SetActive(false);
            return;
        }

        mActiveDaly -= Time.deltaTime;
    }
}
