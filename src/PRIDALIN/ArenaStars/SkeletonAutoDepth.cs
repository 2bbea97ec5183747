using UnityEngine;
using UnityEngine.Rendering;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Keeps a skeleton's sorting order in step with its depth in the arena: farther objects
	/// (larger z) draw first. The order goes on the object's sorting group when it has one, else
	/// on its renderer.
	/// </summary>
	public class SkeletonAutoDepth : MonoBehaviour
	{
		public int baseDepth;
		/// <summary>
		/// Extra order on top of the base, e.g. an effect's sort offset.
		/// </summary>
		public int setDepth;
		public float depthScale = 100f;

		private SortingGroup _group;
		private MeshRenderer _renderer;

		public void UpdateBaseDepth(int depth)
		{
			baseDepth = depth;
			Apply();
		}

		void LateUpdate()
		{
			Apply();
		}

		void Apply()
		{
			int order = baseDepth + setDepth - Mathf.RoundToInt(transform.position.z * depthScale);
			if (_group == null)
			{
				_group = GetComponent<SortingGroup>();
			}
			if (_group != null)
			{
				_group.sortingOrder = order;
				return;
			}
			if (_renderer == null)
			{
				_renderer = GetComponent<MeshRenderer>();
			}
			if (_renderer != null)
			{
				_renderer.sortingOrder = order;
			}
		}
	}
}
