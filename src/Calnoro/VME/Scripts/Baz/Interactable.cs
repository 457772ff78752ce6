/*
 * Runs the first condition collection, in array order, whose CheckAndReact returns true. Only when
 * none does, or the array is empty, does defaultReactionCollection react.
 */
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    public class Interactable : MonoBehaviour
    {
        public Transform interactionLocation;
        public ConditionCollection[] conditionCollections = new ConditionCollection[0];
        public ReactionCollection defaultReactionCollection;

        public void Interact()
        {
            for (int i = 0; i < conditionCollections.Length; i++)
            {
                if (conditionCollections[i].CheckAndReact())
                {
                    return;
                }
            }

            defaultReactionCollection.React();
        }
    }
}
