/*
 * Offer tile for the UI. Spawn creates or reuses an instance, and on that instance's first use
 * Instafind fills the component fields from a name-keyed lookup and records each child widget's
 * depth. SetContent binds an offer definition and the player's state for it, fills the title, best
 * saving, timer and quantity sections, and ends with Tick(0). Tick has to follow SetContent,
 * because until then _offerDef is null and Tick does nothing. Clicking the background queues a
 * PopupNewTierBundle for the bound offer, and Destroy returns the object under the same name Spawn
 * used.
 */
using TinyCore;
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    public class CmpOffer : TinyCmp
    {
        /// <summary>
        /// Key used both to obtain the instance in Spawn and to hand it back in Destroy.
        /// </summary>
        const string CMP_NAME = "CmpOffer";
        /// <summary>
        /// Static, so one prefab slot serves every CmpOffer; Spawn passes it by ref to
        /// ObjFromPrefab.
        /// </summary>
        static GameObject prefab;

        #region Components
        /// <summary>
        /// Set by Instafind and checked by Spawn, so the lookup runs once per instance even if the
        /// same instance comes back from Spawn again.
        /// </summary>
        [NonSerialized]
        public bool instafound;
        
        /// <summary>
        /// Each field below is named after its child object and component type and is filled by
        /// Instafind from the key with the same text; none is serialized, so all stay null until
        /// Instafind has run.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D BgImage_BoxCollider2D;
        
        [NonSerialized]
        public TinyButton BgImage_TinyButton;
        
        [NonSerialized]
        public TinyLabel Title_TinyLabel;
        
        [NonSerialized]
        public TinyLabel ValueLabel_TinyLabel;
        
        [NonSerialized]
        public TinyLabel TimeLeft_TinyLabel;
        
        [NonSerialized]
        public TinyLabel TimeLeftValue_TinyLabel;
        
        [NonSerialized]
        public TinyLabel QuantityLeft_TinyLabel;
        
        [NonSerialized]
        public TinyLabel QuantityLeftValue_TinyLabel;
        
        [NonSerialized]
        public TinyLabel InfoLabel_TinyLabel;
        
        [NonSerialized]
        public TinyLabel PurchasedLabel_TinyLabel;
        
        [NonSerialized]
        public Transform CmpOffer_Transform;
        
        [NonSerialized]
        public Transform BundleBg_Transform;
        
        [NonSerialized]
        public Transform BundleBgBlack_Transform;
        
        [NonSerialized]
        public Transform BundleBgColor_Transform;
        
        [NonSerialized]
        public Transform BgImage_Transform;
        
        [NonSerialized]
        public Transform TitleBacking_Transform;
        
        [NonSerialized]
        public Transform Title_Transform;
        
        [NonSerialized]
        public Transform ValueContainer_Transform;
        
        [NonSerialized]
        public Transform ValueBackingWhite_Transform;
        
        [NonSerialized]
        public Transform ValueBacking_Transform;
        
        [NonSerialized]
        public Transform ValueBackingFront_Transform;

        [NonSerialized]
        public Transform ValueLabel_Transform;

        [NonSerialized]
        public Transform TimeLeftContainer_Transform;

        [NonSerialized]
        public Transform TimeLeft_Transform;

        [NonSerialized]
        public Transform TimeLeftValue_Transform;

        [NonSerialized]
        public Transform QuantityLeftContainer_Transform;

        [NonSerialized]
        public Transform QuantityLeft_Transform;

        [NonSerialized]
        public Transform QuantityLeftValue_Transform;

        [NonSerialized]
        public Transform InfoButton_Transform;

        [NonSerialized]
        public Transform Backing_Transform;

        [NonSerialized]
        public Transform BackingInner_Transform;

        [NonSerialized]
        public Transform InfoLabel_Transform;

        [NonSerialized]
        public Transform PurchasedContainer_Transform;

        [NonSerialized]
        public Transform LeftIcon1_Transform;

        [NonSerialized]
        public Transform LeftIcon2_Transform;

        [NonSerialized]
        public Transform RightIcon1_Transform;

        [NonSerialized]
        public Transform RightIcon2_Transform;

        [NonSerialized]
        public Transform PurchasedLabel_Transform;

        [NonSerialized]
        public global::UIDragScrollView BgImage_UIDragScrollView;
        
        [NonSerialized]
        public global::UILabel Title_UILabel;
        
        [NonSerialized]
        public global::UILabel ValueLabel_UILabel;
        
        [NonSerialized]
        public global::UILabel TimeLeft_UILabel;
        
        [NonSerialized]
        public global::UILabel TimeLeftValue_UILabel;
        
        [NonSerialized]
        public global::UILabel QuantityLeft_UILabel;
        
        [NonSerialized]
        public global::UILabel QuantityLeftValue_UILabel;
        
        [NonSerialized]
        public global::UILabel InfoLabel_UILabel;
        
        [NonSerialized]
        public global::UILabel PurchasedLabel_UILabel;
        
        [NonSerialized]
        public global::UILiveEffect ValueContainer_UILiveEffect;
        
        [NonSerialized]
        public global::UISprite BundleBg_UISprite;
        
        [NonSerialized]
        public global::UISprite BundleBgBlack_UISprite;
        
        [NonSerialized]
        public global::UISprite BundleBgColor_UISprite;
        
        [NonSerialized]
        public global::UISprite BgImage_UISprite;
        
        [NonSerialized]
        public global::UISprite TitleBacking_UISprite;
        
        [NonSerialized]
        public global::UISprite ValueBackingWhite_UISprite;
        
        [NonSerialized]
        public global::UISprite ValueBacking_UISprite;
        
        [NonSerialized]
        public global::UISprite ValueBackingFront_UISprite;
        
        [NonSerialized]
        public global::UISprite InfoButton_UISprite;
        
        [NonSerialized]
        public global::UISprite Backing_UISprite;
        
        [NonSerialized]
        public global::UISprite BackingInner_UISprite;
        
        [NonSerialized]
        public global::UISprite LeftIcon1_UISprite;
        
        [NonSerialized]
        public global::UISprite LeftIcon2_UISprite;
        
        [NonSerialized]
        public global::UISprite RightIcon1_UISprite;
        
        [NonSerialized]
        public global::UISprite RightIcon2_UISprite;
        
        [NonSerialized]
        public global::UIWidget ValueContainer_UIWidget;
        
        /// <summary>
        /// Builds a name-to-component map for this object's hierarchy and assigns every field from
        /// it by matching key, then records each UIWidget under CmpOffer_Transform together with
        /// its current depth in _initialDepths.
        /// </summary>
        void Instafind()
        {
            System.Collections.Generic.Dictionary<string, UnityEngine.Component> instafinder = new System.Collections.Generic.Dictionary<string, UnityEngine.Component>();
            InstaFinderUtils.Dic(gameObject, out instafinder);

            // The flag is raised before the assignments, so Spawn will not repeat the lookup for
            // this instance.
            instafound = true;
            
            InstaFinderUtils.Set(ref BgImage_BoxCollider2D, "BgImage_BoxCollider2D", instafinder);
            InstaFinderUtils.Set(ref BgImage_TinyButton, "BgImage_TinyButton", instafinder);
            InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref ValueLabel_TinyLabel, "ValueLabel_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref TimeLeft_TinyLabel, "TimeLeft_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref TimeLeftValue_TinyLabel, "TimeLeftValue_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref QuantityLeft_TinyLabel, "QuantityLeft_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref QuantityLeftValue_TinyLabel, "QuantityLeftValue_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref InfoLabel_TinyLabel, "InfoLabel_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref PurchasedLabel_TinyLabel, "PurchasedLabel_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref CmpOffer_Transform, "CmpOffer_Transform", instafinder);
            InstaFinderUtils.Set(ref BundleBg_Transform, "BundleBg_Transform", instafinder);
            InstaFinderUtils.Set(ref BundleBgBlack_Transform, "BundleBgBlack_Transform", instafinder);
            InstaFinderUtils.Set(ref BundleBgColor_Transform, "BundleBgColor_Transform", instafinder);
            InstaFinderUtils.Set(ref BgImage_Transform, "BgImage_Transform", instafinder);
            InstaFinderUtils.Set(ref TitleBacking_Transform, "TitleBacking_Transform", instafinder);
            InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", instafinder);
            InstaFinderUtils.Set(ref ValueContainer_Transform, "ValueContainer_Transform", instafinder);
            InstaFinderUtils.Set(ref ValueBackingWhite_Transform, "ValueBackingWhite_Transform", instafinder);
            InstaFinderUtils.Set(ref ValueBacking_Transform, "ValueBacking_Transform", instafinder);
            InstaFinderUtils.Set(ref ValueBackingFront_Transform, "ValueBackingFront_Transform", instafinder);
            InstaFinderUtils.Set(ref ValueLabel_Transform, "ValueLabel_Transform", instafinder);
            InstaFinderUtils.Set(ref TimeLeftContainer_Transform, "TimeLeftContainer_Transform", instafinder);
            InstaFinderUtils.Set(ref TimeLeft_Transform, "TimeLeft_Transform", instafinder);
            InstaFinderUtils.Set(ref TimeLeftValue_Transform, "TimeLeftValue_Transform", instafinder);
            InstaFinderUtils.Set(ref QuantityLeftContainer_Transform, "QuantityLeftContainer_Transform", instafinder);
            InstaFinderUtils.Set(ref QuantityLeft_Transform, "QuantityLeft_Transform", instafinder);
            InstaFinderUtils.Set(ref QuantityLeftValue_Transform, "QuantityLeftValue_Transform", instafinder);
            InstaFinderUtils.Set(ref InfoButton_Transform, "InfoButton_Transform", instafinder);
            InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", instafinder);
            InstaFinderUtils.Set(ref BackingInner_Transform, "BackingInner_Transform", instafinder);
            InstaFinderUtils.Set(ref InfoLabel_Transform, "InfoLabel_Transform", instafinder);
            InstaFinderUtils.Set(ref PurchasedContainer_Transform, "PurchasedContainer_Transform", instafinder);
            InstaFinderUtils.Set(ref LeftIcon1_Transform, "LeftIcon1_Transform", instafinder);
            InstaFinderUtils.Set(ref LeftIcon2_Transform, "LeftIcon2_Transform", instafinder);
            InstaFinderUtils.Set(ref RightIcon1_Transform, "RightIcon1_Transform", instafinder);
            InstaFinderUtils.Set(ref RightIcon2_Transform, "RightIcon2_Transform", instafinder);
            InstaFinderUtils.Set(ref PurchasedLabel_Transform, "PurchasedLabel_Transform", instafinder);
            InstaFinderUtils.Set(ref BgImage_UIDragScrollView, "BgImage_UIDragScrollView", instafinder);
            InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", instafinder);
            InstaFinderUtils.Set(ref ValueLabel_UILabel, "ValueLabel_UILabel", instafinder);
            InstaFinderUtils.Set(ref TimeLeft_UILabel, "TimeLeft_UILabel", instafinder);
            InstaFinderUtils.Set(ref TimeLeftValue_UILabel, "TimeLeftValue_UILabel", instafinder);
            InstaFinderUtils.Set(ref QuantityLeft_UILabel, "QuantityLeft_UILabel", instafinder);
            InstaFinderUtils.Set(ref QuantityLeftValue_UILabel, "QuantityLeftValue_UILabel", instafinder);
            InstaFinderUtils.Set(ref InfoLabel_UILabel, "InfoLabel_UILabel", instafinder);
            InstaFinderUtils.Set(ref PurchasedLabel_UILabel, "PurchasedLabel_UILabel", instafinder);
            InstaFinderUtils.Set(ref ValueContainer_UILiveEffect, "ValueContainer_UILiveEffect", instafinder);
            InstaFinderUtils.Set(ref BundleBg_UISprite, "BundleBg_UISprite", instafinder);
            InstaFinderUtils.Set(ref BundleBgBlack_UISprite, "BundleBgBlack_UISprite", instafinder);
            InstaFinderUtils.Set(ref BundleBgColor_UISprite, "BundleBgColor_UISprite", instafinder);
            InstaFinderUtils.Set(ref BgImage_UISprite, "BgImage_UISprite", instafinder);
            InstaFinderUtils.Set(ref TitleBacking_UISprite, "TitleBacking_UISprite", instafinder);
            InstaFinderUtils.Set(ref ValueBackingWhite_UISprite, "ValueBackingWhite_UISprite", instafinder);
            InstaFinderUtils.Set(ref ValueBacking_UISprite, "ValueBacking_UISprite", instafinder);
            InstaFinderUtils.Set(ref ValueBackingFront_UISprite, "ValueBackingFront_UISprite", instafinder);
            InstaFinderUtils.Set(ref InfoButton_UISprite, "InfoButton_UISprite", instafinder);
            InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", instafinder);
            InstaFinderUtils.Set(ref BackingInner_UISprite, "BackingInner_UISprite", instafinder);
            InstaFinderUtils.Set(ref LeftIcon1_UISprite, "LeftIcon1_UISprite", instafinder);
            InstaFinderUtils.Set(ref LeftIcon2_UISprite, "LeftIcon2_UISprite", instafinder);
            InstaFinderUtils.Set(ref RightIcon1_UISprite, "RightIcon1_UISprite", instafinder);
            InstaFinderUtils.Set(ref RightIcon2_UISprite, "RightIcon2_UISprite", instafinder);
            InstaFinderUtils.Set(ref ValueContainer_UIWidget, "ValueContainer_UIWidget", instafinder);
            // CmpOffer_Transform must have been found by this point, since the depth snapshot
            // walks its children; GetComponentsInChildren also returns a UIWidget on that
            // transform itself.
            UIWidget[] uiWidgets = CmpOffer_Transform.GetComponentsInChildren<UIWidget>();
            uiWidgets.Foreach((UIWidget w) =>
                {
                    // Runs once per instance, so the recorded values are the depths the widgets
                    // had when the lookup ran.
                    _initialDepths.Add(w, w.depth);
                });

        }
        #endregion

        #region TinyCmp Code
        /// <summary>
        /// Returns a CmpOffer under parent, using the cast result without a null check, so
        /// ObjFromPrefab must yield a CmpOffer; the field lookup runs only while the instance's
        /// instafound flag is false.
        /// </summary>
        public static CmpOffer Spawn(UnityEngine.Transform parent)
        {
            CmpOffer cmp = TinyCmp.ObjFromPrefab<CmpOffer>(ref prefab, CMP_NAME, parent) as CmpOffer;
            if(!cmp.instafound)
            {
                cmp.Instafind();   
            }
            return cmp;
        }
        
        /// <summary>
        /// Adds nothing to the base behaviour and forwards the offset unchanged.
        /// </summary>
        public override void SetDepthOffset(int offset)
        {
            base.SetDepthOffset(offset);
        }

        /// <summary>
        /// Bound by SetContent; Tick treats a null value as not yet bound and returns without doing
        /// anything.
        /// </summary>
        IAPOfferDef _offerDef;
        /// <summary>
        /// Player state for the bound offer: the spend tier, remaining purchases, and the visible
        /// and represent end timestamps that Tick reads.
        /// </summary>
        PlayerOfferData _playerOfferData;
        
		/// <summary>
		/// Binds one offer and the player's state for it and rebuilds every part of the tile;
		/// calling it again on the same instance replaces the binding. index places the tile among
		/// its siblings, so the caller's order becomes the display order.
		/// </summary>
		public void SetContent(IAPOfferDef bundleGroupDef, PlayerOfferData playerBundleData, int index)
		{
            _offerDef = bundleGroupDef;
            _playerOfferData = playerBundleData;

            CmpOffer_Transform.SetSiblingIndex(index);
            BgImage_UISprite.spriteName = _offerDef.bgName;
            // The lambda reads the _offerDef field when it runs, not the argument, so it follows
            // whichever offer is bound at that time.
            Title_UILabel.localizer = () => { return TinyLoc.GetText(_offerDef.titleToken); };

            // Highest savingPercent among the packages in the player's current spend tier; it
            // stays 0 when the tier has no packages or none of them saves anything.
            int bestPercentSaving = 0;

            // packageTier indexes the definition's tier array directly, so it has to be within
            // that array's bounds.
            IAPPackageSpendTier tier = bundleGroupDef.packageSpendTiers[playerBundleData.packageTier];
            for (int x = 0; x < tier.packageIds.Length; x++)
            {
                int id = tier.packageIds[x];
                IAPPackageDef package = TinyDefinition.LookupDefinition<IAPPackageDef>(id);
                // Example: packages saving 10, 25 and 15 give 25; a later equal value does not
                // replace the earlier one.
                if (bestPercentSaving < package.savingPercent)
                {
                    bestPercentSaving = package.savingPercent;
                }
            }

            // bestPercentSaving is a local captured by the lambda, so every localized refresh
            // shows the value computed in this call, replacing {PERCENT} in the text, e.g. with
            // 25.
            ValueLabel_UILabel.localizer = () => { return TinyLoc.GetText("ui_bundle_component_savings").Replace("{PERCENT}", bestPercentSaving.ToString()); };

            // Each optional section is shown only when its value is positive: a saving above 0, a
            // time window in minutes, or a purchase limit.
            ValueContainer_Transform.SetActive(bestPercentSaving > 0);
            TimeLeftContainer_Transform.SetActive(_offerDef.availableForMinutes > 0);
            QuantityLeftContainer_Transform.SetActive(_offerDef.purchaseLimit > 0);

            // The remaining count is written only here and Tick does not refresh it, so a new
            // purchase appears only after the next SetContent.
            QuantityLeftValue_UILabel.text = _playerOfferData.purchasesLeft.ToString();
			
			BgImage_TinyButton.clickCallback = OnBundleClicked;
            // Hidden on every bind; Tick may turn it on again for an exhausted offer.
            PurchasedContainer_Transform.SetActive(false);

            // Refreshes once immediately so the timer text and purchased banner match the new
            // binding without waiting for the next tick.
            Tick(0);
		}

        /// <summary>
        /// Picks one of three cases from the offer definition. A timed offer shows a countdown. A
        /// limited offer with no purchases left shows the purchased banner. Any other offer shows
        /// the banner only when every package in the current tier is maxed.
        /// </summary>
        public void Tick(float dt)
        {
            if (_offerDef != null)
            {
                if(_offerDef.availableForMinutes > 0)
                {
                    // Time until the player's visibility end, from TinyApiServer; a negative span
                    // means that moment has already passed.
                    var ts = TinyApiServer.GetTimeSpanUntil(_playerOfferData.visibleUntilUnixTimestamp);
                    if(ts.TotalSeconds >= 0)
                    {
                        // Written only while the span is zero or positive, so an expired timer
                        // keeps its last text unless the represent branch below replaces it.
                        TimeLeftValue_UILabel.text = ts.ToHMSTimeLeftString();
                    }
                    else
                    {
                        // Time spent for this instance, we need to show the represent one now
                        if(_offerDef.representHours > 0)
                        {
                            // Switches the countdown to the represent end time; if that time has
                            // passed too, the label is left as it was.
                            ts = TinyApiServer.GetTimeSpanUntil(_playerOfferData.representUntilUnixTimestamp);
                            if(ts.TotalSeconds >= 0)
                            {
                                TimeLeftValue_UILabel.text = ts.ToHMSTimeLeftString();
                            }
                        }
                    }
                }
                else if(_offerDef.purchaseLimit > 0 && _playerOfferData.purchasesLeft <= 0)
                {
                    // Only switched on here, and SetContent is what hides it again. Timed offers
                    // never reach this branch, even when they also have a purchase limit.
                    PurchasedContainer_Transform.SetActive(true);
                }
                else
                {
                    // Counts packages in the current tier that have their own purchase limit and
                    // no purchases left; a package without a limit never counts.
                    int maxed = 0;
                    int[] ids = _offerDef.packageSpendTiers[_playerOfferData.packageTier].packageIds;
                    foreach (var id in ids)
                    {
                        // Package state is fetched from PlayerManager on every tick, so changes to
                        // it show on the next Tick.
                        PlayerPackageData playerPackageData = PlayerManager.packageData.GetInst(id);
                        IAPPackageDef packageDef = TinyDefinition.LookupDefinition<IAPPackageDef>(id);

                        if(packageDef.purchaseLimit > 0)
                        {
                            if(playerPackageData.purchasesLeft <= 0)
                            {
                                ++maxed;
                            }
                        }
                    }

                    // Example: 3 packages with 2 maxed gives 2 >= 3, so the banner is hidden; with
                    // all 3 maxed it shows. An empty tier gives 0 >= 0, so the banner shows.
                    PurchasedContainer_Transform.SetActive(maxed >= ids.Length);
                }
            }
        }

		/// <summary>
		/// Queues the bundle popup for the bound offer, looking the player's offer state up again
		/// by offer id rather than reusing the reference stored by SetContent; _offerDef is
		/// dereferenced, so SetContent must have run first.
		/// </summary>
		void OnBundleClicked()
		{
            var content = new PopupNewTierBundleContent
            {
                offerDef = _offerDef,
                playerOfferData = PlayerManager.offerData.GetInst(_offerDef.id)
            };
            TinyUI.Queue<PopupNewTierBundle>(true, content);
		}

        /// <summary>
        /// Runs the base teardown first, then hands the object to TinyObjectPooling under CMP_NAME,
        /// the same key Spawn passes to ObjFromPrefab.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CmpOffer.CMP_NAME);
        }

        #endregion
    }
}
