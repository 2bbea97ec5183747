namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A card button of the battle HUD: which card the slot holds, seconds of cooldown left, and
	/// whether the server lets it be played now.
	/// </summary>
	public class ArenaStarCardButtonData
	{
		public int slotIndex;
		public int cardDefId;
		public float cooldown;
		public bool canUse;
	}
}
