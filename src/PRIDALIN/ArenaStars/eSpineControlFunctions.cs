//===============================================================================================//
namespace PRIDALIN.ArenaStars
{
	public enum eSpineControlFunctions
	{
		/// <summary>
		/// None is 0 and the default, and Create through PlayAnimation take 1 to 4 in order.
		/// </summary>
		None,
		Create,
		Destroy,
		SetToEnd,
		PlayAnimation,
	}
}
//===============================================================================================//
