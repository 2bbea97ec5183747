/*
 * Rolls and pitches this object every frame from the horizontal and vertical input axes.
 */
using UnityEngine;
public class BankCamera : MonoBehaviour {
	void Update () {
		float ver = Input.GetAxis ("Vertical");
		float hor = Input.GetAxis ("Horizontal");
			transform.Rotate(Vector3.forward, -hor);
			transform.Rotate(Vector3.right, ver);
	}
}
