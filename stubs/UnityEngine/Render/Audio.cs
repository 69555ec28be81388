// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener, AudioSettings, Microphone): values are held,
// nothing is heard; Microphone.Start hands out a clip of the asked length whose position follows real time.
using System;

namespace UnityEngine
{
    public enum AudioSpeakerMode
    {
        Mono = 1,
        Stereo = 2,
        Quad = 3,
        Surround = 4,
        Mode5point1 = 5,
        Mode7point1 = 6,
        Prologic = 7,
    }

    public sealed class AudioClip : Object
    {
        private float[] m_Data;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[Math.Max(0, lengthSamples * channels)] };
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            }
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            }
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_BypassEffects;
        [SerializeField] private bool m_BypassListenerEffects;
        [SerializeField] private bool m_BypassReverbZones;
        [SerializeField] private float m_SpatialBlend;
        private bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool bypassEffects { get { return m_BypassEffects; } set { m_BypassEffects = value; } }
        public bool bypassListenerEffects { get { return m_BypassListenerEffects; } set { m_BypassListenerEffects = value; } }
        public bool bypassReverbZones { get { return m_BypassReverbZones; } set { m_BypassReverbZones = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }
        public float time { get; set; }
        /// <summary>
        /// Nothing advances playback: time stays wherever it was set, and isPlaying stays true
        /// until Pause or Stop. In Unity a clip that does not loop stops by itself at its end.
        /// </summary>
        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = true; }
        /// <summary>
        /// The delay is ignored and playback counts as started at once, where Unity waits that many
        /// samples.
        /// </summary>
        public void Play(ulong delay) { m_Playing = true; }
        public void Pause() { m_Playing = false; }
        public void UnPause() { m_Playing = true; }
        public void Stop() { m_Playing = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { m_Playing = true; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSettings
    {
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        /// <summary>
        /// Fixed at Stereo whatever the output device, where Unity reports what the driver
        /// supports.
        /// </summary>
        public static AudioSpeakerMode driverCapabilities { get { return AudioSpeakerMode.Stereo; } }
    }

    public sealed class Microphone
    {
        private const string DeviceName = "StandIn Microphone";
        private static AudioClip s_Clip;
        private static bool s_Loop;
        private static float s_StartTime;

        public static string[] devices { get { return new[] { DeviceName }; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // The clip's samples stay zero, so GetData reads silence. The device name is ignored
            // and only one clip is held, so a second Start replaces the first recording.
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Loop = loop;
            s_StartTime = Time.realtimeSinceStartup;
            return s_Clip;
        }

        public static void End(string deviceName) { s_Clip = null; }
        public static bool IsRecording(string deviceName) { return s_Clip != null && (s_Loop || GetPosition(deviceName) < s_Clip.samples); }

        // Samples recorded so far (wrapping when looping).
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null || s_Clip.samples == 0)
            {
                return 0;
            }
            int position = (int)((Time.realtimeSinceStartup - s_StartTime) * s_Clip.frequency);
            return s_Loop ? position % s_Clip.samples : Math.Min(position, s_Clip.samples);
        }

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            // Both limits are always zero, which in Unity means the device takes any frequency.
            // The name is not checked here.
            minFreq = 0;
            maxFreq = 0;
        }
    }
}
