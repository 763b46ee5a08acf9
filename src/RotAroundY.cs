/*
 * Spins its object about its local up axis at Rate degrees per second.
 */
using UnityEngine;

public class RotAroundY : MonoBehaviour {

	public float Rate = 360f;

 	private void Update() {
		this.transform.Rotate(Vector3.up, Time.deltaTime * Rate);
	}
}
