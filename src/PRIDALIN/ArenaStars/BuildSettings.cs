namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Build-time facts shown to the player.
	/// </summary>
	public static class BuildSettings
	{
		/// <summary>
		/// The client version; the same one the game hands to the api server when it starts.
		/// </summary>
		public const string VersionString = "0.10.3";
	}
}
