/*
 * Rotates the object every frame by Amt degrees per second on each axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour 
{
	public Vector3 Amt;

	void Update()
	{
		transform.Rotate (Amt * Time.deltaTime);
	}
}
