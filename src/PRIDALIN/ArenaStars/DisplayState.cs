namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Names for the states of a screen's life (UIBase.state) as the main screen reads them:
	/// Focused is the state in which it is shown and taking input.
	/// </summary>
	public static class DisplayState
	{
		public const UIBase.State Focused = UIBase.State.Active;
	}
}
