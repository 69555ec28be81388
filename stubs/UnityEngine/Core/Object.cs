// Stand-in for UnityEngine.Object: fake null after Destroy, Instantiate as a serialized deep copy, Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original is GameObject sg ? sg : (original as Component)?.gameObject;
            if ((object)srcRoot == null)
            {
                // An Object that is neither a GameObject nor a Component is copied shallowly here,
                // so reference-type fields stay shared with the original and no Awake or OnEnable
                // runs, unlike Unity, which makes a serialized deep copy.
                Object plain = (Object)original.MemberwiseClone();
                plain.m_InstanceID = ++s_NextId;
                plain.m_Name = original.name + "(Clone)";
                return plain;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            GameObject.s_Suspend++;
            try
            {
                copy = CopyTree(srcRoot, map);
                copy.name = srcRoot.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldStays);
                foreach (var pair in map)
                {
                    if (pair.Key is Component sc && !(sc is Transform)) CopyComponent(sc, (Component)pair.Value, map);
                }
            }
            finally
            {
                GameObject.s_Suspend--;
            }
            if (copy.activeInHierarchy) Lifecycle.Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_Active = src.m_Active;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.CopyFrom(src.transform);
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                map[c] = dst.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            CopyFields(src, dst, src.GetType(), map, 0);
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!IsSerializable(f.FieldType, depth)) continue;
                    object v = f.GetValue(src);
                    if (v == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        // Unity's serializer never leaves these null: "" and empty arrays, lists and objects.
                        if (f.FieldType == typeof(string)) f.SetValue(dst, "");
                        else if (f.FieldType.IsArray) f.SetValue(dst, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (!f.FieldType.IsValueType && f.FieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            f.SetValue(dst, Activator.CreateInstance(f.FieldType, true));
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.FieldType, v, map, depth));
                }
            }
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (depth > 7) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || IsUnityEvent(t)) return false;
            // Any non-generic struct counts as serializable here, unlike Unity, which serializes
            // custom structs only when they are marked Serializable.
            if (t.IsValueType) return !t.IsGenericType;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly;
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Name == "UnityEventBase") return true;
            }
            return false;
        }

        static object CopyValue(Type t, object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
            if (t.IsArray)
            {
                var src = (Array)v;
                Type et = t.GetElementType();
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(et, src.GetValue(i), map, depth + 1), i);
                return arr;
            }
            if (v is IList list)
            {
                Type et = t.GetGenericArguments()[0];
                var dst = (IList)Activator.CreateInstance(t);
                foreach (object item in list) dst.Add(CopyValue(et, item, map, depth + 1));
                return dst;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            CopyFields(v, copy, t, map, depth + 1);
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return copy;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) { Lifecycle.DestroyNow(obj); }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so both overloads destroy alike,
        /// unlike Unity, which refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Lifecycle.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            // A child object marks its root as kept here, unlike Unity, which acts only on root
            // GameObjects and on components of root GameObjects, and only warns for any other
            // object.
            if (go != null) go.transform.root.gameObject.m_Kept = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Host.s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (Object o in FindObjectsOfType(typeof(T))) result.Add((T)o);
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in Host.s_Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result.ToArray();
        }
    }}
