using UnityEngine;

/// <summary>
/// Empty placeholder for a friend entry.
/// </summary>
public class CmpFriend : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
