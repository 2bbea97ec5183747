/*
 * Drives one store tile that sells either star shards, through an in-app purchase, or gold, paid
 * for with star shards through a server request. SetContent picks the mode from the runtime type
 * of the definition it receives, keeps that definition in one of two fields, and binds the labels,
 * the icons, the colours and the button callback. The click handlers read the stored definition,
 * so SetContent must run before the tile can be clicked. Both purchase paths end by spawning
 * reward icons, with more icons for larger amounts. The two serializable classes at the end carry
 * the gold purchase request and its reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public class cmpIAPCurrency : TinyCmp
  {
		private const string CMP_NAME = "cmpIAPCurrency";
		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D BG_BoxCollider2D;
		[NonSerialized] public TinyButton BG_TinyButton;
		[NonSerialized] public TinyLabel Cost_TinyLabel;
		[NonSerialized] public TinyLabel Reward_TinyLabel;
		[NonSerialized] public TinyLabel Title_TinyLabel;
		[NonSerialized] public Transform cmpIAPCurrency_Transform;
		[NonSerialized] public Transform SizeContainer_Transform;
		[NonSerialized] public Transform BG_Transform;
		[NonSerialized] public Transform BGInner_Transform;
		[NonSerialized] public Transform BGColor_Transform;
		[NonSerialized] public Transform BGRadial_Transform;
		[NonSerialized] public Transform BGPrice_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform Cost_Transform;
		[NonSerialized] public Transform Reward_Transform;
		[NonSerialized] public Transform Title_Transform;
		[NonSerialized] public UIDragScrollView BG_UIDragScrollView;
		[NonSerialized] public UILabel Cost_UILabel;
		[NonSerialized] public UILabel Reward_UILabel;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UISprite BG_UISprite;
		[NonSerialized] public UISprite BGInner_UISprite;
		[NonSerialized] public UISprite BGColor_UISprite;
		[NonSerialized] public UISprite BGRadial_UISprite;
		[NonSerialized] public UISprite BGPrice_UISprite;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UIWidget cmpIAPCurrency_UIWidget;
		/// <summary>
		/// Set by the owning group. Nothing in this class reads it.
		/// </summary>
		public eCurrencyType currencyType;
		

    void Instafind()
    {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);

			instafound = true; 
			InstaFinderUtils.Set(ref BG_BoxCollider2D, "BG_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref BG_TinyButton, "BG_TinyButton", dic);
			InstaFinderUtils.Set(ref Cost_TinyLabel, "Cost_TinyLabel", dic);
			InstaFinderUtils.Set(ref Reward_TinyLabel, "Reward_TinyLabel", dic);
			InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", dic);
			InstaFinderUtils.Set(ref cmpIAPCurrency_Transform, "cmpIAPCurrency_Transform", dic);
			InstaFinderUtils.Set(ref SizeContainer_Transform, "SizeContainer_Transform", dic);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
			InstaFinderUtils.Set(ref BGInner_Transform, "BGInner_Transform", dic);
			InstaFinderUtils.Set(ref BGColor_Transform, "BGColor_Transform", dic);
			InstaFinderUtils.Set(ref BGRadial_Transform, "BGRadial_Transform", dic);
			InstaFinderUtils.Set(ref BGPrice_Transform, "BGPrice_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dic);
			InstaFinderUtils.Set(ref Cost_Transform, "Cost_Transform", dic);
			InstaFinderUtils.Set(ref Reward_Transform, "Reward_Transform", dic);
			InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", dic);
			InstaFinderUtils.Set(ref BG_UIDragScrollView, "BG_UIDragScrollView", dic);
			InstaFinderUtils.Set(ref Cost_UILabel, "Cost_UILabel", dic);
			InstaFinderUtils.Set(ref Reward_UILabel, "Reward_UILabel", dic);
			InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", dic);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
			InstaFinderUtils.Set(ref BGInner_UISprite, "BGInner_UISprite", dic);
			InstaFinderUtils.Set(ref BGColor_UISprite, "BGColor_UISprite", dic);
			InstaFinderUtils.Set(ref BGRadial_UISprite, "BGRadial_UISprite", dic);
			InstaFinderUtils.Set(ref BGPrice_UISprite, "BGPrice_UISprite", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dic);
			InstaFinderUtils.Set(ref cmpIAPCurrency_UIWidget, "cmpIAPCurrency_UIWidget", dic);

			UIWidget[] widgets = cmpIAPCurrency_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w =>   _initialDepths.Add(w, w.depth));
// @GENCODE END
    }
		

		public static cmpIAPCurrency Spawn(Transform parent)
		{
			cmpIAPCurrency instance = TinyCmp.ObjFromPrefab<cmpIAPCurrency>(ref prefab, CMP_NAME, parent);

			if (!(instance).instafound)
				(instance).Instafind();
						
			return instance;
		}
		
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}



		/// <summary>
		/// After SetContent, at most one of these two fields is non-null, and it tells the click
		/// handler which item it is buying.
		/// </summary>
		IAPStarShardItemDef _starShardDef;
		IAPGoldItemDef _goldItemDef;



		public void SetContent(object def)
		{
			// Both fields are cleared first so that a tile given new content does not keep the
			// previous definition. If def is neither type, both stay null and the labels and
			// callback are left as they were.
			_starShardDef = null;
			_goldItemDef = null;

			if(def is IAPStarShardItemDef)
				SetContentForStarShardDef((def as IAPStarShardItemDef));
			else if(def is IAPGoldItemDef)
				SetContentForGoldItemDef((def as IAPGoldItemDef));
		}



		void SetContentForStarShardDef(IAPStarShardItemDef def)
		{
			_starShardDef = def;

			// The real-money price needs no currency icon, so the secondary icon is cleared and
			// hidden.
			CurrencyIcon_UISprite.spriteName = string.Empty;
			CurrencyIcon_Transform.gameObject.SetActive(false);

			BG_TinyButton.clickCallback = StarShardItemClick;
			Reward_UILabel.text = def.amount.ToCommaString();
			// The price text comes from the IAP product metadata for def.identifier, as a
			// localized price string.
			Cost_UILabel.text = TinyIAP.GetProduct(def.identifier).metadata.localizedPriceString;
			Icon_UISprite.spriteName = def.iconName;

			// The title goes through a localizer delegate that captures def, whereas the gold path
			// assigns the text only once.
			Title_UILabel.localizer = () =>
			{
				return def.Name;	
			};

			StoreItemColorLookupEntry colorEntry = ArenaStars.GameDefinition.GetStoreCurrencyItemColors(eCurrencyType.HardCurrency);
			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = colorEntry.gradientTop;
			BGColor_UISprite.gradientBottom = colorEntry.gradientBottom;
			BGRadial_UISprite.color = colorEntry.radialColor;
			BGInner_UISprite.color = colorEntry.innerColor;
		}
		
		void StarShardItemClick()
		{
			this.cmpIAPCurrency_Transform.Pop(0.1f, 0.1f);

			// Currency updates on the overlay stay paused while the purchase runs. The final
			// callback passed to PurchaseIdentifier turns them back on.
			ScreenOverlay.instance.pauseCurrencyUpdates = true;

			TinyIAP.PurchaseIdentifier(_starShardDef.identifier, true, (rewardDatas) =>
			{
				// Icon tiers use strict comparisons, for example: 750 shards gives 10 icons,
				// exactly 1000 still gives 10, 5000 gives 30 and 200000 gives 50.
				int numCoins = 5;
				if (_starShardDef.amount > 500) numCoins = 10;
				if (_starShardDef.amount > 1000) numCoins = 20;
				if (_starShardDef.amount > 3000) numCoins = 30;
				if (_starShardDef.amount > 8000) numCoins = 40;
				if (_starShardDef.amount > 100000) numCoins = 50;

				// The visual reward is built from the definition's amount rather than from
				// rewardDatas.
				ArenaStars.SpawnVisualRewards(new RewardData
				{
					rewards = new RewardInst[]
					{
						new RewardInst{ rewardType = eRewardType.HardCurrency, amount = _starShardDef.amount }
					}
				}, this.transform, numCoins);

			}, null, () =>
			{
				ScreenOverlay.instance.pauseCurrencyUpdates = false;
			});

		}



		void SetContentForGoldItemDef(IAPGoldItemDef def)
		{
			_goldItemDef = def;

			// Gold is priced in star shards, so the star icon is shown next to the cost.
			CurrencyIcon_UISprite.spriteName = "Currency_Star_Icon";
			CurrencyIcon_Transform.gameObject.SetActive(true);

			BG_TinyButton.clickCallback = GoldItemClicked;
			Reward_UILabel.text = def.amount.ToCommaString();
			// The cost label shows the star shard price, whereas star shard tiles show a
			// real-money price.
			Cost_UILabel.text = _goldItemDef.starShardCost.ToCommaString();
			Icon_UISprite.spriteName = def.iconName;
			Title_UILabel.text = def.Name;

			StoreItemColorLookupEntry colorEntry = ArenaStars.GameDefinition.GetStoreCurrencyItemColors(eCurrencyType.SoftCurrency);
			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = colorEntry.gradientTop;
			BGColor_UISprite.gradientBottom = colorEntry.gradientBottom;
			BGRadial_UISprite.color = colorEntry.radialColor;
			BGInner_UISprite.color = colorEntry.innerColor;
		}

		
		void GoldItemClicked()
		{
			// Checked on the client before any request is sent. For example, with a balance of 40
			// and a cost of 50, the not-enough prompt is shown and nothing is sent.
			if (PlayerManager.HardCurrency < _goldItemDef.starShardCost)
			{
				GAME.ShowNotEnoughHardCurrency(true);
				return;
			}

			// The click shield blocks further input and is lowered in the success branch, after
			// the balances are applied.
			ScreenOverlay.instance.ShowPurchasingClickShield(true);

			PurchaseGoldItemRequest request = new PurchaseGoldItemRequest
			{
				id = _goldItemDef.id
			};

			TinyApiServer.SendRequest("store/purchaseGoldItem", request, (jsonResponse) =>
			{
				PurchaseGoldItemResponse response = JsonUtility.FromJson<PurchaseGoldItemResponse>(jsonResponse);
				if (response.success)
				{
					// Both balances are taken from the server's reply rather than worked out
					// locally.
					PlayerManager.SetSoftAndHardCurrencyFromServer(response.newSoftCurrencyBalance, response.newHardCurrencyBalance);

					ScreenOverlay.instance.ShowPurchasingClickShield(false);

					RewardData data = new RewardData();
					data.rewards = new RewardInst[]
					{
						new RewardInst{ rewardType = eRewardType.SoftCurrency, amount = _goldItemDef.amount }
					};

					// For example, 500 gold gives 10 icons, exactly 1000 still gives 10, 5000
					// gives 20 and 200000 gives 50.
					int numSoftCurrencyRewardIconsToSpawn = 10;
					if (_goldItemDef.amount > 1000)
						numSoftCurrencyRewardIconsToSpawn = 20;
					if (_goldItemDef.amount > 100000)
						numSoftCurrencyRewardIconsToSpawn = 50;

					ArenaStars.SpawnVisualRewards(data, this.transform, numSoftCurrencyRewardIconsToSpawn);
				}
			}, null);
		}
  }

	[Serializable]
	public class PurchaseGoldItemRequest : AuthenticatedServerRequest
	{
		/// <summary>
		/// Filled from the tile's _goldItemDef.id.
		/// </summary>
		public int id;
	}

	/// <summary>
	/// JsonUtility.FromJson fills public fields whose names match the keys in the reply, so these
	/// field names must match the server's JSON.
	/// </summary>
	[Serializable]
	public class PurchaseGoldItemResponse : BaseServerResponse
	{
		public long newHardCurrencyBalance;
		public long newSoftCurrencyBalance;
	}
}
