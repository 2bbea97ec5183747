using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A heroine in the princess roster: portrait, name and level, greyed out and locked when not
	/// owned, framed when selected, marked when she is the one in play, and with an upgrade button
	/// while her cards are enough for the next level.
	/// </summary>
	public class CmpPrincessRoster : TinyCmp
	{
		const string CMP_NAME = "CmpPrincessRoster";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D CmpPrincessRoster_BoxCollider2D;
		[NonSerialized] public BoxCollider2D UpgradeButton_BoxCollider2D;
		[NonSerialized] public TinyButton CmpPrincessRoster_TinyButton;
		[NonSerialized] public TinyButton UpgradeButton_TinyButton;
		[NonSerialized] public Transform CmpPrincessRoster_Transform;
		[NonSerialized] public Transform Portrait_Transform;
		[NonSerialized] public Transform Lock_Transform;
		[NonSerialized] public Transform Selected_Transform;
		[NonSerialized] public Transform InUse_Transform;
		[NonSerialized] public Transform UpgradeButton_Transform;
		[NonSerialized] public Transform LevelLabel_Transform;
		[NonSerialized] public UISprite Portrait_UISprite;
		[NonSerialized] public UILabel NameLabel_UILabel;
		[NonSerialized] public UILabel LevelLabel_UILabel;
		[NonSerialized] public UIWidget CmpPrincessRoster_UIWidget;

		[NonSerialized] public CardDef princessCardDef;
		[NonSerialized] public CardInst cardInst;

		private Action<CmpPrincessRoster> _onClick;
		private Action _onLevelUp;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpPrincessRoster_BoxCollider2D, "CmpPrincessRoster_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref UpgradeButton_BoxCollider2D, "UpgradeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref CmpPrincessRoster_TinyButton, "CmpPrincessRoster_TinyButton", dic);
			InstaFinderUtils.Set(ref UpgradeButton_TinyButton, "UpgradeButton_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpPrincessRoster_Transform, "CmpPrincessRoster_Transform", dic);
			InstaFinderUtils.Set(ref Portrait_Transform, "Portrait_Transform", dic);
			InstaFinderUtils.Set(ref Lock_Transform, "Lock_Transform", dic);
			InstaFinderUtils.Set(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set(ref InUse_Transform, "InUse_Transform", dic);
			InstaFinderUtils.Set(ref UpgradeButton_Transform, "UpgradeButton_Transform", dic);
			InstaFinderUtils.Set(ref LevelLabel_Transform, "LevelLabel_Transform", dic);
			InstaFinderUtils.Set(ref Portrait_UISprite, "Portrait_UISprite", dic);
			InstaFinderUtils.Set(ref NameLabel_UILabel, "NameLabel_UILabel", dic);
			InstaFinderUtils.Set(ref LevelLabel_UILabel, "LevelLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpPrincessRoster_UIWidget, "CmpPrincessRoster_UIWidget", dic);
		}

		public static CmpPrincessRoster Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpPrincessRoster>(ref prefab, CMP_NAME, parent) as CmpPrincessRoster;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.CmpPrincessRoster_TinyButton.clickCallback = cmp.Clicked;
				cmp.UpgradeButton_TinyButton.clickCallback = cmp.ClickedUpgrade;
			}
			return cmp;
		}

		/// <summary>
		/// A null instance is a heroine the player does not own yet.
		/// </summary>
		public void SetContent(CardDef cardDef, CardInst inst, Action<CmpPrincessRoster> onClick)
		{
			princessCardDef = cardDef;
			cardInst = inst;
			_onClick = onClick;

			bool owned = inst != null;
			Portrait_UISprite.spriteName = cardDef.IconName;
			Portrait_UISprite.color = owned ? Color.white : Colors.DISABLED_COLOR;
			NameLabel_UILabel.text = cardDef.Name;
			Lock_Transform.SetActive(!owned);
			LevelLabel_Transform.SetActive(owned);
			LevelLabel_UILabel.text = owned ? TinyLoc.GetText("generic_level").Replace("{LEVEL}", inst.level.ToString()) : string.Empty;
			UpgradeButton_Transform.SetActive(CanUpgrade());
		}

		/// <summary>
		/// selected frames the row; inUse marks the heroine the player plays with.
		/// </summary>
		public void SetSelected(bool selected, bool inUse)
		{
			Selected_Transform.SetActive(selected);
			InUse_Transform.SetActive(inUse);
		}

		/// <summary>
		/// onLevelUp runs after the heroine has been levelled up from this row's button.
		/// </summary>
		public void SetUpgradeButton(Action onLevelUp)
		{
			_onLevelUp = onLevelUp;
			UpgradeButton_Transform.SetActive(CanUpgrade());
		}

		/// <summary>
		/// Cards can come in while the roster is open, so the upgrade button follows the
		/// heroine's progress.
		/// </summary>
		public void Tick(float dt)
		{
			bool canUpgrade = CanUpgrade();
			if (UpgradeButton_Transform.gameObject.activeSelf != canUpgrade)
			{
				UpgradeButton_Transform.SetActive(canUpgrade);
				if (canUpgrade)
				{
					TinyCR.Pop(UpgradeButton_Transform, 0.1f, 0.1f);
				}
			}
		}

		/// <summary>
		/// Owned, not at a level that needs more than cards, and with at least the cards the next
		/// level asks for.
		/// </summary>
		private bool CanUpgrade()
		{
			if (cardInst == null)
			{
				return false;
			}
			bool requiresArtifact;
			var progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(cardInst.level, cardInst.CardDef.rarity, out requiresArtifact);
			return !requiresArtifact && progression != null && progression.amount > 0 && cardInst.progress >= progression.amount;
		}

		private void Clicked()
		{
			if (_onClick != null)
			{
				_onClick(this);
			}
		}

		private void ClickedUpgrade()
		{
			if (!CanUpgrade())
			{
				Game.PlaySound(eSoundFXType.UI_Click_Negative);
				return;
			}
			TinyUI.Queue<PopupUnitDetails>(true, new PopupUnitDetailsRequest
			{
				card = cardInst,
				sceneProp = ScreenMain.currentPrincessDisplayUnit,
				onLevelUpCallback = _onLevelUp
			});
		}

		public override void Destroy()
		{
			_onClick = null;
			_onLevelUp = null;
			cardInst = null;
			princessCardDef = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
