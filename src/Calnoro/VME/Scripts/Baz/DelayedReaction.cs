using System.Collections;
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Reacts delay seconds after React, as a coroutine on the MonoBehaviour it is given. Its Init
    /// and React hide the base ones, so they are only reached through this type.
    /// </summary>
    public abstract class DelayedReaction : Reaction
    {
        public float delay;

        protected WaitForSeconds wait;

        public new void Init()
        {
            wait = new WaitForSeconds(delay);
            SpecificInit();
        }

        public new void React(MonoBehaviour monoBehaviour)
        {
            monoBehaviour.StartCoroutine(ReactCoroutine());
        }

        protected IEnumerator ReactCoroutine()
        {
            yield return wait;

            ImmediateReaction();
        }
    }
}
