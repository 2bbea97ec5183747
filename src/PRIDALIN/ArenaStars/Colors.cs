using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Shared UI tints.
	/// </summary>
	public static class Colors
	{
		/// <summary>
		/// Greys a widget out while keeping it opaque.
		/// </summary>
		public static readonly Color DISABLED_COLOR = new Color(0.35f, 0.35f, 0.35f, 1f);
		public static readonly Color NORMAL_COLOR = Color.white;
		public static readonly Color activeBlue = new Color(0.2f, 0.6f, 1f, 1f);
		public static readonly Color notActiveBlue = new Color(0.12f, 0.25f, 0.45f, 1f);
		public static readonly Color activePurple = new Color(0.67f, 0.33f, 0.93f, 1f);
		/// <summary>
		/// Half-transparent grey laid over a card while it cannot be used.
		/// </summary>
		public static readonly Color cooldownGray = new Color(0.2f, 0.2f, 0.2f, 0.6f);
	}
}
