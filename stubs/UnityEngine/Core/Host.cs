// Stand-in for Unity's player loop: the host program configures paths and runs frames in simulated time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameTime = 1f / 30f;
        public static int PendingIO;
        public static bool RealTime;    // every frame takes FrameTime of real time, as a player on a screen does
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_NextFrame;
        public static bool QuitRequested;
        public static string WebCamImagePath = Environment.GetEnvironmentVariable("UNITY_WEBCAM_IMAGE");

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly MainThreadContext s_Context = new MainThreadContext();

        public static void Configure(string dataPath, string persistentDataPath = null)
        {
            Application.s_DataPath = Path.GetFullPath(dataPath);
            if (persistentDataPath != null)
            {
                Application.s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
                Directory.CreateDirectory(Application.s_PersistentDataPath);
            }
            PlayerPrefs.s_Prefs = null;
            if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(s_Context);
            Resources.s_Cache.Clear();
        }

        public static void Frame()
        {
            if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(s_Context);
            if (RealTime)
            {
                // The frame's work counts in its time: sleep only what is left of it.
                double left = s_NextFrame - s_Clock.Elapsed.TotalSeconds;
                if (left > 0) Thread.Sleep((int)(left * 1000));
                s_NextFrame = Math.Max(s_NextFrame, s_Clock.Elapsed.TotalSeconds) + FrameTime;
            }
            else if (PendingIO > 0) Thread.Sleep((int)(FrameTime * 1000f));
            Time.Advance(FrameTime);
            MonoBehaviour[] all = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed) continue;
                mb.m_Started = true;
                System.Reflection.MethodInfo start = Lifecycle.Of(mb).Start;
                object r = start != null ? Lifecycle.Call(mb, start) : null;
                if (r is System.Collections.IEnumerator e && mb.m_EnabledCalled) mb.StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per frame here and shares FrameTime with Update,
            // unlike Unity, which runs it zero or more times per frame on its own fixed timestep.
            Each(all, m => m.FixedUpdate);
            Each(all, m => m.Update);
            s_Context.Drain();
            Scheduler.RunFrame();
            Scheduler.RunInvokes();
            Each(all, m => m.LateUpdate);
            Scheduler.RunEndOfFrame();
            RunDestroys();
            SceneManager.RunPendingLoad();
            Input.EndFrame();
        }

        static void Each(MonoBehaviour[] all, Func<Lifecycle.Messages, System.Reflection.MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed) continue;
                System.Reflection.MethodInfo m = pick(Lifecycle.Of(mb));
                if (m != null) Lifecycle.Call(mb, m);
            }
        }

        static void RunDestroys()
        {
            while (true)
            {
                int i = s_PendingDestroys.FindIndex(p => p.Value <= Time.time + 0.0001f);
                if (i < 0) break;
                Object o = s_PendingDestroys[i].Key;
                s_PendingDestroys.RemoveAt(i);
                Lifecycle.DestroyNow(o);
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - 0.0001f;
            while (Time.unscaledTime < end) Frame();
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            float end = Time.unscaledTime + timeoutSeconds;
            while (true)
            {
                if (done()) return true;
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Awoken) Lifecycle.Send(mb, Lifecycle.Of(mb).OnApplicationQuit);
            }
            QuitRequested = true;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null) Lifecycle.DestroyNow(go);
            }
            // Loaded resources are assets, not scene objects: they outlive the reset, as statics holding them expect.
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroys.Clear();
            Scheduler.s_Routines.Clear();
            Scheduler.s_Invokes.Clear();
            s_Context.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            QuitRequested = false;
            WebCamTexture.s_Current = null;
            Screen.Reset();
            WebCamImagePath = Environment.GetEnvironmentVariable("UNITY_WEBCAM_IMAGE");
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in s_Objects)
            {
                if (go.transform == t) return i;
                if (go.transform.m_Parent == null) i++;
            }
            return -1;
        }

        // Runs async continuations posted from other threads on the frame loop, as Unity's context does.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }

            public override SynchronizationContext CreateCopy() { return this; }

            public void Drain()
            {
                int n = m_Queue.Count;
                while (n-- > 0 && m_Queue.TryDequeue(out var item))
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Clear()
            {
                while (m_Queue.TryDequeue(out _)) { }
            }
        }
    }
}
