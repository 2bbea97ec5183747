/*
 * A purchase button with a caption and a price. SetContent stores the currency, cost and action,
 * and colours the price and background. Clicked checks affordability again at tap time. It then
 * runs the action, opens the matching not-enough-currency prompt, or plays the negative sound when
 * there is no action. Destroy drops the action before pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A buy button showing a caption and a price in coins or gems. A price the player cannot
	/// afford is written in red, and a tap on it asks for that currency instead. Without a click
	/// action the button is greyed out and only gives the negative click sound.
	/// </summary>
	public class CmpCurrencyButton : TinyCmp
	{
		const string CMP_NAME = "CmpCurrencyButton";
		static GameObject prefab;
		/// <summary>
		/// Red tint for a price above the player's balance.
		/// </summary>
		static readonly Color CANNOT_AFFORD = new Color(1f, 0.3f, 0.3f, 1f);

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Button_BoxCollider2D;
		[NonSerialized] public TinyButton Button_TinyButton;
		[NonSerialized] public Transform CmpCurrencyButton_Transform;
		[NonSerialized] public Transform Button_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform CostLabel_Transform;
		[NonSerialized] public Transform TitleLabel_Transform;
		[NonSerialized] public UISprite Button_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UILabel CostLabel_UILabel;
		[NonSerialized] public UILabel TitleLabel_UILabel;
		[NonSerialized] public UIWidget CmpCurrencyButton_UIWidget;

		private Action _onClick;
		/// <summary>
		/// Currency and cost are kept so Clicked can check affordability again against the balance
		/// at tap time.
		/// </summary>
		private eCurrencyType _currency;
		private long _cost;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref Button_BoxCollider2D, "Button_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref Button_TinyButton, "Button_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpCurrencyButton_Transform, "CmpCurrencyButton_Transform", dic);
			InstaFinderUtils.Set(ref Button_Transform, "Button_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dic);
			InstaFinderUtils.Set(ref CostLabel_Transform, "CostLabel_Transform", dic);
			InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", dic);
			InstaFinderUtils.Set(ref Button_UISprite, "Button_UISprite", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dic);
			InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", dic);
			InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpCurrencyButton_UIWidget, "CmpCurrencyButton_UIWidget", dic);
		}

		public static CmpCurrencyButton Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpCurrencyButton>(ref prefab, CMP_NAME, parent) as CmpCurrencyButton;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Wired once; each use supplies its own action through SetContent.
				cmp.Button_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		public void SetContent(eCurrencyType currency, long cost, Action onClick, string title)
		{
			_onClick = onClick;
			_currency = currency;
			_cost = cost;
			TitleLabel_UILabel.text = title;
			CostLabel_UILabel.text = cost.ToCommaString();
			CurrencyIcon_UISprite.spriteName = currency.IconName();

			// The colour reflects the balance only when SetContent runs. It does not change if the
			// balance moves later, but Clicked checks again.
			CostLabel_UILabel.color = CanAfford() ? Color.white : CANNOT_AFFORD;
			// The background greys only for a missing action, never for a price the player cannot
			// afford.
			Button_UISprite.color = onClick != null ? Color.white : Colors.DISABLED_COLOR;
		}

		bool CanAfford()
		{
			// Hard currency is compared with the hard balance and soft with the soft balance. Any
			// other currency always counts as affordable; for example, a soft cost of 100 with 80
			// coins gives false.
			return _currency == eCurrencyType.HardCurrency
				? PlayerManager.HardCurrency >= _cost
				: _currency != eCurrencyType.SoftCurrency || PlayerManager.SoftCurrency >= _cost;
		}

		private void Clicked()
		{
			// An action that exists but cannot be paid for opens the prompt instead of running. A
			// non-hard currency only reaches here if it is soft, since others always count as
			// affordable.
			if (_onClick != null && !CanAfford())
			{
				if (_currency == eCurrencyType.HardCurrency)
					GAME.ShowNotEnoughHardCurrency(true);
				else
					GAME.ShowNotEnoughSoftCurrency(true);
			}
			else if (_onClick != null)
			{
				_onClick();
			}
			else
			{
				// With no action the sound plays whatever the price.
				Game.PlaySound(eSoundFXType.UI_Click_Negative);
			}
		}

		public override void Destroy()
		{
			// Cleared so a pooled button cannot run its previous owner's action.
			_onClick = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
