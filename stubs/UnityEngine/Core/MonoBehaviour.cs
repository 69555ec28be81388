// Stand-in for UnityEngine's MonoBehaviour and ScriptableObject, plus the lifecycle that sends their messages
// (found by reflection, private or public) in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnabledCalled, m_Started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Lifecycle.CallByName(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, c => c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.m_Name == methodName); }
        public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string m in new[] { "Awake", "OnEnable" })
            {
                MethodInfo mi = Lifecycle.FindMethod(type, m, 0, typeof(ScriptableObject));
                if (mi != null) Lifecycle.Call(so, mi);
            }
            return so;
        }
    }

    // Sends MonoBehaviour messages and tracks active/enabled transitions.
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly object[] s_NoArgs = new object[0];

        internal static Messages Of(MonoBehaviour mb)
        {
            Type t = mb.GetType();
            if (!s_Messages.TryGetValue(t, out Messages m))
            {
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                    FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnDisable = FindMethod(t, "OnDisable", 0),
                    OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0)
                };
                s_Messages[t] = m;
            }
            return m;
        }

        internal static MethodInfo FindMethod(Type t, string name, int argc, Type stop = null)
        {
            Type[] args = argc == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
            for (; t != null && t != (stop ?? typeof(MonoBehaviour)); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo m, params object[] args)
        {
            try
            {
                return m.Invoke(target, args.Length == 0 ? s_NoArgs : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) return Call(mb, m);
                    if (n == 1) return Call(mb, m, arg);
                }
            }
            return null;
        }

        internal static void Send(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            if (m != null && !mb.m_Destroyed) Call(mb, m, args);
        }

        // Awake (once) then OnEnable when the behaviour is enabled in an active hierarchy.
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, Of(mb).Awake);
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                Send(mb, Of(mb).OnEnable);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Send(mb, Of(mb).OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (GameObject.s_Suspend > 0 || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Wake(mb);
            else Disable(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (GameObject.s_Suspend > 0 || go.m_Template) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                Disable(mb);
                Scheduler.Stop(mb, r => true);
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                // Any other Object, such as a ScriptableObject, is only flagged as destroyed here,
                // with no messages sent, unlike Unity, which calls a ScriptableObject's OnDisable
                // and OnDestroy when it is destroyed.
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
            Host.s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                Scheduler.Stop(mb, r => true);
                Scheduler.CancelInvoke(mb, null);
                if (mb.m_Awoken) Send(mb, Of(mb).OnDestroy);
                Host.s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }
    }
}
