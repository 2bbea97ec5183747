namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Anything with a facing that effects can follow.
	/// </summary>
	public interface IDirectional
	{
		eUnitFacingDirection FacingDirection();
	}
}
