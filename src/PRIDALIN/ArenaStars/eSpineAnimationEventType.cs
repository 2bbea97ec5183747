//===============================================================================================//
namespace PRIDALIN.ArenaStars
{
	public enum eSpineAnimationEventType
	{
		None,
		Finished,
		Attack,
		Cast,
		Sound,
		Appear,
		Burrow,
		StartTransform,
		EndTransform,
		Explode,
        DroneSpawn,
		MineSpawn,
		MissileSpawn,

        /// <summary>
        /// Spawn_Star is 13, directly after MissileSpawn. Attack2, Attack3 and Attack4 are 15, 16
        /// and 17, so they are not adjacent to Attack at 2.
        /// </summary>
        Spawn_Star,
        Effect,
        Attack2,
        Attack3,
        Attack4,
	}
}
//===============================================================================================//
