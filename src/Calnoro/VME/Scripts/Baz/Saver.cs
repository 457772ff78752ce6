using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Restores a piece of room state when the room starts and stores it just before the room is
    /// unloaded, under a key each saver builds for itself.
    /// </summary>
    public abstract class Saver : MonoBehaviour
    {
        public string uniqueIdentifier;
        public SaveData saveData;

        protected string key;

        protected abstract string SetKey();

        protected abstract void Save();

        protected abstract void Load();

        private void Start()
        {
            key = SetKey();
            Load();
            SceneController.Instance.BeforeSceneUnload += Save;
        }

        private void OnDestroy()
        {
            if (SceneController.Instance)
            {
                SceneController.Instance.BeforeSceneUnload -= Save;
            }
        }
    }
}
