/*
 * At start, registers two material overrides on the skeleton animation, each swapping an original
 * material for its paired replacement.
 */
using UnityEngine;
using Spine.Unity;

public class SwapMaterialToRed : MonoBehaviour
{
	public Material originalMaterialA;
	public Material originalMaterialB;
	public Material replacementMaterialA;
	public Material replacementMaterialB;
	void Start()
	{
		GetComponent<SkeletonAnimation>().CustomMaterialOverride.Add(originalMaterialA, replacementMaterialA);
		GetComponent<SkeletonAnimation>().CustomMaterialOverride.Add(originalMaterialB, replacementMaterialB);
	}
}
