using UnityEngine;

/// <summary>
/// Empty placeholder for an event entry.
/// </summary>
public class CmpEvent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
