/*
 * Saves and restores activeSelf for gameObjectToSave. GetType().FullName is always
 * UnityEngine.GameObject here, so the name and uniqueIdentifier are what keep keys apart.
 */
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    public class GameObjectActivitySaver : Saver
    {
        public GameObject gameObjectToSave;

        protected override string SetKey()
        {
            return gameObjectToSave.name + gameObjectToSave.GetType().FullName + uniqueIdentifier;
        }

        protected override void Save()
        {
            saveData.Save(key, gameObjectToSave.activeSelf);
        }

        protected override void Load()
        {
            var loaded = false;
            if (saveData.Load(key, ref loaded))
            {
                gameObjectToSave.SetActive(loaded);
            }
        }
    }
}
