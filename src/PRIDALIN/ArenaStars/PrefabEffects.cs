using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The game def's entry for one prefab effect type: our team's prefab, the other team's
	/// variant (optional) and how long an instance lives.
	/// </summary>
	[Serializable]
	public class PrefabEffects
	{
		public ePrefabEffectType type;
		public PrefabEffect prefab;
		public PrefabEffect theirPrefab;
		/// <summary>
		/// Seconds an instance lives. 0 or less: until its particle systems have died out.
		/// </summary>
		public float lifeTime;
		/// <summary>
		/// A looping effect lives until it is killed.
		/// </summary>
		public bool loop;
	}
}
