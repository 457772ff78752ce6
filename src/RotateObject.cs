/*
 * Spins the object endlessly around its local up axis, one full turn per 30 s.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    private void Start()
    {
        LeanTween.rotateAroundLocal(gameObject, Vector3.up, 360, 30f).setRepeat(-1);
    }
}
