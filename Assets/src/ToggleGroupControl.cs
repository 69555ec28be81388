/*
 * Shows and hides panels to match a group of toggles. Start first maps each child Toggle to the
 * sibling object of the same name, then hooks every toggle so its on/off state sets that object's
 * active state, and applies the current states at once. SwitchChoice turns on exactly one toggle
 * by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToggleGroupControl : MonoBehaviour
{
    /// <summary>
    /// Keyed by toggle GameObject name; names with no matching sibling are never stored, so their
    /// changes do nothing.
    /// </summary>
    Dictionary<string, GameObject> mChoiceObjDic = new Dictionary<string, GameObject>();

    void Start()
    {
        // InitData must run first so the map is filled before InitChoiceEvent applies the initial
        // states.
        InitData();

        InitChoiceEvent();
    }

    void InitData() 
    {
        Toggle[] tempArry = transform.GetComponentsInChildren<Toggle>();

        foreach (var item in tempArry)
        {
            AddChoiceObj(item.name);
        }
    }

    void InitChoiceEvent() 
    {
        Toggle[] tempArry = transform.GetComponentsInChildren<Toggle>();

        for (int i = 0;i< tempArry.Length;i++)
        {
            // item is declared inside the loop, so each listener captures its own toggle rather
            // than the last one.
            var item = tempArry[i];

            item.onValueChanged.AddListener((ison)=> {
                OnChoiceChange(ison, item.name);
            });

            // Syncs the panels to the toggles' starting states without waiting for a change event.
            OnChoiceChange(item.isOn, item.name);
        }
    }

    void OnChoiceChange(bool ison,string choice) {
        if (mChoiceObjDic.ContainsKey(choice)) {
            mChoiceObjDic[choice].SetActive(ison);
        }
    }

    void AddChoiceObj(string name) {
        // Searches under this object's parent, so the panels sit beside the toggle group rather
        // than inside it.
        Transform tempTran = transform.parent.Find(name);

        if (tempTran == null) {
            return;
        }

        if (!mChoiceObjDic.ContainsKey(name)) {
            mChoiceObjDic.Add(name, tempTran.gameObject);
        }
    }

    public void SwitchChoice(int _index) 
    {
        Toggle[] tempArry = transform.GetComponentsInChildren<Toggle>();

        int times = 0;

        foreach (var item in tempArry)
        {
            // With three toggles and index 1, the states become off, on, off; an out-of-range
            // index turns all of them off.
            item.isOn = times == _index;

            times++;
        }
    }

}
