using UnityEngine;

/// <summary>
/// Empty placeholder for a row of equipment slots.
/// </summary>
public class CmpEquipmentSlotRow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
