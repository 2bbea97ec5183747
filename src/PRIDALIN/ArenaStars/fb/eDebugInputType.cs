/*
 * Debug commands run from None at 0 to TestLog at 21. The values follow declaration order, so
 * inserting a command renumbers every command after it.
 */
namespace PRIDALIN.ArenaStars.fb
{
	//===============================================================================================//
	public enum eDebugInputType
	{
		None,
		AIDisabled,
		PrincessGodMode,
		EngineGodMode,
		TeamFighterGodMode,
		InfiniteMana,
		NoCoolDown,
		NoTimeLimit,
		NoKillLimit,
		KOPrincess,
		KOEngine,
		LevelUp,
		ChangeKOs,
		SummonTF,
		UseAbility,
		SummonAnyCard,
		DamageUnit,
		NoRespawning,
		ToggleBrainless,
		TeleportUnit,
		KOTroops,
		TestLog,
	}
}
//===============================================================================================//
