/*
 * Serializable data holder: title, body, icon name, recharge label, ultimate flag.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class SmallInfoContent
	{
		public string title;
		public string body;
		public string iconName;
		public string rechargeLabel;
		public bool isUltimate;
	}
}
