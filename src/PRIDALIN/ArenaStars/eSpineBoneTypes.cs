//===============================================================================================//
namespace PRIDALIN.ArenaStars
{
	//================================================================//
	public enum eSpineBoneType
	{
		None,
		/// <summary>
		/// Melee and ranged points come as _0/_1 pairs with the values 1–2 and 3–4, and None at 0
		/// is the default.
		/// </summary>
		Melee_Point_0,
		Melee_Point_1,
		Ranged_Point_0,
		Ranged_Point_1,
		AttackBuff,
		SpeedBuff,
		HeadFX,
		DefenseCenter,
	    IronBall_Root,
	}
	//================================================================//

	//================================================================//
	public enum eSpineControlType
	{
		/// <summary>
		/// None is 0 here as well, so a new field of this type starts as None; ScreenShake is 5.
		/// </summary>
		None,
		GenEffect,
		PrefabEffect,
		ParticleEffect,
		Ghost,
		ScreenShake,
	}
	//================================================================//
}
//===============================================================================================//
