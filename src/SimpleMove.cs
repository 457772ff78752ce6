/*
 * Each frame, orbits the world y axis at AngularSpeed degrees per second. It then snaps to the
 * surface hit by a ray cast down from one unit above.
 */
using UnityEngine;

public class SimpleMove : MonoBehaviour
{
	public float AngularSpeed = 1f;

	private void Update()
	{
		transform.RotateAround(Vector3.zero, Vector3.up , Time.deltaTime * AngularSpeed);
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit))
		{
			transform.position = hit.point;
		} 
	}
}
