/*
 * Calls Reset on each listed scriptable object in Awake, before the Start methods of objects
 * loaded with it. A null array throws.
 */
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    public class DataResetter : MonoBehaviour
    {
        public ResettableScriptableObject[] resettableScriptableObjects;

        private void Awake()
        {
            for (int i = 0; i < resettableScriptableObjects.Length; i++)
            {
                resettableScriptableObjects[i].Reset();
            }
        }
    }
}
