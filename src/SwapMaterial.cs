/*
 * At start, picks one of seven replacement materials at random and registers it on the skeleton
 * animation as an override for the original material.
 */
using UnityEngine;
using Spine.Unity;

public class SwapMaterial : MonoBehaviour
{
	public Material originalMaterial;
	public Material replacementMaterialA;
	public Material replacementMaterialB;
	public Material replacementMaterialC;
	public Material replacementMaterialD;
	public Material replacementMaterialE;
	public Material replacementMaterialF;
	public Material replacementMaterialG;

	void Start()
	{
		Material random;
		
		// Integer Random.Range excludes its upper bound, so rng runs from 0 to 6, one value per
		// replacement material.
		int rng = Random.Range(0, 7);

		if(rng == 0)
		random = replacementMaterialA;
		else if(rng == 1)
		random = replacementMaterialB;
		else if(rng == 2)
		random = replacementMaterialC;
		else if(rng == 3)
		random = replacementMaterialD;
		else if(rng == 4)
		random = replacementMaterialE;
		else if(rng == 5)
		random = replacementMaterialF;
		else
		random = replacementMaterialG;


		GetComponent<SkeletonAnimation>().CustomMaterialOverride.Add(originalMaterial, random);
	}

	void Update()
	{
	}
}
