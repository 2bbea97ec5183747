using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A player of the match: who it is (from the join response) and its live state (from each
	/// frame's PlayerInfo). Mana is shown sliding from one frame's value to the next.
	/// </summary>
	public class PrincessPlayerData
	{
		public uint playerId;
		public int team;
		public string name;
		public ulong trophies;
		public uint playerLevel;
		public int profileIconId;

		public CardInst heroCard;
		public CardInst engineCard;
		public List<CardInst> equippedCards = new List<CardInst>();
		public List<ArenaStarCardButtonData> cardButtons = new List<ArenaStarCardButtonData>();
		public List<PrincessAbilityButtonData> abilityButtons = new List<PrincessAbilityButtonData>();

		/// <summary>
		/// The latest frame's mana; oldMana is where the slide towards it starts.
		/// </summary>
		public float mana;
		public float oldMana;
		public float maxMana;
		public int heroLives;
		public int xp;
		public bool playLevelUp;
		/// <summary>
		/// -1 when the deck has no next card; nextCardChanged is set by the frame that changed it.
		/// </summary>
		public int nextCardDefId = -1;
		public bool nextCardChanged;

		private float _lerpTime;
		private float _lerpElapsed;

		public PrincessPlayerData(BattlePlayerDef playerDef)
		{
			mana = playerDef.startMana;
			oldMana = playerDef.startMana;
			maxMana = playerDef.maxMana;
			heroLives = playerDef.heroLives;
		}

		/// <summary>
		/// The mana to show now, between oldMana and mana.
		/// </summary>
		public float Mana
		{
			get
			{
				if (_lerpTime <= 0f)
				{
					return mana;
				}

				return Mathf.Lerp(oldMana, mana, Mathf.Clamp01(_lerpElapsed / _lerpTime));
			}
		}

		public void Tick(float dt)
		{
			_lerpElapsed += dt;
		}

		/// <summary>
		/// Takes a frame's state as it is (the mana slide stops at mana).
		/// </summary>
		public void Update(MatchUpdate.PlayerInfo info)
		{
			_lerpTime = 0f;
			maxMana = info.maxMana;
			heroLives = info.heroLives;
			xp = info.xp;
			nextCardChanged = info.nextCardDefId != nextCardDefId;
			nextCardDefId = info.nextCardDefId;

			for (int i = 0; i < cardButtons.Count && i < info.cardButtons.Count; i++)
			{
				cardButtons[i].cardDefId = info.cardButtons[i].defId;
				cardButtons[i].cooldown = info.cardButtons[i].cooldown;
				cardButtons[i].canUse = info.cardButtons[i].canUse;
			}

			for (int i = 0; i < abilityButtons.Count && i < info.abilityButtons.Count; i++)
			{
				abilityButtons[i].cooldown = info.abilityButtons[i].cooldown;
				abilityButtons[i].canUse = info.abilityButtons[i].canUse;
				abilityButtons[i].lerping = false;
			}
		}

		/// <summary>
		/// Shows oldInfo's frame and slides mana and ability cooldowns towards newInfo's over
		/// deltaTime seconds.
		/// </summary>
		public void BeginNextLerp(float deltaTime, MatchUpdate.PlayerInfo oldInfo, MatchUpdate.PlayerInfo newInfo)
		{
			Update(oldInfo);

			oldMana = oldInfo.mana;
			mana = newInfo.mana;
			_lerpTime = deltaTime;
			_lerpElapsed = 0f;

			for (int i = 0; i < abilityButtons.Count && i < newInfo.abilityButtons.Count; i++)
			{
				abilityButtons[i].BeginLerp(newInfo.abilityButtons[i].cooldown, deltaTime);
			}
		}
	}
}
