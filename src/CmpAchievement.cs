/*
 * A Unity behaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class CmpAchievement : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}
}
