/*
 * Builds the currency tab of the store. Spawn creates the group from its prefab and, the first
 * time an object is set up, looks up its child references and adds a topper with the localized tab
 * title. Init then fills the grid with one cmpIAPCurrency tile per shop definition: star shard
 * items first, in file order, tagged as hard currency, then gold items sorted by sortOrder, tagged
 * as soft currency. The grid is laid out once after both loops. Destroy releases the object
 * through TinyObjectPooling under the same name used to spawn it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public class CmpIAPCurrencyGroup : TinyCmp
  {
		private const string CMP_NAME = "CmpIAPCurrencyGroup";
		/// <summary>
		/// The prefab is cached here and passed by ref to ObjFromPrefab, so every spawned group
		/// shares one reference.
		/// </summary>
		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpIAPCurrencyGroup_Transform;
		[NonSerialized] public Transform Grid_Transform;
		[NonSerialized] public UIGrid Grid_UIGrid;
		public List<cmpIAPCurrency> currencyComponents = new List<cmpIAPCurrency>();
		public CmpIAPTopper topper;
		

    void Instafind()
    {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);

			instafound = true; 
			InstaFinderUtils.Set(ref CmpIAPCurrencyGroup_Transform, "CmpIAPCurrencyGroup_Transform", dic);
			InstaFinderUtils.Set(ref Grid_Transform, "Grid_Transform", dic);
			InstaFinderUtils.Set(ref Grid_UIGrid, "Grid_UIGrid", dic);

			UIWidget[] widgets = CmpIAPCurrencyGroup_Transform.GetComponentsInChildren<UIWidget>();
			// Records the starting depth of every UIWidget under the root, keyed by widget, in the
			// inherited _initialDepths.
			widgets.Foreach(w =>   _initialDepths.Add(w, w.depth));
// @GENCODE END
    }
		

		public static CmpIAPCurrencyGroup Spawn(Transform parent)
		{
			CmpIAPCurrencyGroup instance = TinyCmp.ObjFromPrefab<CmpIAPCurrencyGroup>(ref prefab, CMP_NAME, parent);

			// Lookup, topper creation and the grid offset happen only once per object, so an
			// instance that is already set up does not get a second topper.
			if (!(instance).instafound)
			{
				(instance).Instafind();

				instance.topper = CmpIAPTopper.Spawn(instance.transform, () =>
				{
					return TinyLoc.GetText("ui_store_tab_currency");
				});

				instance.Grid_Transform.SetLocalY(-250);
			}
						
			return instance;
		}


		public void Init()
		{
			// The loops below only append, so the list is cleaned before the grid is rebuilt.
			TinyCmp.CleanupTinyCmpList(currencyComponents);

			for (int i = 0; i < DefManager.shopDefsFile.starShardItems.Count; i++)
			{
				IAPStarShardItemDef def = DefManager.shopDefsFile.starShardItems[i];

				cmpIAPCurrency currencyCMP = cmpIAPCurrency.Spawn(Grid_Transform);
				currencyCMP.SetContent(def);
				currencyCMP.currencyType = eCurrencyType.HardCurrency;
				currencyComponents.Add(currencyCMP);
			}


			// The LINQ orderby is stable: gold items with sortOrder 3, 1, 2 come out as 1, 2, 3,
			// and items with equal sortOrder keep their file order.
			List<IAPGoldItemDef> defs = (from g in DefManager.shopDefsFile.goldItems orderby g.sortOrder select g).ToList();
			for (int i = 0; i < defs.Count; i++)
			{
				IAPGoldItemDef def = defs[i];

				cmpIAPCurrency currencyCMP = cmpIAPCurrency.Spawn(Grid_Transform);
				currencyCMP.SetContent(def);
				currencyCMP.currencyType = eCurrencyType.SoftCurrency;
				currencyComponents.Add(currencyCMP);
			}

			// Runs after both loops so that every tile is laid out in one pass.
			this.Grid_UIGrid.Reposition();
		}

		
		
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
  }

}
