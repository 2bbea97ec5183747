// Stand-in for the Spine runtime's Unity side (Spine.Unity, Spine.Unity.Modules): skeleton assets and the components that play them each frame.
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Spine.Unity
{
	/// <summary>The materials of a skeleton's texture atlas.</summary>
	public class AtlasAsset : Object
	{
		public Material[] materials = new Material[0];
	}

	/// <summary>An exported skeleton. The stand-in has no exported file to read: its data starts with no bones and makes each animation asked for, with the default length.</summary>
	public class SkeletonDataAsset : Object
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];

		SkeletonData mData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			return mData ??= new SkeletonData { Name = name };
		}
	}

	/// <summary>Plays a skeleton's animations on its object: builds the skeleton and animation state from the asset, moves the state on each frame, and puts the atlas materials (after any overrides) on the object's renderer.</summary>
	public class SkeletonAnimation : MonoBehaviour
	{
		/// <summary>Set on the prefab; a prefab made without art gets a blank asset, as though its art were missing.</summary>
		public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
		public float timeScale = 1f;
		/// <summary>Whether the colours are sent premultiplied by alpha.</summary>
		public bool pmaVertexColors = true;

		[SerializeField] string _animationName;

		Skeleton mSkeleton;
		Spine.AnimationState mState;
		readonly Dictionary<Material, Material> mOverrides = new Dictionary<Material, Material>();

		public Skeleton skeleton => mSkeleton;
		public Skeleton Skeleton => mSkeleton;
		public Spine.AnimationState state => mState;
		public Spine.AnimationState AnimationState => mState;
		bool valid => mSkeleton != null;

		/// <summary>Materials drawn in place of the atlas's own: key the atlas material, value its replacement.</summary>
		public Dictionary<Material, Material> CustomMaterialOverride => mOverrides;

		/// <summary>The animation on track 0. Setting a different name plays it there, looping; an empty one clears the track.</summary>
		public string AnimationName
		{
			get
			{
				if (!valid)
					return _animationName;
				TrackEntry e = mState.GetCurrent(0);
				return e == null ? null : e.Animation.Name;
			}
			set
			{
				if (value == AnimationName)
					return;
				_animationName = value;
				if (!valid)
					return;
				if (string.IsNullOrEmpty(value))
					mState.ClearTracks();
				else
					mState.SetAnimation(0, value, true);
			}
		}

		void Awake()
		{
			Initialize(false);
		}

		/// <summary>Builds the skeleton and state from skeletonDataAsset (afresh when <paramref name="overwrite"/>); with no asset there is neither. The starting animation, if any, loops on track 0.</summary>
		public void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			mSkeleton = null;
			mState = null;
			if (skeletonDataAsset == null)
				return;
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			mSkeleton = new Skeleton(data);
			mState = new Spine.AnimationState(data);
			if (!string.IsNullOrEmpty(_animationName))
				mState.SetAnimation(0, _animationName, true);
		}

		/// <summary>Stops every track and puts the skeleton back in its setup pose.</summary>
		public void ClearState()
		{
			if (!valid)
				return;
			mState.ClearTracks();
			mSkeleton.SetToSetupPose();
		}

		public void Update()
		{
			Update(Time.deltaTime);
		}

		/// <summary>Moves the animations on by <paramref name="deltaTime"/> seconds (times timeScale) and poses the skeleton.</summary>
		public void Update(float deltaTime)
		{
			if (!valid)
				return;
			mState.Update(deltaTime * timeScale);
			mState.Apply(mSkeleton);
		}

		/// <summary>Where the mesh would be built: the renderer is given the atlas materials, each swapped for its override if there is one.</summary>
		public void LateUpdate()
		{
			if (!valid || skeletonDataAsset == null)
				return;
			MeshRenderer r = GetComponent<MeshRenderer>();
			if (r == null)
				return;
			var mats = new List<Material>();
			foreach (AtlasAsset atlas in skeletonDataAsset.atlasAssets)
				if (atlas != null)
					foreach (Material m in atlas.materials)
						mats.Add(m != null && mOverrides.TryGetValue(m, out Material o) ? o : m);
			r.sharedMaterials = mats.ToArray();
		}
	}
}

namespace Spine.Unity.Modules
{
	/// <summary>Leaves fading copies of the skeleton behind it while enabled (nothing is drawn here).</summary>
	public class SkeletonGhost : MonoBehaviour
	{
		/// <summary>Seconds between copies.</summary>
		public float spawnRate = 0.05f;
		public int maximumGhosts = 10;
		/// <summary>How fast each copy fades out.</summary>
		public float fadeSpeed = 10f;
	}
}
