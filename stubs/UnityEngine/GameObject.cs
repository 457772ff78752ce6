// Plain stand-in for the Unity engine's GameObject: components, activity, tags, messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData; // null: a prefab (or a clone not yet placed)
        internal bool active = true, dying;

        /// <summary>
        /// As a plain field this accepts any string, unlike Unity's tag setter, which throws for a
        /// tag not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here, whereas Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.SetScene(this, Host.NewObjectScene());
        }

        internal GameObject(string name, bool raw)
        {
            this.name = name;
        }

        public Transform transform => (Transform)components[0];
        public Scene scene => new Scene(sceneData);
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        // Messages run only for objects in a loaded scene (not prefabs), active in the hierarchy.
        internal bool Live => sceneData != null && !dying && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in rc.types)
                    if (GetComponent(t) == null && !t.IsAbstract)
                        AddComponent(t);
            if (type == typeof(RectTransform))
                return Transform.SwapToRect(this);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Host.Deferring && sceneData != null)
                Host.Defer(c);
            c.Refresh();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (GameObject g in Host.Tree(this))
                if (includeInactive || g.activeInHierarchy)
                    list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Host.objects)
                if (g.tag == tag && g.sceneData.loaded && g.activeInHierarchy)
                    list.Add(g);
            return list.ToArray();
        }

        // Every behaviour of this (active) object with such a method, private included.
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Host.Send(this, methodName, null, false);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
