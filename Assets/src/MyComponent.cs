/*
 * Checks AR availability at start and enables the ARSession only when the state is Ready or later,
 * showing a tip for each of three outcomes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class MyComponent : MonoBehaviour
{
    [SerializeField]
    ARSession m_Session;

    void Awake()
    {
        m_Session.matchFrameRate = false; // you may decide to set this to true, but not setting it will make it work
    }

    IEnumerator Start()
    {
        // The check is awaited only while availability is still unknown.
        if ((ARSession.state == ARSessionState.None) ||
            (ARSession.state == ARSessionState.CheckingAvailability))
        {
            yield return ARSession.CheckAvailability();
        }

        if (ARSession.state == ARSessionState.NeedsInstall)
        {
            UserLoad.Ins.ShowTips("缺少ARCore插件");
            m_Session.enabled = false;
        }
        else if (ARSession.state >= ARSessionState.Ready)
        {
            m_Session.enabled = true;
            UserLoad.Ins.ShowTips("支持AR");
        }
        else {
            UserLoad.Ins.ShowTips("不支持AR");
            m_Session.enabled = false;
        }
    }
}
