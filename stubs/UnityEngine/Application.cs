// Stand-in for the Unity engine (UnityEngine): the application, inspector attributes and the Android
// bridge, with only the members this project calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>A folder under the temp directory, made on first use.</summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GameClient")).FullName; }
        }

        /// <summary>There is no browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>A Java object on Android. There is no Android runtime here: every call answers default(T).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default(T);

        public void Dispose() { }
    }
}
