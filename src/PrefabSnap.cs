/*
 * Runs in edit mode as well. Once the game is playing, Start destroys its whole game object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PrefabSnap : MonoBehaviour
{
    private float snapRange = .75f;

    public GameObject prefabObject;
    private Transform targetStart;

    private void Start()
    {
        if (Application.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
