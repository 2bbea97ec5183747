using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One of the home screen's chest slots. It shows the chest in it and what a tap does next:
	/// show its contents with a button that starts unlocking it (or, while another chest unlocks,
	/// opens it for gems), offer to rush the unlock for gems, or open it once the unlock time has
	/// run out. An empty slot does nothing.
	/// </summary>
	public class CmpChestSlot : TinyCmp
	{
		const string CMP_NAME = "CmpChestSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D CmpChestSlot_BoxCollider2D;
		[NonSerialized] public TinyButton CmpChestSlot_TinyButton;
		[NonSerialized] public Transform CmpChestSlot_Transform;
		[NonSerialized] public Transform EmptySlot_Transform;
		[NonSerialized] public Transform ChestContainer_Transform;
		[NonSerialized] public Transform ChestIcon_Transform;
		[NonSerialized] public Transform StateLabel_Transform;
		[NonSerialized] public Transform TimeLabel_Transform;
		[NonSerialized] public Transform CostContainer_Transform;
		[NonSerialized] public Transform ReadyGlow_Transform;
		[NonSerialized] public UISprite ChestIcon_UISprite;
		[NonSerialized] public UILabel StateLabel_UILabel;
		[NonSerialized] public UILabel TimeLabel_UILabel;
		[NonSerialized] public UILabel CostLabel_UILabel;
		[NonSerialized] public UIWidget CmpChestSlot_UIWidget;

		[NonSerialized] public ChestInst chest;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpChestSlot_BoxCollider2D, "CmpChestSlot_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref CmpChestSlot_TinyButton, "CmpChestSlot_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpChestSlot_Transform, "CmpChestSlot_Transform", dic);
			InstaFinderUtils.Set(ref EmptySlot_Transform, "EmptySlot_Transform", dic);
			InstaFinderUtils.Set(ref ChestContainer_Transform, "ChestContainer_Transform", dic);
			InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", dic);
			InstaFinderUtils.Set(ref StateLabel_Transform, "StateLabel_Transform", dic);
			InstaFinderUtils.Set(ref TimeLabel_Transform, "TimeLabel_Transform", dic);
			InstaFinderUtils.Set(ref CostContainer_Transform, "CostContainer_Transform", dic);
			InstaFinderUtils.Set(ref ReadyGlow_Transform, "ReadyGlow_Transform", dic);
			InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", dic);
			InstaFinderUtils.Set(ref StateLabel_UILabel, "StateLabel_UILabel", dic);
			InstaFinderUtils.Set(ref TimeLabel_UILabel, "TimeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpChestSlot_UIWidget, "CmpChestSlot_UIWidget", dic);
		}

		public static CmpChestSlot Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpChestSlot>(ref prefab, CMP_NAME, parent) as CmpChestSlot;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.CmpChestSlot_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		/// <summary>
		/// A null chest empties the slot.
		/// </summary>
		public void SetContent(ChestInst chestInst)
		{
			chest = chestInst;
			EmptySlot_Transform.SetActive(chest == null);
			ChestContainer_Transform.SetActive(chest != null);
			if (chest != null)
			{
				ChestIcon_UISprite.spriteName = chest.Def.icon;
			}
			Refresh();
		}

		/// <summary>
		/// Redraws the slot from the chest's current state.
		/// </summary>
		public void Refresh()
		{
			if (chest == null)
			{
				StateLabel_UILabel.text = TinyLoc.GetText("ui_chest_slot_empty");
				TimeLabel_Transform.SetActive(false);
				CostContainer_Transform.SetActive(false);
				ReadyGlow_Transform.SetActive(false);
				return;
			}

			bool ready = IsReady();
			ReadyGlow_Transform.SetActive(ready);
			CostContainer_Transform.SetActive(!ready && chest.CurrentState == ChestState.Unlocking);
			TimeLabel_Transform.SetActive(!ready);

			if (ready)
			{
				StateLabel_UILabel.text = TinyLoc.GetText("ui_chest_open");
			}
			else if (chest.CurrentState == ChestState.Unlocking)
			{
				StateLabel_UILabel.text = TinyLoc.GetText("ui_chest_unlocking");
				CostLabel_UILabel.text = chest.SpeedUpUnlockingGemCost.ToCommaString();
			}
			else if (chest.CurrentState == ChestState.CanStart)
			{
				StateLabel_UILabel.text = TinyLoc.GetText("ui_chest_tap_to_unlock");
			}
			else
			{
				StateLabel_UILabel.text = TinyLoc.GetText("ui_chest_locked");
			}

			if (!ready)
			{
				TimeLabel_UILabel.text = chest.CurrentUnlockTimespan.ToHMSTimeLeftString();
			}
		}

		/// <summary>
		/// Keeps the countdown and the cost current, and notices when the unlock finishes.
		/// </summary>
		public void Tick(float dt)
		{
			if (chest != null)
			{
				Refresh();
			}
		}

		/// <summary>
		/// Unlocking chests are ready once their unlock time has run out.
		/// </summary>
		private bool IsReady()
		{
			return chest.CurrentState == ChestState.Unlocked;
		}

		private void Clicked()
		{
			if (chest == null || InnerScreenHome.curChestServerAction != InnerScreenHome.eChestServerAction.None)
			{
				return;
			}

			if (IsReady())
			{
				Game.PlaySound(eSoundFXType.UI_ButtonPositive);
				PlayerDataMediator.OpenChest(chest);
			}
			else if (chest.CurrentState == ChestState.CanStart)
			{
				// The info popup's button starts the unlock timer.
				ChestInst toUnlock = chest;
				PopupChestInfo popup = null;
				popup = TinyUI.Queue<PopupChestInfo>(true, new ChestInfoContent { inst = toUnlock, onPurchaseClick = delegate
				{
					popup.Close();
					Game.PlaySound(eSoundFXType.UI_ButtonPositive);
					PlayerDataMediator.UnlockChest(toUnlock);
				} });
			}
			else if (chest.CurrentState == ChestState.Unlocking)
			{
				TinyUI.Queue<PopupChestRush>(true, new PopupChestRushContent { inst = chest });
			}
			else
			{
				TinyUI.Queue<PopupChestInfo>(true, new ChestInfoContent { inst = chest, def = chest.Def });
			}
		}

		public override void Destroy()
		{
			chest = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
