/*
 * Three variable slots: This is 0, Animation is 1 and Facing is 2.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eUnitAniamtionVariableMap
	{
		This,
		Animation,
		Facing,
	}
}
