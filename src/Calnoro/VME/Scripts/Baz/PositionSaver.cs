/*
 * Saves and restores the world position of transformToSave. The key includes the transform's
 * runtime type. When no entry is stored, Load leaves the position unchanged and the Vector3.zero
 * default is not applied.
 */
namespace Calnoro.VME.Scripts.Baz
{
    using UnityEngine;

    public class PositionSaver : Saver
    {
        public Transform transformToSave;

        protected override string SetKey()
        {
            return transformToSave.name + transformToSave.GetType().FullName + uniqueIdentifier;
        }

        protected override void Save()
        {
            saveData.Save(key, transformToSave.position);
        }

        protected override void Load()
        {
            Vector3 newPosition = Vector3.zero;
            if (saveData.Load(key, ref newPosition))
            {
                transformToSave.position = newPosition;
            }
        }
    }
}
