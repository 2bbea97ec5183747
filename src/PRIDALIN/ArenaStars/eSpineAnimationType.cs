//===============================================================================================//
namespace PRIDALIN.ArenaStars
{
	public enum eSpineAnimationType
	{
			None,
			Idle,
			Move,
			Attack,
			Death,
			Victory,
			EngineDoorsOpen,
			EngineDoorsOpenIdle,
			EngineDoorsClose,
			EngineDoorsCloseIdle,
			/// <summary>
			/// Each ability declares Start, Idle and End in that order, so AbilityN_Start is 10 +
			/// 3(N−1); for example, Ability2_Start is 13.
			/// </summary>
			Ability1_Start,
			Ability1_Idle,
			Ability1_End, 
			Ability2_Start,
			Ability2_Idle,
			Ability2_End, 
			Ability3_Start,
			Ability3_Idle,
			Ability3_End,
			Hit, 
			Stun,
			Transmute_Begin, 
			Transmute_End,

			EngineStopFromWalk,
			ScreenTeamEdit,
			ScreenVersus,
		    EngineDestroyed,

			Defeat,
			Spawn,
			ChargeUp,
			ScreenBundle,

			MaskIdle,
			/// <summary>
			/// Count is 32, the number of members before it, and it keeps that meaning only while
			/// it stays last.
			/// </summary>
			Count,
	}
}
//===============================================================================================//
