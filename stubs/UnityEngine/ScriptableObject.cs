// Plain stand-in for the Unity engine's ScriptableObject: data objects made with CreateInstance (Awake, OnEnable).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.Call(so, "Awake", null, false);
            Host.Call(so, "OnEnable", null, false);
            return so;
        }
    }
}
