using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Sits beside an Interactable with the reactions to run when all its conditions hold.
    /// </summary>
    public class ConditionCollection : MonoBehaviour
    {
        public Condition[] requiredConditions = new Condition[0];
        public ReactionCollection reactionCollection;

        /// <summary>
        /// Returns false, without reacting, as soon as one condition is not satisfied. With no
        /// conditions it always reacts.
        /// </summary>
        public bool CheckAndReact()
        {
            for (int i = 0; i < requiredConditions.Length; i++)
            {
                if (!requiredConditions[i].satisfied)
                {
                    return false;
                }
            }

            if (reactionCollection)
            {
                reactionCollection.React();
            }

            return true;
        }
    }
}
