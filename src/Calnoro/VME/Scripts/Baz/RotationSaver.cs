/*
 * Saves and restores the world rotation of transformToSave. When no entry is stored, Load leaves
 * the rotation unchanged and the identity default is not applied.
 */
namespace Calnoro.VME.Scripts.Baz
{
    using UnityEngine;

    public class RotationSaver : Saver
    {
        public Transform transformToSave;

        protected override string SetKey()
        {
            return transformToSave.name + transformToSave.GetType().FullName + uniqueIdentifier;
        }

        protected override void Save()
        {
            saveData.Save(key, transformToSave.rotation);
        }

        protected override void Load()
        {
            Quaternion newRotation = Quaternion.identity;
            if (saveData.Load(key, ref newRotation))
            {
                transformToSave.rotation = newRotation;
            }
        }
    }
}
