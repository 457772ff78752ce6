/*
 * Holds one prefab reference, spawnedPrefabs, and defines no behaviour.
 */
using UnityEngine;


public class RezLocationGroupsPrefabSpawner : MonoBehaviour
{
    public GameObject spawnedPrefabs;
}
