namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One stat row of the level-up screen: its name and icon, the value before and after the
	/// level, whether a rise is good news, and how many decimals the value shows.
	/// </summary>
	public class StatIncreaseContent
	{
		public string statName;
		public string statIcon;
		public float currentAmount;
		public float finalValue;
		public bool positive;
		public int decimalPoints;
	}
}
