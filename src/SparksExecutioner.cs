/*
 * Destroys its game object Lifetime seconds after Start.
 */
using UnityEngine;

public class SparksExecutioner : MonoBehaviour
{
	public float Lifetime = 1f;

	private void Start()
	{
		Invoke("Kill", Lifetime);
	}

	private void Kill()
	{
		Destroy(gameObject);
	}
}
