namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Passed to the bundle popup: the offer and the player's state for it.
	/// </summary>
	public class PopupNewTierBundleContent
	{
		public IAPOfferDef offerDef;
		public PlayerOfferData playerOfferData;
	}
}
