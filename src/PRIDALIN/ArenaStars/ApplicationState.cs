namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Where the application is: loading, on the main screen, searching for a match, or in one.
	/// </summary>
	public enum ApplicationState
	{
		Loading,
		MainScreen,
		SearchingForMatch,
		InBattle,
	}
}
