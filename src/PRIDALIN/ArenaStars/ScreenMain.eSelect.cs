namespace PRIDALIN.ArenaStars
{
	public partial class ScreenMain
	{
		/// <summary>
		/// The main screen's inner screens under their short names, as constants of
		/// eMainSelectionType so they can label switch cases on ScreenMain.selected.
		/// </summary>
		public static class eSelect
		{
			public const eMainSelectionType None = eMainSelectionType.None;
			public const eMainSelectionType Home = eMainSelectionType.Home;
			public const eMainSelectionType Team = eMainSelectionType.Team;
			public const eMainSelectionType Store = eMainSelectionType.Store;
		}
	}
}
