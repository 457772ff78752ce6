/*
 * MonoBehaviour base class with no members, which the poster and video spawners derive from.
 */
using UnityEngine;

namespace Calnoro.VME.Spawners
{
    public class PrefabSpawner : MonoBehaviour
    {
    }
}
