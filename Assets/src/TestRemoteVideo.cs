/*
 * Binds a VideoSurface to the uid in mUid; a uid of 0 also turns on local video streams.
 */
using UnityEngine;
using UnityEngine.UI;
using agora_gaming_rtc;

public class TestRemoteVideo : MonoBehaviour
{
    public VideoSurface mVsf = null;
    public uint mUid;

    public void SetVideoId()
    {
        mVsf.SetForUser(mUid);
        if (mUid==0)
        {
            AgoraManager.GetInstance().SetLocalVideoStreams(true);
        }
    }
}
