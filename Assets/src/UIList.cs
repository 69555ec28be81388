using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 列表: shows one row per data item. Each row is a copy of the child "Templete" put under the
/// child "Content" (or beside the template), with the renderer T added. Rows are kept and reused:
/// SetData hands the new items to the existing rows first, and ClearItems only disables them.
/// </summary>
public class UIList : MonoBehaviour
{
    public Transform itemTemplete;
    public Transform itemContainer;

    /// <summary>
    /// The items of the last SetData; null before the first one and after ClearItems.
    /// </summary>
    public IList dataProvider { get; private set; }

    List<UIListItemRenderer> _items = new List<UIListItemRenderer>();

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (itemTemplete == null)
        {
            itemTemplete = transform.FindInChildren("Templete");
        }
        if (itemTemplete == null)
        {
            Debug.LogWarning("UIList: no Templete under " + name);
            return;
        }
        if (itemContainer == null)
        {
            Transform content = transform.FindInChildren("Content");
            itemContainer = content != null ? content : itemTemplete.parent;
        }
        // The template itself is never a row.
        itemTemplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置数据: one row of renderer T per item, in order.
    /// </summary>
    public void SetData<T>(IList list) where T : UIListItemRenderer
    {
        if (itemTemplete == null || itemContainer == null)
        {
            Init();
            if (itemTemplete == null)
            {
                return;
            }
        }
        dataProvider = list;
        int count = list == null ? 0 : list.Count;
        for (int i = 0; i < count; i++)
        {
            T item = i < _items.Count && _items[i] != null ? _items[i] as T : null;
            if (item == null)
            {
                GameObject go = Instantiate(itemTemplete.gameObject, itemContainer);
                go.name = itemTemplete.name + i;
                // Activated before the renderer is added, so its Awake runs before SetData
                // (when the list itself is active).
                go.SetActive(true);
                item = go.GetComponent<T>();
                if (item == null)
                {
                    item = go.AddComponent<T>();
                }
                item.uiList = this;
                if (i < _items.Count)
                {
                    if (_items[i] != null)
                    {
                        Destroy(_items[i].gameObject);
                    }
                    _items[i] = item;
                }
                else
                {
                    _items.Add(item);
                }
            }
            else
            {
                item.gameObject.SetActive(true);
            }
            item.SetData(list[i]);
        }
        for (int i = count; i < _items.Count; i++)
        {
            if (_items[i] != null)
            {
                _items[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 清空列表: disables every row (they are kept for the next SetData).
    /// </summary>
    public void ClearItems()
    {
        dataProvider = null;
        foreach (UIListItemRenderer item in _items)
        {
            if (item != null)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Selects a row and unselects the others.
    /// </summary>
    public void SelectItem(UIListItemRenderer item)
    {
        foreach (UIListItemRenderer other in _items)
        {
            if (other != item && other != null && other.isSelect)
            {
                other.UnSelect();
            }
        }
        item.Select();
    }

    public void SelectItemByIndex(int index)
    {
        if (index >= 0 && index < ActiveCount())
        {
            SelectItem(_items[index]);
        }
    }

    /// <summary>
    /// The index of the selected row, or -1.
    /// </summary>
    public int IndexSelected()
    {
        int count = ActiveCount();
        for (int i = 0; i < count; i++)
        {
            if (_items[i].isSelect)
            {
                return i;
            }
        }
        return -1;
    }

    int ActiveCount()
    {
        return dataProvider == null ? 0 : Mathf.Min(dataProvider.Count, _items.Count);
    }
}
