using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Passed to the level-up screen: the card levelled, its level and card counts before and
	/// after, the stats that rose, the prop to cheer and where to point the camera, and what to
	/// do once the screen closes.
	/// </summary>
	public class LevelUpContent
	{
		public CardInst cardInst;
		public eSpineAnimationType[] cheerAnimSequence;
		public int currentLevel;
		public int finalLevel;
		public int xpAmountToSpawn;
		public int currentCardCount;
		public int finalCardCount;
		public int maxCardCount;
		public int nextCardCount;
		public bool maxed;
		public StatIncreaseContent[] statsIncreased;
		public SceneProp propToFocusOn;
		public Bounds boundsToFocusOn;
		public bool autoShowDontFocus;
		public Action onClose;
	}
}
