using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Keeps a particle system's sorting order in step with its depth in the arena: farther
	/// objects (larger z) draw first.
	/// </summary>
	public class ParticleSystemAutoDepth : MonoBehaviour
	{
		public int baseDepth;
		public int setDepth;
		public float depthScale = 100f;

		private ParticleSystemRenderer _renderer;

		void LateUpdate()
		{
			if (_renderer == null)
			{
				_renderer = GetComponent<ParticleSystemRenderer>();
			}
			if (_renderer != null)
			{
				_renderer.sortingOrder = baseDepth + setDepth - Mathf.RoundToInt(transform.position.z * depthScale);
			}
		}
	}
}
