using UnityEngine;

/// <summary>
/// Empty placeholder for a guild member entry.
/// </summary>
public class CmpGuildMember : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
