// Plain stand-in for Unity's Addressables package: keyed references, a catalog the host fills, loads that complete in a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // A class here (Unity's is a struct over one). Yieldable: a coroutine waits while it is not done.
    public class AsyncOperationHandle<T> : IEnumerator
    {
        Action<AsyncOperationHandle<T>> completed;

        public AsyncOperationStatus Status { get; private set; }
        public T Result { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;

        // Handlers run in the callbacks phase of a later frame, also those added after completion.
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add
            {
                if (IsDone)
                {
                    UnityEngine.AddressableAssets.Addressables.Later(null, () => value(this));
                }
                else
                {
                    completed += value;
                }
            }
            remove
            {
                completed -= value;
            }
        }

        internal void Finish(bool ok, T result)
        {
            Status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            Result = result;
            var c = completed;
            completed = null;
            c?.Invoke(this);
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public string AssetGUID => m_AssetGUID;

        public AsyncOperationHandle<T> LoadAssetAsync<T>() => Addressables.LoadAssetAsync<T>(this);
    }

    [Serializable]
    public class AssetReferenceT<T> : AssetReference where T : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public AsyncOperationHandle<T> LoadAssetAsync() => LoadAssetAsync<T>();
    }

    [Serializable]
    public class AssetReferenceTexture2D : AssetReferenceT<Texture2D>
    {
        public AssetReferenceTexture2D(string guid) : base(guid)
        {
        }
    }

    public static class Addressables
    {
        // Key -> asset, filled by the host; emptied when play mode is entered again.
        public static readonly Dictionary<string, object> Catalog = new Dictionary<string, object>();
        static readonly List<(int frame, Func<bool> ready, Action run)> pending = new List<(int, Func<bool>, Action)>();
        // The results of released handles: Unity may unload such an asset while it is still in use.
        public static readonly List<object> Released = new List<object>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.Tick += Step;
            Host.Resetting += () =>
            {
                Catalog.Clear();
                pending.Clear();
                Released.Clear();
            };
        }

        // Runs `run` on the Tick of a later frame, once `ready` (if any) holds.
        internal static void Later(Func<bool> ready, Action run) => pending.Add((Time.frameCount, ready, run));

        static void Step()
        {
            var due = new List<Action>();
            pending.RemoveAll(p =>
            {
                bool now = Time.frameCount > p.frame && (p.ready == null || p.ready());
                if (now)
                {
                    due.Add(p.run);
                }
                return now;
            });
            foreach (Action run in due)
            {
                try
                {
                    run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static string KeyOf(object key) => key is AssetReference r ? r.AssetGUID : key?.ToString();

        // Succeeds in a later frame when the catalog holds an asset of type T under the key, else fails.
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            var handle = new AsyncOperationHandle<T>();
            string k = KeyOf(key);
            Later(null, () =>
            {
                if (k != null && Catalog.TryGetValue(k, out object asset) && asset is T t)
                {
                    handle.Finish(true, t);
                }
                else
                {
                    Debug.LogError("Addressables: no asset of type " + typeof(T).Name + " under key '" + k + "'");
                    handle.Finish(false, default);
                }
            });
            return handle;
        }

        // Scene keys are the names of registered scenes; SceneManager does the load.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var handle = new AsyncOperationHandle<SceneInstance>();
            string name = KeyOf(key);
            AsyncOperation op = name == null ? null : SceneManager.LoadSceneAsyncInternal(name, loadMode);
            if (op == null)
            {
                Later(null, () => handle.Finish(false, default));
            }
            else
            {
                Later(() => op.isDone, () => handle.Finish(true, new SceneInstance { Scene = SceneManager.GetSceneByName(name) }));
            }
            return handle;
        }

        public static void Release<T>(AsyncOperationHandle<T> handle)
        {
            Released.Add(handle.Result);
        }

        public static void Release<T>(T obj)
        {
            Released.Add(obj);
        }
    }
}
