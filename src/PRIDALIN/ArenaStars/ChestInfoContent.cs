/*
 * Holds a chest instance and its definition, two Action callbacks and two flags;
 * showPurchaseButton starts true.
 */
using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class ChestInfoContent
	{
		public ChestInst inst;
		public ChestDef def;
		public Action onPurchaseClick;
		public Action closeCallback;
		public bool isBountyChest;
		public bool showPurchaseButton = true;
	}
}
