using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// A flag shared as an asset, e.g. "Door unlocked": satisfied tells whether it holds.
    /// </summary>
    [CreateAssetMenu(fileName = "Condition", menuName = "Calnoro/VME/Condition")]
    public class Condition : ScriptableObject
    {
        public bool satisfied;
    }
}
