// Stand-in for NatCorder 1.7 (video recording): recorders and inputs hold their settings and record nothing;
// FinishWriting creates an empty .mp4 under Application.persistentDataPath and returns its path.
using System;
using System.IO;
using System.Threading.Tasks;
using NatCorder.Clocks;
using UnityEngine;

namespace NatCorder
{
    public interface IMediaRecorder
    {
        Task<string> FinishWriting();
    }

    public sealed class MP4Recorder : IMediaRecorder
    {
        public readonly int pixelWidth;
        public readonly int pixelHeight;
        readonly float frameRate;
        readonly int sampleRate;
        readonly int channelCount;
        readonly int bitrate;
        readonly int keyframeInterval;

        public MP4Recorder(int width, int height, float framerate, int sampleRate = 0, int channelCount = 0, int bitrate = (int)(960 * 540 * 11.4f), int keyframeInterval = 3)
        {
            pixelWidth = width;
            pixelHeight = height;
            frameRate = framerate;
            this.sampleRate = sampleRate;
            this.channelCount = channelCount;
            this.bitrate = bitrate;
            this.keyframeInterval = keyframeInterval;
        }

        public Task<string> FinishWriting()
        {
            string path = Path.Combine(Application.persistentDataPath, "recording_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".mp4");
            File.Create(path).Dispose();
            return Task.FromResult(path);
        }
    }
}

namespace NatCorder.Clocks
{
    public interface IClock
    {
        long timestamp { get; }
    }
}

namespace NatCorder.Inputs
{
    // Would commit the cameras' frames to the recorder; here it holds them.
    public sealed class CameraInput : IDisposable
    {
        readonly IMediaRecorder recorder;
        readonly IClock clock;
        readonly Camera[] cameras;

        public CameraInput(IMediaRecorder recorder, IClock clock, params Camera[] cameras)
        {
            this.recorder = recorder;
            this.clock = clock;
            this.cameras = cameras;
        }

        public void Dispose()
        {
        }
    }

    // Would commit the audio source's samples to the recorder; here it holds them.
    public sealed class AudioInput : IDisposable
    {
        readonly IMediaRecorder recorder;
        readonly IClock clock;
        readonly AudioSource audioSource;
        readonly bool mute;

        public AudioInput(IMediaRecorder recorder, IClock clock, AudioSource audioSource, bool mute = false)
        {
            this.recorder = recorder;
            this.clock = clock;
            this.audioSource = audioSource;
            this.mute = mute;
        }

        public void Dispose()
        {
        }
    }
}

namespace NatCorder.Internal
{
    // Marks members with the key of their documentation entry.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class Doc : Attribute
    {
        public readonly string summary;

        public Doc(string summary)
        {
            this.summary = summary;
        }
    }
}
