namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Where a screen or popup is in its life: moving in, shown and taking input, shown under
	/// another UI, or moving out.
	/// </summary>
	public enum DisplayState
	{
		Hidden,
		TransitioningIn,
		Focused,
		Unfocused,
		TransitioningOut,
	}
}
