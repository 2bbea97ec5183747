namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// What the team screen's camera is centred on: nothing picked yet, the whole team, the
	/// princess alone or the fighters.
	/// </summary>
	public enum TeamEditCenteredState
	{
		None,
		Entire,
		Princess,
		Fighters,
	}
}
