using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One material replaced by another on a skeleton, used for the enemy team's look.
	/// </summary>
	[Serializable]
	public class UnitMaterialSwap
	{
		public Material OriginalMaterial;
		public Material NewMaterial;
	}
}
