using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The parts of the overlay HUD, as bits of a mask. ScreenOverlay shows every element whose
	/// bit is set and hides the rest. Some names are kept as a second spelling of the same bit.
	/// </summary>
	[Flags]
	public enum OverlayElementType
	{
		None = 0,

		// Main screen
		currencies = 1 << 0,
		playerProfileTab = 1 << 1,
		arenaContainer = 1 << 2,
		bountiesContainer = 1 << 3,
		testDeckContainer = 1 << 4,
		BackButton = 1 << 5,

		// Battle
		leftInfo = 1 << 6,
		rightInfo = 1 << 7,
		timer = 1 << 8,
		abilities = 1 << 9,
		teamFighters = 1 << 10,
		KOContainers = 1 << 11,

		Profile = playerProfileTab,
		Timer = timer,
		// The mana bar sits under the fighter cards and shows and hides with them.
		Mana = teamFighters,
	}
}
