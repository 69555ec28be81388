using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理: opens screens by name. A screen is the prefab Resources holds under its name; it is
/// instantiated once under the UI root and kept, so a second Show reuses it. A screen whose Hide
/// destroyed it is made anew on the next Show.
/// </summary>
public static class UIManager
{
    public const string ROOT_NAME = "UIRoot";

    static Dictionary<string, UIBase> _dic = new Dictionary<string, UIBase>();
    static GameObject _root;

    /// <summary>
    /// The UI root: the scene's "UIRoot" if there is one, otherwise a new Canvas; kept across scenes.
    /// </summary>
    static Transform Root
    {
        get
        {
            if (_root == null)
            {
                _root = GameObject.Find(ROOT_NAME);
                if (_root == null)
                {
                    _root = new GameObject(ROOT_NAME);
                    _root.AddComponent<Canvas>();
                }
                Object.DontDestroyOnLoad(_root);
            }
            return _root.transform;
        }
    }

    /// <summary>
    /// 显示界面, handing data to its Show. A screen without a view is reported, not thrown.
    /// </summary>
    public static void Show(string name, object data = null)
    {
        UIBase ui;
        _dic.TryGetValue(name, out ui);
        if (ui == null)
        {
            GameObject prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                Debug.LogWarning("UIManager: no view for " + name);
                return;
            }
            GameObject go = Object.Instantiate(prefab, Root);
            go.name = name;
            ui = go.GetComponent<UIBase>();
            if (ui == null)
            {
                Debug.LogWarning("UIManager: view " + name + " has no UIBase");
                Object.Destroy(go);
                return;
            }
            _dic[name] = ui;
        }
        // The newest screen is drawn on top.
        ui.transform.SetAsLastSibling();
        ui.Show(data);
    }

    /// <summary>
    /// 隐藏界面, if it is open.
    /// </summary>
    public static void Hide(string name)
    {
        if (isShow(name))
        {
            _dic[name].Hide();
        }
    }

    /// <summary>
    /// 隐藏所有界面: each open screen's Hide runs, so screens stop what they started.
    /// </summary>
    public static void HideAll()
    {
        foreach (string name in new List<string>(_dic.Keys))
        {
            Hide(name);
        }
    }

    public static bool isShow(string name)
    {
        UIBase ui;
        return _dic.TryGetValue(name, out ui) && ui != null && ui.gameObject.activeSelf;
    }
}
