using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音效: Call is the ring of a call, Xunjian the alert for a new help request.
/// </summary>
public enum SoundID
{
    Call,
    Xunjian
}

/// <summary>
/// 声音管理: each sound loops on its own AudioSource until it is stopped. The clips are
/// Resources "Sound/&lt;SoundID&gt;".
/// </summary>
public static class SoundManager
{
    static GameObject _go;
    static Dictionary<SoundID, AudioSource> _dic = new Dictionary<SoundID, AudioSource>();

    public static void PlaySound(SoundID id)
    {
        AudioSource source;
        if (_go == null)
        {
            _go = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(_go);
            _dic.Clear();
        }
        if (!_dic.TryGetValue(id, out source))
        {
            source = _go.AddComponent<AudioSource>();
            source.clip = Resources.Load("Sound/" + id) as AudioClip;
            source.loop = true;
            _dic.Add(id, source);
        }
        source.Play();
    }

    public static void StopSound(SoundID id)
    {
        AudioSource source;
        if (_go != null && _dic.TryGetValue(id, out source))
        {
            source.Stop();
        }
    }
}
