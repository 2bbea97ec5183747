/*
 * At start, varies a Spine object so copies do not move in step: a 50% chance of a horizontal
 * flip, a time scale from 0.8 to 1.2, and a jump ahead on track 0.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SpineObjectRandomize : MonoBehaviour {
	private SkeletonAnimation skeletonAnimation;
	public Spine.AnimationState spineAnimationState;
	public Skeleton skeleton;
	// Use this for initialization
	void Start () {
		skeletonAnimation = GetComponent<SkeletonAnimation> ();
		spineAnimationState = skeletonAnimation.AnimationState;
		skeleton = skeletonAnimation.Skeleton;
		
		if(Random.Range(0,100) < 50)
		{
			skeleton.FlipX = true;
		}
		spineAnimationState.TimeScale = Random.Range(0.8f,1.2f);
		
		TrackEntry TrackToDelay = skeletonAnimation.state.GetCurrent(0);
		// Integer Random.Range gives a whole number from 0 to 59.
		TrackToDelay.TrackTime = Random.Range (0,60);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
