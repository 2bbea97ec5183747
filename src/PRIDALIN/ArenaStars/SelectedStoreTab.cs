namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The store's tabs, in the order of their sections (0 to 4); NONE while no tab is picked.
	/// </summary>
	public enum SelectedStoreTab
	{
		NONE = -1,
		Featured = 0,
		Deals = 1,
		Chests = 2,
		Currency = 3,
		FreeRewards = 4,
	}
}
