namespace PRIDALIN.ArenaStars.fb
{
	//===============================================================================================//
	public enum ePlayerType : sbyte
	{
		Unknown = 0,
		Player
		/* user input */, SimClient/* simulating a player for testing purposes through the UI (e.g. clicks/taps) */, AI
		/* simulating a player through the server controlled by C# code */
	}
	//===============================================================================================//
	public enum eGameState
	{
		/// <summary>
		/// Declared in match order, so comparisons by value follow the match's progress only while
		/// this order holds.
		/// </summary>
		NotInitialized,
		LoadingMatch,
		PreMatch,
		Match,
		Overtime,
		PostMatch,
		Ended
	}
	//===============================================================================================//
	public enum eGameInputType
	{
		/// <summary>
		/// None is zero, the default for an input with no type.
		/// </summary>
		None,
		Click,
		UseCard,
		UseAbility,
		Emote,
		LeaveTestDeck,
	}
	//===============================================================================================//
	public enum eGameMode : sbyte
	{
		/// <summary>
		/// Stored as sbyte; Regular is zero and therefore the default mode.
		/// </summary>
		Regular,
		TestDeck,
	}
}
//===============================================================================================//
