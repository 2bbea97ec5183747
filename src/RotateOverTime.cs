using UnityEngine;

public class RotateOverTime : MonoBehaviour 
{

	public Vector3 rotationDirection;
	public float smoothTime;
	float smooth;
	float convertedTime = 200f;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Example: smoothTime 1 and direction (0, 1, 0) turn 200 degrees per second about y.
		smooth = Time.deltaTime * smoothTime * convertedTime;
		transform.Rotate(rotationDirection * smooth);
	}
}
