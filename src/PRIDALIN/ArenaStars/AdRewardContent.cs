using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One step of the rewarded-ad ladder in the shop defs: the currency it pays.
	/// </summary>
	[Serializable]
	public class AdRewardContent
	{
		public eCurrencyType currency;
	}
}
