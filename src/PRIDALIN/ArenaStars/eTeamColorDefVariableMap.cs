using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Names a team color slot set, with This at 0 followed by nine color entries.
	/// </summary>
	public enum eTeamColorDefVariableMap
	{
		This,
		ColorTint,
		EngineParticleColor,
		PrincessSpotlightColor,
		EngineExplosionColor,
		UnitDeathSparklesColor,
		EngineFlashColor,
		EngineProjectileColor,
		PrincessGhostColor,
		PrincessSpawnColor,
	}
}
