/*
 * Saves and restores whether behaviourToSave is enabled, under a key made from its name, its
 * runtime type name and uniqueIdentifier. When no entry is stored, Load leaves the behaviour as it
 * is.
 */
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    public class BehaviourEnableStateSaver : Saver
    {
        public Behaviour behaviourToSave;

        protected override string SetKey()
        {
            return behaviourToSave.name + behaviourToSave.GetType().FullName + uniqueIdentifier;
        }

        protected override void Save()
        {
            saveData.Save(key, behaviourToSave.enabled);
        }

        protected override void Load()
        {
            var loaded = false;
            if (saveData.Load(key, ref loaded))
            {
                behaviourToSave.enabled = loaded;
            }
        }
    }
}
