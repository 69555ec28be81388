/*
 * Records marks placed on a tracked object so they can be undone one at a time. GetScr finds the
 * SignMapping whose mSignTracker is the given object, or makes a new "SignM" child under the root.
 * AddSign puts marks under a child named mrootName beneath the tracker. Revoke destroys the newest
 * mark, and when no marks are left it destroys both the tracker and this mapping. Destroying the
 * mapping also destroys the tracker through OnDestroy.
 */
using UnityEngine;


/// <summary>
/// 设还原给定的物体
/// </summary>
public class SignMapping : MonoBehaviour
{
    /// <summary>
    /// 需要还原的物体
    /// </summary>
    [HideInInspector]
    public GameObject mSignTracker;

    

    /// <summary>
    /// Find matches only direct children of the tracker, so marks go under the first child with
    /// this name.
    /// </summary>
    private string mrootName = "Sign-aAa=Root";
    /// <summary>
    /// 添加标记
    /// </summary>
    public void AddSign(GameObject _obj)
    {
        // If the tracker is gone, CheckTracker destroys this mapping and the mark is not attached.
        if(!CheckTracker())
            return;

        if (mSignTracker.transform.Find(mrootName) == null)
        {
            GameObject tGo = new GameObject(mrootName);
            tGo.transform.SetParent(mSignTracker.transform);
        }

        // The new mark becomes the last child, which is the one Revoke removes first.
        _obj.transform.parent = mSignTracker.transform.Find(mrootName).transform;
    }

    /// <summary>
    /// 撤销标记
    /// </summary>
    public bool Revoke()
    {
        if (!CheckTracker())
            return false;


        if (mSignTracker.transform.Find(mrootName) == null)
        {
            Clear();
            return false;
        }

        Transform _root = mSignTracker.transform.Find(mrootName);

        // With nothing left to undo, the mapping and its tracker are destroyed and false is
        // returned.
        if (_root.childCount ==0)
        {
            Clear();
            return false;
        }

        Destroy(_root.GetChild(_root.childCount-1).gameObject);

        return true;
    }

    /// <summary>
    /// 清除标记，摧毁自身
    /// </summary>
    public void Clear()
    {
        if (mSignTracker != null)
        {
            GameObject.Destroy(mSignTracker);
        }
        GameObject.Destroy(this.gameObject);
    }

    private bool CheckTracker()
    {
        if (mSignTracker == null)
        {
            // A mapping whose tracker is gone destroys itself.
            GameObject.Destroy(this.gameObject);
            return false;
        }
        return true;
    }

    private void OnDestroy()
    {
        if (mSignTracker != null)
        {
            GameObject.Destroy(mSignTracker);
        }
    }

    public static SignMapping GetScr(GameObject _obj,GameObject _root)
    {
        // This searches the whole hierarchy under _root and returns the first mapping whose
        // tracker matches.
        SignMapping[] maps = _root.GetComponentsInChildren<SignMapping>();

        for(int i = 0; i < maps.Length; i++ )
        {
            if(maps[i].mSignTracker == _obj)
            {
                return maps[i];
            }
        }


        GameObject newOBj = new GameObject("SignM");
        newOBj.transform.SetParent(_root.transform);

        SignMapping newMap = newOBj.AddComponent<SignMapping>();
        newMap.mSignTracker = _obj;

        return newMap;

    }
}
