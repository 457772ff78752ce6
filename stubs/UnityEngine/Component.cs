// Plain stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: messages, coroutines, Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool deferred; // created by a scene builder that still runs

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        /// <summary>
        /// This only compares strings, whereas Unity's CompareTag also logs an error when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal void Refresh()
        {
            if (!deferred)
                Sync();
        }

        // Hook: the object's state may have changed (go.Live, enabled, destroyed). MonoBehaviour
        // brings its Awake/OnEnable/OnDisable up to date; other components may keep registries.
        internal virtual void Sync() { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (!destroyed)
                    Refresh();
            }
        }

        public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        internal override void Sync()
        {
            if (destroyed)
                return;
            bool live = go.Live;
            if (live && !awoken)
            {
                awoken = true;
                Host.Call(this, "Awake", null, false);
                if (destroyed)
                    return;
                live = go.Live;
            }
            bool on = live && enabled;
            if (on && !onEnabled)
            {
                onEnabled = true;
                Host.Call(this, "OnEnable", null, false);
            }
            else if (!on && onEnabled)
            {
                onEnabled = false;
                Host.Call(this, "OnDisable", null, false);
            }
            if (!go.Live)
                Host.StopCoroutines(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => Host.StopCoroutines(this);

        /// <summary>
        /// When the invocation comes due, a method name the behaviour lacks is dropped silently in
        /// this stub; Unity logs that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation(this, methodName, Time.time + time, Time.frameCount));
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Only isDone is kept here; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        internal void Complete() => isDone = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal Coroutine parent;
        internal Func<bool> wait;
        internal bool done;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs to the next yield; decides what it waits on.
        internal void Step()
        {
            while (!done)
            {
                if (!Object.Alive(owner) || !owner.go.Live)
                {
                    done = true;
                    return;
                }
                frame = Time.frameCount;
                wait = null;
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    Finish();
                    return;
                }
                switch (routine.Current)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        wait = () => Time.time >= until;
                        return;
                    case Coroutine c:
                        if (c.done)
                            continue;
                        wait = () => c.done;
                        return;
                    case AsyncOperation op:
                        wait = () => op.isDone;
                        return;
                    case IEnumerator e:
                        Coroutine child = new Coroutine(owner, e) { parent = this };
                        Host.coroutines.Add(child);
                        child.Step();
                        if (child.done)
                            continue;
                        wait = () => child.done;
                        return;
                    default:
                        return;
                }
            }
        }

        void Finish()
        {
            done = true;
            if (parent != null && !parent.done && parent.wait != null && parent.wait())
                parent.Step();
        }
    }
}
