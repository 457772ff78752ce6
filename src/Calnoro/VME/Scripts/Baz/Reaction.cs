using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// One thing that happens when an interaction runs. Init is called once from the collection's
    /// Start; React runs the reaction at once.
    /// </summary>
    public abstract class Reaction : ScriptableObject
    {
        public void Init()
        {
            SpecificInit();
        }

        protected virtual void SpecificInit()
        {
        }

        public void React(MonoBehaviour monoBehaviour)
        {
            ImmediateReaction();
        }

        protected abstract void ImmediateReaction();
    }
}
