// Stand-in for the Unity engine (UnityEngine): the engine stand-in's Android bridge — AndroidJavaObject and
// AndroidJavaClass. Unity's documented behaviour, only what the game calls. There is no Java VM here, as in
// Unity on any platform but Android: making one throws. The game reaches it only behind
// `Application.platform == RuntimePlatform.Android`, which never holds here.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { throw NoJava(); }

        internal static Exception NoJava() { return new PlatformNotSupportedException("AndroidJavaObject: there is no Java VM; Android calls work only on Android."); }

        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }

        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }

        public T GetStatic<T>(string fieldName) { throw NoJava(); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base() { }
    }
}
