/*
 * Unit variable slots, with This at 0 followed by eight named entries.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eUnitVariableMap
	{
		This,
		Attributes,
		Position,
		Team,
		Animations,
		TeamColors,
		FacingDirection,
		FacingNormal,
		Parent,
	}
}
