/*
 * Sub-filter kinds: None is 0, followed by five unit selection criteria.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eUnitSubFilterTypes
	{
		None,
		ClosestUnit,
		FurthestUnit,
		HighestHPUnit,
		LowestHPUnit,
		HighestManaCost,
	}
}
