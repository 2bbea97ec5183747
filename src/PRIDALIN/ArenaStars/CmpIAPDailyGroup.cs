/*
 * Builds the daily tab of the store, with one grid of daily item cells and one grid of skin cells,
 * both filled from PlayerManager.playerData.dailyStoreData. Spawn creates the group from its
 * prefab and, only on first setup, looks up its child references, adds a topper with the localized
 * tab title and moves the content container down. Init rebuilds both cell lists from the player's
 * data. Tick refreshes the topper's countdown to the store's expiry time. Init and Tick both use
 * the topper and the grid references, so Spawn must run before either of them. Destroy releases
 * the object through TinyObjectPooling under CMP_NAME.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public class CmpIAPDailyGroup : TinyCmp
  {
		private const string CMP_NAME = "CmpIAPDailyGroup";
		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyLabel SkinHeaderTitle_TinyLabel;
		[NonSerialized] public TinyLabel ItemsHeaderTitle_TinyLabel;
		[NonSerialized] public Transform CmpIAPDailyGroup_Transform;
		[NonSerialized] public Transform Container_Transform;
		[NonSerialized] public Transform SkinHeaderContainer_Transform;
		[NonSerialized] public Transform SkinHeaderBG_Transform;
		[NonSerialized] public Transform SkinHeaderTitle_Transform;
		[NonSerialized] public Transform SkinGrid_Transform;
		[NonSerialized] public Transform ItemsHeaderContainer_Transform;
		[NonSerialized] public Transform ItemsHeaderBG_Transform;
		[NonSerialized] public Transform ItemsHeaderTitle_Transform;
		[NonSerialized] public Transform Grid_Transform;
		[NonSerialized] public UIGrid SkinGrid_UIGrid;
		[NonSerialized] public UIGrid Grid_UIGrid;
		[NonSerialized] public UILabel SkinHeaderTitle_UILabel;
		[NonSerialized] public UILabel ItemsHeaderTitle_UILabel;
		[NonSerialized] public UISprite SkinHeaderBG_UISprite;
		[NonSerialized] public UISprite ItemsHeaderBG_UISprite;
		[NonSerialized] public UIWidget Grid_UIWidget;
		public CmpIAPTopper topper;
		/// <summary>
		/// Cells currently shown in Grid_Transform, one per entry of dailyStoreData.items, rebuilt
		/// on each Init.
		/// </summary>
		private List<CmpIAPDailyItem>	 _dailyItemComponents = new List<CmpIAPDailyItem>();
		/// <summary>
		/// Cells currently shown in SkinGrid_Transform, one per entry of dailyStoreData.skins.
		/// </summary>
		private List<CmpIAPSkin> _skinComponents = new List<CmpIAPSkin>();
		

    void Instafind()
    {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);

			instafound = true; 
			InstaFinderUtils.Set(ref SkinHeaderTitle_TinyLabel, "SkinHeaderTitle_TinyLabel", dic);
			InstaFinderUtils.Set(ref ItemsHeaderTitle_TinyLabel, "ItemsHeaderTitle_TinyLabel", dic);
			InstaFinderUtils.Set(ref CmpIAPDailyGroup_Transform, "CmpIAPDailyGroup_Transform", dic);
			InstaFinderUtils.Set(ref Container_Transform, "Container_Transform", dic);
			InstaFinderUtils.Set(ref SkinHeaderContainer_Transform, "SkinHeaderContainer_Transform", dic);
			InstaFinderUtils.Set(ref SkinHeaderBG_Transform, "SkinHeaderBG_Transform", dic);
			InstaFinderUtils.Set(ref SkinHeaderTitle_Transform, "SkinHeaderTitle_Transform", dic);
			InstaFinderUtils.Set(ref SkinGrid_Transform, "SkinGrid_Transform", dic);
			InstaFinderUtils.Set(ref ItemsHeaderContainer_Transform, "ItemsHeaderContainer_Transform", dic);
			InstaFinderUtils.Set(ref ItemsHeaderBG_Transform, "ItemsHeaderBG_Transform", dic);
			InstaFinderUtils.Set(ref ItemsHeaderTitle_Transform, "ItemsHeaderTitle_Transform", dic);
			InstaFinderUtils.Set(ref Grid_Transform, "Grid_Transform", dic);
			InstaFinderUtils.Set(ref SkinGrid_UIGrid, "SkinGrid_UIGrid", dic);
			InstaFinderUtils.Set(ref Grid_UIGrid, "Grid_UIGrid", dic);
			InstaFinderUtils.Set(ref SkinHeaderTitle_UILabel, "SkinHeaderTitle_UILabel", dic);
			InstaFinderUtils.Set(ref ItemsHeaderTitle_UILabel, "ItemsHeaderTitle_UILabel", dic);
			InstaFinderUtils.Set(ref SkinHeaderBG_UISprite, "SkinHeaderBG_UISprite", dic);
			InstaFinderUtils.Set(ref ItemsHeaderBG_UISprite, "ItemsHeaderBG_UISprite", dic);
			InstaFinderUtils.Set(ref Grid_UIWidget, "Grid_UIWidget", dic);

			UIWidget[] widgets = CmpIAPDailyGroup_Transform.GetComponentsInChildren<UIWidget>();
			// Stores the starting depth of every UIWidget under the root in the inherited
			// _initialDepths.
			widgets.Foreach(w =>   _initialDepths.Add(w, w.depth));
// @GENCODE END
    }
		

		public static CmpIAPDailyGroup Spawn(Transform parent)
		{
			CmpIAPDailyGroup instance = TinyCmp.ObjFromPrefab<CmpIAPDailyGroup>(ref prefab, CMP_NAME, parent);

			// The guard keeps an object that is already set up from getting a second topper and a
			// second lookup.
			if (!(instance).instafound)
			{
				(instance).Instafind();

				instance.topper = CmpIAPTopper.Spawn(instance.transform, () =>
				{
					return TinyLoc.GetText("ui_store_tab_daily");
				});

				// Moves the whole container, which holds both headers and both grids, rather than
				// a single grid.
				instance.Container_Transform.SetLocalY(-150);
			}
						
			return instance;
		}

		public void Init()
		{
			// Each list is cleaned right before its own loop, because both loops only append.
			TinyCmp.CleanupTinyCmpList(_dailyItemComponents);

			PlayerDailyStoreData data = PlayerManager.playerData.dailyStoreData;
			for (int i = 0; i < data.items.Length; i++)
			{
				PlayerDailyStoreItem item = data.items[i];

				CmpIAPDailyItem itemCMP = CmpIAPDailyItem.Spawn(this.Grid_Transform);
				// The index i is passed along, so each cell knows its slot in data.items.
				itemCMP.SetContent(item, i);
				_dailyItemComponents.Add(itemCMP);
			}

			TinyCmp.CleanupTinyCmpList(_skinComponents);

			for (int i = 0; i < data.skins.Length; i++)
			{
				PlayerSkinsForSale skin = data.skins[i];

				CmpIAPSkin itemCMP = CmpIAPSkin.Spawn(this.SkinGrid_Transform);
				// Skin cells also receive their index, in this case their slot in data.skins.
				itemCMP.SetContent(skin, i);
				_skinComponents.Add(itemCMP);
			}

			// Both the item grid and the skin grid are repositioned here.
			this.Grid_UIGrid.Reposition();
			this.SkinGrid_UIGrid.Reposition();
		}



		/// <summary>
		/// Does not read dt. The countdown is worked out from the expiry timestamp, so how often
		/// Tick is called only changes how often the text is refreshed.
		/// </summary>
		public void Tick(float dt)
		{
			// The time span is positive while the daily store's expiry time is still in the
			// future.
			TimeSpan rewardAvailableAtUnixTimestampTSTotalSeconds = TinyApiServer.GetTimeSpanUntil(PlayerManager.playerData.dailyStoreData.expiresAtUnixTimestamp);
			// For example, 3661 seconds left is formatted through ToHMSTimeLeftString, and exactly
			// zero still counts as time left. Once expiresAtUnixTimestamp has passed but the data
			// has not been replaced, the span is negative and the localized next-login text is
			// shown instead.
			this.topper.SetTimeString(rewardAvailableAtUnixTimestampTSTotalSeconds.TotalSeconds >= 0.0 ? rewardAvailableAtUnixTimestampTSTotalSeconds.ToHMSTimeLeftString() : TinyLoc.GetText("ui_daily_items_next_login"));
		}

		
		
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
  }
}
