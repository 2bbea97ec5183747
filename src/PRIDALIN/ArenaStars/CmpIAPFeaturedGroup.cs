using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Store section of the player's current offers, one tile each under a header. Offers that
	/// are sold out or whose time has run out are left out, as in the home screen's info box.
	/// </summary>
	public class CmpIAPFeaturedGroup : TinyCmp
	{
		private const string CMP_NAME = "CmpIAPFeaturedGroup";

		static private GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public Transform CmpIAPFeaturedGroup_Transform;
		[System.NonSerialized] public Transform Grid_Transform;
		[System.NonSerialized] public UIGrid Grid_UIGrid;

		public CmpIAPTopper topper;
		public List<CmpOffer> offerComponents = new List<CmpOffer>();

		private void Instafind()
		{
			var g = new Dictionary<string, Component>();
			InstaFinderUtils.Dic(gameObject, out g);

			instafound = true;
			InstaFinderUtils.Set(ref CmpIAPFeaturedGroup_Transform   , "CmpIAPFeaturedGroup_Transform"    , g);
			InstaFinderUtils.Set(ref Grid_Transform                  , "Grid_Transform"                   , g);
			InstaFinderUtils.Set(ref Grid_UIGrid                     , "Grid_UIGrid"                      , g);

			var widgs = CmpIAPFeaturedGroup_Transform.GetComponentsInChildren<UIWidget>();
			widgs.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		public static CmpIAPFeaturedGroup Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpIAPFeaturedGroup;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.topper = CmpIAPTopper.Spawn(cmp.transform, () => TinyLoc.GetText("ui_store_tab_featured"));
				cmp.Grid_Transform.SetLocalY(-350f);
			}
			return cmp;
		}

		/// <summary>
		/// Rebuilds the tiles from the player's offers; calling it again leaves no duplicates.
		/// </summary>
		public void Init()
		{
			TinyCmp.CleanupTinyCmpList(offerComponents);

			var offers = PlayerManager.offerData.GetList();
			var now = TinyApiServer.CurrentUnixTime;
			for (int i = 0; i < offers.Count; i++)
			{
				var offerData = offers[i];
				var offerDef = TinyDefinition.LookupDefinition<IAPOfferDef>(offerData.offerId);
				if (offerDef == null)
				{
					continue;
				}
				// A limit of zero means unlimited; zero minutes means no time limit.
				if (offerDef.purchaseLimit > 0 && offerData.purchasesLeft <= 0)
				{
					continue;
				}
				if (offerDef.availableForMinutes > 0 && now >= offerData.visibleUntilUnixTimestamp)
				{
					continue;
				}

				var cmp = CmpOffer.Spawn(Grid_Transform);
				cmp.SetContent(offerDef, offerData, offerComponents.Count);
				offerComponents.Add(cmp);
			}

			Grid_UIGrid.Reposition();
		}

		public void Tick(float dt)
		{
			for (int i = 0; i < offerComponents.Count; i++)
			{
				offerComponents[i].Tick(dt);
			}
		}

		public override void Destroy()
		{
			TinyCmp.CleanupTinyCmpList(offerComponents);
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
