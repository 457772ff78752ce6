/*
 * Holds an ordered list of reactions and runs all of them in array order. Start initialises each
 * reaction, and React runs each one with this collection as its argument.
 */
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    public class ReactionCollection : MonoBehaviour
    {
        public Reaction[] reactions = new Reaction[0];

        private void Start()
        {
            for (int i = 0; i < reactions.Length; i++)
            {
                // A DelayedReaction is called through that type, so its own Init and React are the
                // ones bound. Other reactions are called through Reaction.
                DelayedReaction delayedReaction = reactions[i] as DelayedReaction;
                if (delayedReaction)
                {
                    delayedReaction.Init();
                }
                else
                {
                    reactions[i].Init();
                }
            }
        }

        public void React()
        {
            for (int i = 0; i < reactions.Length; i++)
            {
                DelayedReaction delayedReaction = reactions[i] as DelayedReaction;
                if (delayedReaction)
                {
                    delayedReaction.React(this);
                }
                else
                {
                    reactions[i].React(this);
                }
            }
        }
    }
}
