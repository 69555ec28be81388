/*
 * Manages a list container whose first child is a hidden template item. Initialisation deletes
 * every other child and hides the template, and a flag lets AddItemById run this setup itself when
 * it is called before Awake, for example on an inactive object. AddItemById maps an item id to
 * child id+1 and reuses that child when it exists. Otherwise it appends a clone of the template.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroupManager : MonoBehaviour
{
    /// <summary>
    /// Set once initialisation has run, so the setup is not repeated when Awake later fires after
    /// AddItemById already forced it.
    /// </summary>
    private bool mFinishInit;
    private GameObject mItem;
    private void Awake()
    {
        // Skips the setup when AddItemById has already forced it, so items added earlier are not
        // deleted.
        if (mFinishInit) return;
        mItem = transform.GetChild(0).gameObject;
        mItem.SetActive(false);
        InitGroup();
    }

    private void Start()
    {
        mFinishInit = true;
    }
    /// <summary>
    /// 准备参考Item
    /// </summary>
    void InitGroup()
    {
        // Walks backwards so the loop indexes stay valid while children are removed.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (i != 0)
            {
                // Destroy takes effect only at the end of the frame. Detaching first drops
                // childCount at once, so AddItemById sees the reduced list straight away.
                child.transform.SetParent(null, false);
                Destroy(child);
            }
        }
    }

    IEnumerator OnUIInitFinish()
    {
        yield return new WaitUntil(() => { return transform.GetComponent<RectTransform>().sizeDelta.x != 0; });
    }
    /// <summary>
    /// 添加一个视图在最后一个视图,建议从索引1往后使用
    /// </summary>
    public GameObject AddChildByOrder()
    {
        // Counts active children only; the hidden template is not counted, so with 2 shown items
        // this asks for id 2, which is child 3.
        return AddItemById(GetChildCount());
    }

    public GameObject AddItemById(int id)
    {
        // Forces the setup when this runs before Unity has called Awake, so the template exists.
        if(!mFinishInit)
        {
            Awake();
            Start();
        }
        GameObject go;
        // With the template plus two items (3 children), id 1 returns child 2, while id 2 or any
        // larger id appends a clone. Clones always go to the end, so a large id does not leave
        // gaps.
        if (id + 1 >= transform.childCount)
        {
            // The template is inactive, so the clone starts inactive and the caller must activate
            // it.
            go = Instantiate(mItem);
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
        }
        else
        {
            go = transform.GetChild(id + 1).gameObject;
        }
        return go;
    }

    /// <summary>
    /// The template is hidden as well, which it already is after initialisation.
    /// </summary>
    public void HideAllChild()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            child.SetActive(false);
        }
    }

    /// <summary>
    /// 暂时返回状态为true的孩子（typeitem孩子被先隐藏才返回0）
    /// </summary>
    /// <returns></returns>
    int GetChildCount()
    {
        // Counts children whose own active flag is set and ignores parent state. The hidden
        // template is not counted.
        int num = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.activeSelf) num++;
        }
        return num;
    }
}
