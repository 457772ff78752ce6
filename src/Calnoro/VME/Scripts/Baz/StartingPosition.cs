using System.Collections.Generic;
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// A named spot where the player can be placed when a room loads. Only enabled markers are
    /// found.
    /// </summary>
    public class StartingPosition : MonoBehaviour
    {
        public string startingPointName;

        private static List<StartingPosition> allStartingPositions = new List<StartingPosition>();

        private void OnEnable()
        {
            allStartingPositions.Add(this);
        }

        private void OnDisable()
        {
            allStartingPositions.Remove(this);
        }

        /// <summary>
        /// Returns the first marker with that name, or null when there is none.
        /// </summary>
        public static Transform FindStartingPosition(string pointName)
        {
            for (int i = 0; i < allStartingPositions.Count; i++)
            {
                if (allStartingPositions[i].startingPointName == pointName)
                {
                    return allStartingPositions[i].transform;
                }
            }

            return null;
        }
    }
}
