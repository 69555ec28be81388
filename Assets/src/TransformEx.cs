/*
 * A depth-first search for a descendant by name. Each level checks direct children with Find, then
 * recurses into each child in order, returning the first match or null.
 */
using UnityEngine;
using UnityEngine.UI;


public static class TransformEx
{
    public static Transform FindInChildren(this Transform trans, string name)
    {
        Transform _inst = null;

        _inst = trans.Find(name);
        if (_inst == null)
        {
            foreach (Transform child in trans)
            {
                _inst = FindInChildren(child, name);
                if (_inst != null)
                    return _inst;
            }
        }
        return _inst;
    }
}
