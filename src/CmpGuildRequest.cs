using UnityEngine;

/// <summary>
/// Empty placeholder for a guild join request.
/// </summary>
public class CmpGuildRequest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
