// Stand-in for UnityEngine.Android and the AndroidJava* bridge: a desktop player has no runtime permissions
// (all granted) and no Java VM; the bridge logs each call and returns default values so a stray call does not crash,
// except that a Java object is handed back as a handle (an AndroidJavaObject named after the member) for the next call.
using System;

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        // not in Unity (the project calls it); the same Android permission as Microphone
        public const string RecordAudio = "android.permission.RECORD_AUDIO";
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string CoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return true;
        }

        public static void RequestUserPermission(string permission)
        {
        }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Skip(methodName);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Skip<ReturnType>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Skip(methodName);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Skip<ReturnType>(methodName);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return Skip<FieldType>(fieldName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Skip<FieldType>(fieldName);
        }

        void Skip(string member)
        {
            Debug.LogWarning("AndroidJavaObject is only available on Android: " + className + "." + member + " skipped");
        }

        T Skip<T>(string member)
        {
            Skip(member);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
