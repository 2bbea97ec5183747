/*
 * Fog modes stored as a uint: None is 0, Linear 1, Exponential 2 and ExponentialSquared 3.
 */
namespace PRIDALIN.ArenaStars.fb
{
	//===============================================================================================//
	public enum UnityFogMode : uint
	{
		None,
		Linear,
		Exponential,
		ExponentialSquared,
	}
}
//===============================================================================================//
