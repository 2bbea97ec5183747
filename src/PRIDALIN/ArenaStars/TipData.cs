using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The loading tips still to show, kept in the local settings. The stack is refilled when the
	/// player's arena tier changes or the tips run out.
	/// </summary>
	[Serializable]
	public class TipData
	{
		public int currentPlayerTier;
		public Stack<string> currentTips;
	}
}
