// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: off the device no Java exists; calls do nothing and return default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Unlike Unity on Android, no Java object is made; calls only return default.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public T GetStatic<T>(string fieldName) => default(T);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
