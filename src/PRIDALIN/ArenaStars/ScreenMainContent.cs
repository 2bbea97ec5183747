namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Passed to the main screen: the inner screen it opens on.
	/// </summary>
	public class ScreenMainContent
	{
		public eMainSelectionType startingScreen;
	}
}
