using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Data asset that DataResetter returns to its empty state when its scene starts.
    /// </summary>
    public abstract class ResettableScriptableObject : ScriptableObject
    {
        public abstract void Reset();
    }
}
