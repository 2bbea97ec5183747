using UnityEngine;

public class SpineAnimationRandomize : MonoBehaviour 
{

	public float speed;
	public bool loop;
	
	public string[] animationName = new string[4];
	
	// Use this for initialization
	void Start () 
	{
		var skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
		// Integer Random.Range excludes the maximum, so variant is 0, 1 or 2.
		int variant = Random.Range(0,3);
		skeletonAnimation.state.SetAnimation(0, animationName[variant], loop).timeScale = speed;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
