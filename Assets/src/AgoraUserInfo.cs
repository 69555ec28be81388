/*
 * Holds a user id, a video mode and two uint-to-bool maps; AddTarget inserts a new id or
 * overwrites the flag of an existing one, so each id keeps only its latest flag.
 */
using System.Collections.Generic;

public class AgoraUserInfo
{
    public uint uid;
    public VideoMode videoMode;//视频模式，发送方和收取方
    public Dictionary<uint, bool> sendTargets = new Dictionary<uint, bool>();//能发送视频的对象
    public Dictionary<uint, bool> Recipients = new Dictionary<uint, bool>();
    public AgoraUserInfo(uint _uid)
    {
        uid = _uid;
    }

    public void AddTarget(uint id, bool send = true)
    {
        if (!sendTargets.ContainsKey(id))
        {
            sendTargets.Add(id, send);
        }
        else
        {
            sendTargets[id] = send;
        }
    }
}
