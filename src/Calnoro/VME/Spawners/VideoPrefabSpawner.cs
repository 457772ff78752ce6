/*
 * Subclass of PrefabSpawner that declares no members of its own.
 */
using UnityEngine;

namespace Calnoro.VME.Spawners 
{
    public class VideoPrefabSpawner : PrefabSpawner
    {

    }
}
