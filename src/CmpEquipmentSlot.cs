using UnityEngine;

/// <summary>
/// Empty placeholder for an equipment slot.
/// </summary>
public class CmpEquipmentSlot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
