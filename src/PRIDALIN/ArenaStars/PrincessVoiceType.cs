namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The moments a princess speaks. PrincessDef.PlayVoice picks the line for each type.
	/// </summary>
	public enum PrincessVoiceType
	{
		Spawn,
		Move,
		Attack,
		TapAttack,
		TakeDamage,
		Ability_1,
		Ability_2,
		Ability_3,
		KO,
		FinalKO,
		Victory,
		Equiped,
		MatchFound,
	}
}
