// Part of the stand-in for the Agora RTC Unity SDK: the channel that carries joins, leaves and data-stream
// messages between engines in different starts, through the replacement server (stubs/Server/Channel.cs).
// Its address is the setting "agoraChannelUrl" in StreamingAssets/settings.json; without it an engine stays
// alone in its channel. Requests run in order on a thread of their own, and what arrives waits in Incoming
// for the engine to raise it on the player loop. No video or audio is carried.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace agora_gaming_rtc
{
    internal sealed class AgoraChannel
    {
        [Serializable]
        class Entry
        {
            public string key;
            public string value;
        }

        [Serializable]
        class SettingsFile
        {
            public List<Entry> entries = new List<Entry>();
        }

        // What the server hands on: "joined", "offline" (reason) or "message" (streamId, data) from uid.
        [Serializable]
        public class Event
        {
            public string type;
            public uint uid;
            public int reason;
            public int streamId;
            public string data;
        }

        [Serializable]
        class Events
        {
            public List<Event> events = new List<Event>();
        }

        const int PollMilliseconds = 100;
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public readonly ConcurrentQueue<Event> Incoming = new ConcurrentQueue<Event>();

        readonly string address;
        readonly string channelName;
        readonly uint uid;
        readonly BlockingCollection<KeyValuePair<string, Dictionary<string, string>>> outgoing = new BlockingCollection<KeyValuePair<string, Dictionary<string, string>>>();
        readonly Thread thread;
        bool failing;

        // The channel's address from the settings, or null.
        public static string Address()
        {
            string path = Application.streamingAssetsPath + "/settings.json";
            if (!File.Exists(path))
            {
                return null;
            }
            SettingsFile file = JsonUtility.FromJson<SettingsFile>(File.ReadAllText(path));
            Entry entry = file == null || file.entries == null ? null : file.entries.Find(e => e.key == "agoraChannelUrl");
            return entry == null || string.IsNullOrEmpty(entry.value) ? null : entry.value.TrimEnd('/');
        }

        public AgoraChannel(string address, string channelName, uint uid)
        {
            this.address = address;
            this.channelName = channelName;
            this.uid = uid;
            Request("join", null, null);
            thread = new Thread(Run) { IsBackground = true, Name = "Agora channel " + channelName };
            thread.Start();
        }

        public void SendStreamMessage(int streamId, string data)
        {
            Request("send", streamId.ToString(), data);
        }

        // Leaves and waits (at most two seconds) until the leave has reached the server.
        public void Leave()
        {
            Request("leave", null, null);
            outgoing.CompleteAdding();
            thread.Join(2000);
        }

        void Request(string action, string streamId, string data)
        {
            var form = new Dictionary<string, string> { { "channel", channelName }, { "uid", uid.ToString() } };
            if (streamId != null)
            {
                form["streamId"] = streamId;
                form["data"] = data;
            }
            outgoing.Add(new KeyValuePair<string, Dictionary<string, string>>(action, form));
        }

        // Sends what is queued, in order, and asks for what is new when nothing is.
        void Run()
        {
            var poll = new KeyValuePair<string, Dictionary<string, string>>("poll", new Dictionary<string, string> { { "channel", channelName }, { "uid", uid.ToString() } });
            while (!outgoing.IsCompleted)
            {
                KeyValuePair<string, Dictionary<string, string>> next;
                if (!outgoing.TryTake(out next, PollMilliseconds))
                {
                    if (outgoing.IsCompleted)
                    {
                        break;
                    }
                    next = poll;
                }
                try
                {
                    HttpResponseMessage response = http.PostAsync(address + "/" + next.Key, new FormUrlEncodedContent(next.Value)).Result;
                    Events events = JsonUtility.FromJson<Events>(response.Content.ReadAsStringAsync().Result);
                    foreach (Event e in events.events)
                    {
                        Incoming.Enqueue(e);
                    }
                    failing = false;
                }
                catch (Exception e)
                {
                    // Said once a failing spell; the channel goes on asking.
                    if (!failing)
                    {
                        Debug.LogWarning("Agora channel " + channelName + ": " + next.Key + " failed: " + e.GetBaseException().Message);
                    }
                    failing = true;
                    Thread.Sleep(PollMilliseconds);
                }
            }
        }
    }
}
