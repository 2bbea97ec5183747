using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Keeps a sprite's sorting order in step with its depth in the arena: farther objects (larger
	/// z) draw first. The order is the base depth plus setDepth minus z times depthScale.
	/// </summary>
	public class SpriteRendererAutoDepth : MonoBehaviour
	{
		public int baseDepth;
		public int setDepth;
		public float depthScale = 100f;

		private SpriteRenderer _renderer;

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
			if (_renderer == null)
			{
				_renderer = GetComponent<SpriteRenderer>();
			}
			if (_renderer != null)
			{
				_renderer.sortingOrder = baseDepth + setDepth - Mathf.RoundToInt(transform.position.z * depthScale);
			}
		}
	}
}
