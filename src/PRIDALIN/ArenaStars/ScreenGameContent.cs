namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Passed to the battle screen: the match it shows.
	/// </summary>
	public class ScreenGameContent
	{
		public Game game;
	}
}
