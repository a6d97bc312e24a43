// Stand-in for Unity's Java bridge: there is no Java side here, so calls are logged and answer default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject " + className);
        }

        public void CallStatic(string methodName, params object[] args) => Debug.Log("AndroidJavaObject " + className + "." + methodName);

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Debug.Log("AndroidJavaObject " + className + "." + fieldName);
            return default;
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
