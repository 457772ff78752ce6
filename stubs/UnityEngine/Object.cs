// Plain stand-in for the Unity engine's Object: names, destroyed-is-null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Deferred to the end of the frame.
        public static void Destroy(Object obj)
        {
            if (Alive(obj) && !Host.pendingDestroy.Contains(obj))
                Host.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go) && go.sceneData != null)
                Host.SetScene(go.transform.root.gameObject, SceneManagement.SceneManager.dontDestroy);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Host.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Host.Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Host.Clone(original, parent, true, position, rotation);

        // Active objects of loaded scenes (DontDestroyOnLoad included), never prefabs.
        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Host.FindAll(type))
                return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Component c in Host.FindAll(typeof(T)))
                list.Add((T)(Object)c);
            return list.ToArray();
        }
    }
}
