/*
 * Builds and drives one roster slot widget that sits over a unit in the 3D scene: it shows the
 * card's name, mana cost, spell icon and level progress, and offers info, upgrade and selection
 * buttons. Spawn creates or reuses the instance and wires its child components once, SetContent
 * fills it for a card and resets per-use state, and the Show and Set methods then reveal buttons
 * according to the canUpgrade value SetContent computed. UpdateFollowPos keeps the slot over its
 * target object and scales it by camera distance. Button clicks report the roster id back through
 * the callback given to SetContent, and Destroy returns the slot to the object pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace PRIDALIN.ArenaStars
{
	public class CmpUnitRosterSlot : TinyCmp
    {
        /// <summary>
        /// Shared key for this component: Spawn passes it to ObjFromPrefab and Destroy despawns
        /// under it, so both must use the same value.
        /// </summary>
        private const string CMP_NAME = "CmpUnitRosterSlot";
        /// <summary>
        /// Static, so every slot shares one prefab reference, which is handed to ObjFromPrefab by
        /// ref.
        /// </summary>
        static GameObject prefab;
		/// <summary>
		/// Set only inside Instafind; Spawn checks it so the one-time lookup and child setup do not
		/// run again when an instance is reused.
		/// </summary>
		[System.NonSerialized]
		public bool instafound;
		[System.NonSerialized]
		public BoxCollider2D InfoButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D upgradeButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D selector_BoxCollider2D;
		[System.NonSerialized]
		public TinyButton InfoButton_TinyButton;
		[System.NonSerialized]
		public TinyButton upgradeButton_TinyButton;
		[System.NonSerialized]
		public TinyButton selector_TinyButton;
		[System.NonSerialized]
		public TinyCenterOnClick upgradeButton_TinyCenterOnClick;
		[System.NonSerialized]
		public TinyLabel unitName_TinyLabel;
		[System.NonSerialized]
		public TinyLabel infolabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel upgradeLabel_TinyLabel;
		[System.NonSerialized]
		public Transform CmpUnitRosterSlot_Transform;
		[System.NonSerialized]
		public Transform selectionIcon_Transform;
		[System.NonSerialized]
		public Transform selectionIconFill_Transform;
		[System.NonSerialized]
		public Transform unitName_Transform;
		[System.NonSerialized]
		public Transform SpellContainer_Transform;
		[System.NonSerialized]
		public Transform SpellFrame_Transform;
		[System.NonSerialized]
		public Transform SpellIcon_Transform;
		[System.NonSerialized]
		public Transform InfoButton_Transform;
		[System.NonSerialized]
		public Transform InfoInnerBg_Transform;
		[System.NonSerialized]
		public Transform InfoInnerInnerBg_Transform;
		[System.NonSerialized]
		public Transform infolabel_Transform;
		[System.NonSerialized]
		public Transform upgradeContainer_Transform;
		[System.NonSerialized]
		public Transform Arrow_Transform;
		[System.NonSerialized]
		public Transform ArrowInner_Transform;
		[System.NonSerialized]
		public Transform upgradeButton_Transform;
		[System.NonSerialized]
		public Transform upgradeLabel_Transform;
		[System.NonSerialized]
		public Transform UpgradeBlack_Transform;
		[System.NonSerialized]
		public Transform selector_Transform;
		[System.NonSerialized]
		public Transform upgradeButtonDock_Transform;
		[System.NonSerialized]
		public Transform dockWidget_Transform;
		[System.NonSerialized]
		public Transform unitProgressDock_Transform;
		[System.NonSerialized]
		public Transform manaCostDock_Transform;
		[System.NonSerialized]
		public UILabel unitName_UILabel;
		[System.NonSerialized]
		public UILabel infolabel_UILabel;
		[System.NonSerialized]
		public UILabel upgradeLabel_UILabel;
		[System.NonSerialized]
		public UILiveEffect InfoInnerInnerBg_UILiveEffect;
		[System.NonSerialized]
		public UILiveEffect Arrow_UILiveEffect;
		[System.NonSerialized]
		public UILiveEffect ArrowInner_UILiveEffect;
		[System.NonSerialized]
		public UILiveEffect upgradeButton_UILiveEffect;
		[System.NonSerialized]
		public UISprite selectionIcon_UISprite;
		[System.NonSerialized]
		public UISprite selectionIconFill_UISprite;
		[System.NonSerialized]
		public UISprite SpellFrame_UISprite;
		[System.NonSerialized]
		public UISprite SpellIcon_UISprite;
		[System.NonSerialized]
		public UISprite InfoButton_UISprite;
		[System.NonSerialized]
		public UISprite InfoInnerBg_UISprite;
		[System.NonSerialized]
		public UISprite InfoInnerInnerBg_UISprite;
		[System.NonSerialized]
		public UISprite upgradeContainer_UISprite;
		[System.NonSerialized]
		public UISprite Arrow_UISprite;
		[System.NonSerialized]
		public UISprite ArrowInner_UISprite;
		[System.NonSerialized]
		public UISprite upgradeButton_UISprite;
		[System.NonSerialized]
		public UISprite UpgradeBlack_UISprite;
		[System.NonSerialized]
		public UISprite selector_UISprite;
		[System.NonSerialized]
		public UIWidget CmpUnitRosterSlot_UIWidget;
		[System.NonSerialized]
		public UIWidget dockWidget_UIWidget;
        /// <summary>
        /// Created lazily in SetContent under manaCostDock_Transform and kept for later calls on
        /// the same instance.
        /// </summary>
        public CmpManaCostDisplay manaDisplay;
        /// <summary>
        /// Created lazily in SetContent under unitProgressDock_Transform, like manaDisplay.
        /// </summary>
        CmpUnitProgressBar _unitProgress;
        public int rosterId;
        public CardInst cardInst;
        public eRarityType rarity;
        bool _selected;
        System.Action<int> _useCallback;
        System.Action<int> _clickCallback;
        /// <summary>
        /// Scene object the slot tracks; UpdateFollowPos does nothing while this or cam is null.
        /// </summary>
        GameObject _follow;
        /// <summary>
        /// Scene prop given to SetContent; InfoClick forwards it to the details popup.
        /// </summary>
        SceneProp _sceneProp;
        public Camera cam;
        public Collider2D[] colliders;
        /// <summary>
        /// Tracks the fade state set by SetActive; the progress bar receives a predicate reading
        /// !hidden, so it sees visibility changes without being told.
        /// </summary>
        public bool hidden;
        /// <summary>
        /// Set by SetContent and read by ShowInfo and SetUpgradeButton, so those must be called
        /// after SetContent for the current card.
        /// </summary>
        public bool canUpgrade;
        public float fancyNameV;
        public const float FANCY_NAME_SMOOTH_TIME = 1f;
        /// <summary>
        /// Sprite effects over every UIWidget in the slot, built once in Spawn and used by
        /// Highlight.
        /// </summary>
        TinySprite[] effects;
        public SceneProp sceneProp;
        public CmpCurrencyButton currencyButton;
        /// <summary>
        /// Stored by SetUpgradeButton and cleared by SetContent, so a callback never carries over
        /// from a previous card.
        /// </summary>
        public System.Action onLevelupCallback;
        void Instafind()
        {
            // Components keyed by name strings in the form "child_Type"; each Set call below
            // copies the matching entry into the field with that name.
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            instafound = true;
			InstaFinderUtils.Set(ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref upgradeButton_BoxCollider2D, "upgradeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref selector_BoxCollider2D, "selector_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref InfoButton_TinyButton, "InfoButton_TinyButton", dic);
			InstaFinderUtils.Set(ref upgradeButton_TinyButton, "upgradeButton_TinyButton", dic);
			InstaFinderUtils.Set(ref selector_TinyButton, "selector_TinyButton", dic);
			InstaFinderUtils.Set(ref upgradeButton_TinyCenterOnClick, "upgradeButton_TinyCenterOnClick", dic);
			InstaFinderUtils.Set(ref unitName_TinyLabel, "unitName_TinyLabel", dic);
			InstaFinderUtils.Set(ref infolabel_TinyLabel, "infolabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref upgradeLabel_TinyLabel, "upgradeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CmpUnitRosterSlot_Transform, "CmpUnitRosterSlot_Transform", dic);
			InstaFinderUtils.Set(ref selectionIcon_Transform, "selectionIcon_Transform", dic);
			InstaFinderUtils.Set(ref selectionIconFill_Transform, "selectionIconFill_Transform", dic);
			InstaFinderUtils.Set(ref unitName_Transform, "unitName_Transform", dic);
			InstaFinderUtils.Set(ref SpellContainer_Transform, "SpellContainer_Transform", dic);
			InstaFinderUtils.Set(ref SpellFrame_Transform, "SpellFrame_Transform", dic);
			InstaFinderUtils.Set(ref SpellIcon_Transform, "SpellIcon_Transform", dic);
			InstaFinderUtils.Set(ref InfoButton_Transform, "InfoButton_Transform", dic);
			InstaFinderUtils.Set(ref InfoInnerBg_Transform, "InfoInnerBg_Transform", dic);
			InstaFinderUtils.Set(ref InfoInnerInnerBg_Transform, "InfoInnerInnerBg_Transform", dic);
			InstaFinderUtils.Set(ref infolabel_Transform, "infolabel_Transform", dic);
			InstaFinderUtils.Set(ref upgradeContainer_Transform, "upgradeContainer_Transform", dic);
			InstaFinderUtils.Set(ref Arrow_Transform, "Arrow_Transform", dic);
			InstaFinderUtils.Set(ref ArrowInner_Transform, "ArrowInner_Transform", dic);
			InstaFinderUtils.Set(ref upgradeButton_Transform, "upgradeButton_Transform", dic);
			InstaFinderUtils.Set(ref upgradeLabel_Transform, "upgradeLabel_Transform", dic);
			InstaFinderUtils.Set(ref UpgradeBlack_Transform, "UpgradeBlack_Transform", dic);
			InstaFinderUtils.Set(ref selector_Transform, "selector_Transform", dic);
			InstaFinderUtils.Set(ref upgradeButtonDock_Transform, "upgradeButtonDock_Transform", dic);
			InstaFinderUtils.Set(ref dockWidget_Transform, "dockWidget_Transform", dic);
			InstaFinderUtils.Set(ref unitProgressDock_Transform, "unitProgressDock_Transform", dic);
			InstaFinderUtils.Set(ref manaCostDock_Transform, "manaCostDock_Transform", dic);
			InstaFinderUtils.Set(ref unitName_UILabel, "unitName_UILabel", dic);
			InstaFinderUtils.Set(ref infolabel_UILabel, "infolabel_UILabel", dic);
			InstaFinderUtils.Set(ref upgradeLabel_UILabel, "upgradeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref InfoInnerInnerBg_UILiveEffect, "InfoInnerInnerBg_UILiveEffect", dic);
			InstaFinderUtils.Set(ref Arrow_UILiveEffect, "Arrow_UILiveEffect", dic);
			InstaFinderUtils.Set(ref ArrowInner_UILiveEffect, "ArrowInner_UILiveEffect", dic);
			InstaFinderUtils.Set(ref upgradeButton_UILiveEffect, "upgradeButton_UILiveEffect", dic);
			InstaFinderUtils.Set(ref selectionIcon_UISprite, "selectionIcon_UISprite", dic);
			InstaFinderUtils.Set(ref selectionIconFill_UISprite, "selectionIconFill_UISprite", dic);
			InstaFinderUtils.Set(ref SpellFrame_UISprite, "SpellFrame_UISprite", dic);
			InstaFinderUtils.Set(ref SpellIcon_UISprite, "SpellIcon_UISprite", dic);
			InstaFinderUtils.Set(ref InfoButton_UISprite, "InfoButton_UISprite", dic);
			InstaFinderUtils.Set(ref InfoInnerBg_UISprite, "InfoInnerBg_UISprite", dic);
			InstaFinderUtils.Set(ref InfoInnerInnerBg_UISprite, "InfoInnerInnerBg_UISprite", dic);
			InstaFinderUtils.Set(ref upgradeContainer_UISprite, "upgradeContainer_UISprite", dic);
			InstaFinderUtils.Set(ref Arrow_UISprite, "Arrow_UISprite", dic);
			InstaFinderUtils.Set(ref ArrowInner_UISprite, "ArrowInner_UISprite", dic);
			InstaFinderUtils.Set(ref upgradeButton_UISprite, "upgradeButton_UISprite", dic);
			InstaFinderUtils.Set(ref UpgradeBlack_UISprite, "UpgradeBlack_UISprite", dic);
			InstaFinderUtils.Set(ref selector_UISprite, "selector_UISprite", dic);
			InstaFinderUtils.Set(ref CmpUnitRosterSlot_UIWidget, "CmpUnitRosterSlot_UIWidget", dic);
			InstaFinderUtils.Set(ref dockWidget_UIWidget, "dockWidget_UIWidget", dic);
            // CmpUnitRosterSlot_Transform must already be assigned by the Set calls above; every
            // child UIWidget's starting depth is then recorded in _initialDepths.
            UIWidget[] widgets = CmpUnitRosterSlot_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach(w => _initialDepths.Add(w, w.depth));
        }
        public static CmpUnitRosterSlot Spawn(Transform parent)
        {
            // The result is cast back to CmpUnitRosterSlot; the setup block below runs only for an
            // instance whose instafound is still false.
            var unit = ObjFromPrefab<CmpUnitRosterSlot>(ref prefab, CMP_NAME, parent) as CmpUnitRosterSlot;
            if (!unit.instafound)
            {
                unit.Instafind();
                // The name label starts hidden; SetSelected shows it later.
                unit.unitName_Transform.SetActive(false);
                unit.effects = TinySprite.Init(unit.CmpUnitRosterSlot_UIWidget.transform.GetComponentsInChildren<UIWidget>());
                // The currency button is created once per instance under the upgrade dock and
                // stays hidden until ShowUpgrade needs it.
                unit.currencyButton = CmpCurrencyButton.Spawn(unit.upgradeButtonDock_Transform);
                unit.currencyButton.transform.SetActive(false);
            }
            return unit;
        }
		public void Highlight()
		{
			// Applies the shared click highlight setting to every effect built in Spawn.
			var highlight = GameDefinition.buttonClickHighlight;
			effects.RunFuncOnAll(x => x.Highlight(highlight));
		}
        /// <summary>
        /// Pooled slots are reused, so the first steps reset the callback, upgrade flag, info
        /// button, upgrade container and live effect before the new card is applied.
        /// </summary>
        public void SetContent(int rosterId, CardInst cardInst, GameObject follow, System.Action<int> clickCallback, Camera cam, SceneProp sceneProp = null)
        {
            this.onLevelupCallback = null;
            this.cardInst = cardInst;
            this._sceneProp = sceneProp;
            InfoInnerInnerBg_UILiveEffect.SetEnabledIfNot(false);
            canUpgrade = false;
            // The selector always routes through Clicked, which passes rosterId to the stored
            // click callback.
            selector_TinyButton.clickCallback = Clicked;
            InfoButton_TinyButton.clickCallback = null;
            upgradeContainer_Transform.SetActive(false);
            // Only these two colliders are toggled by SetActive, so SetContent must run before
            // SetActive.
            colliders = new Collider2D[] {
                InfoButton_BoxCollider2D,
                selector_BoxCollider2D
            };
            this.cam = cam;
            this.rosterId = rosterId;
            if (_unitProgress == null)
            {
                _unitProgress = CmpUnitProgressBar.Spawn(unitProgressDock_Transform);
            }
            if (manaDisplay == null)
            {
                manaDisplay = CmpManaCostDisplay.Spawn(manaCostDock_Transform);
            }
            _clickCallback = clickCallback;
            InfoButton_Transform.SetActive(false);
            bool hasCard = cardInst != null;
            int progress = hasCard ? cardInst.progress : 0;
            int level = hasCard ? cardInst.level : 0;
            bool requiresArtifact = false;
            UnitLevelRarityProgression progression = null;
            // Hero cards show no rarity and hide the mana cost dock; every other card type uses
            // its definition's rarity.
            rarity = cardInst.CardDef.cardType == eCardType.Hero ? eRarityType.Null : cardInst.CardDef.rarity;
            manaCostDock_Transform.SetActive(cardInst.CardDef.cardType != eCardType.Hero);
            manaDisplay.SetContent(cardInst.CardDef.manaCost);
            // The progression entry for the current level and rarity also reports whether the next
            // step needs an artifact instead of progress.
            progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardInst.CardDef.rarity, out requiresArtifact);
            unitName_UILabel.text = cardInst.CardDef.Name;
            bool isSpell = cardInst.CardDef.cardType == eCardType.Spell;
            // The spell frame and icon are shown only for spell cards, but the icon name is set
            // for every card.
            SpellContainer_Transform.SetActive(isSpell);
            SpellIcon_UISprite.spriteName = cardInst.CardDef.IconName;
            // On the artifact path the bar gets a required amount of 0 with the flag set to true,
            // and canUpgrade stays false.
            if (requiresArtifact)
            {
                _unitProgress.SetContent(
                            level,
                            cardInst.progress, 
                            0, 
                            true, 
                            eRarityType.Null, 
                            ()=>!hidden,
                            false,
                            0);
            }
            else
            {
                // Upgradable once progress reaches the required amount, for example 10 of 10 gives
                // 1.0 >= 1, so true; an amount of 0 always gives false, which avoids dividing by
                // zero.
                canUpgrade = progression.amount == 0 ? false : (float)progress / progression.amount >= 1;
                _unitProgress.SetContent(
                            level,
                            progress, 
                            progression.amount, 
                            false, 
                            rarity, 
                            ()=>!hidden,
                            false,
                            0);
            }
            // A localizer delegate instead of fixed text, so the label can fetch the string again,
            // for example after a language change.
            upgradeLabel_UILabel.localizer = () => TinyLoc.GetText("ui_common_upgrade");
            this._follow = follow;
            // Places the slot over its new target at once instead of waiting for the next position
            // update.
            UpdateFollowPos(0);
        }
        /// <summary>
        /// Pops the info button in and, by default, labels it as info with a blue inner background.
        /// </summary>
        public void ShowInfo(System.Action onClick)
        {
            InfoButton_Transform.SetActive(true);
            TinyCR.Pop(InfoButton_Transform, 0.1f, 0.1f);
            InfoButton_TinyButton.clickCallback = onClick;
            infolabel_UILabel.localizer = () => TinyLoc.GetText("ui_common_info");
            InfoInnerInnerBg_UISprite.color = Colors.activeBlue;
            // For an upgradable card the same button is relabelled as upgrade and its live effect
            // is enabled to draw attention.
            if (canUpgrade)
            {
                infolabel_UILabel.localizer = () => TinyLoc.GetText("ui_common_upgrade");
                InfoInnerInnerBg_UILiveEffect.SetEnabledIfNot(true);
            }
        }
        public void SetUpgradeButton(System.Action onLevelupCallback)
        {
            // The container appears only when the card can upgrade and ScreenMain currently lists
            // display units; otherwise it is hidden and no upgrade callback is stored.
            if (canUpgrade && ScreenMain.currentDisplayUnits.Count > 0)
            {
                upgradeContainer_Transform.SetActive(true);
                this.onLevelupCallback = onLevelupCallback;
                upgradeButton_TinyButton.clickCallback = ClickedUpgradeButton;
            }
            else
            {
                upgradeContainer_Transform.SetActive(false);
            }
        }
        public void ClickedUpgradeButton()
        {
            // Reports the click as a selection first; for spells nothing else happens.
            Clicked();
            if (cardInst.CardDef.cardType == eCardType.Spell)
            {
                return;
            }
            SceneProp foundProp = null;
            // Looks for the displayed scene prop with the same card definition id; the second
            // delegate reports whether a match was found. If none matches, the popup is sent a
            // null prop.
            ScreenMain.currentDisplayUnits.RunFuncOnAll(prop => 
            {
                if (prop.cardDefId == cardInst.cardDefId)
                {
                    foundProp = prop;
                }
            }, p => foundProp != null);
            PopupUnitDetailsRequest req = new PopupUnitDetailsRequest();
            req.card = this.cardInst;
            req.sceneProp = foundProp;
            req.onLevelUpCallback = this.onLevelupCallback;
            // The popup receives the callback stored by SetUpgradeButton, which is null if the
            // button was never enabled for this card.
            TinyUI.Queue<PopupUnitDetails>(true, req);
        }
        public void ShowUpgrade(System.Action onClick, UnitDef unitDef, CardInst cardInst)
        {
            InfoButton_Transform.SetActive(false);
            if (unitDef != null)
            {
                currencyButton.transform.SetActive(true);
                TinyCR.Pop(currencyButton.transform, 0.1f, 0.1f);
                bool requiresArtifact = false;
                // Eligibility is recomputed here from this slot's card level and progress and the
                // rarity of the card passed in.
                var prog = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.cardInst.level, cardInst.CardDef.rarity, out requiresArtifact);
                // This local canUpgrade hides the field of the same name, so the field keeps the
                // value SetContent computed.
                bool canUpgrade = prog != null && this.cardInst.progress >= prog.amount;
                // The button shows the soft-currency cost only when a progression entry exists, no
                // artifact is needed and progress covers the required amount; otherwise it is
                // hidden again right after the pop.
                if (!requiresArtifact && canUpgrade)
                {
                    currencyButton.SetContent(
                        eCurrencyType.SoftCurrency,
                        prog.cost,
                        onClick, 
                        TinyLoc.GetText("ui_common_upgrade")
                        );
                }
                else
                {
                    currencyButton.transform.SetActive(false);
                }
            }
            else
            {
                currencyButton.transform.SetActive(false);
            }
        }
        public void UpdateFollowPos(float yOffset = 0)
        {
            if (this._follow != null && cam != null)
            {
                // Projects the target's position, shifted on Y by yOffset, from the scene camera
                // into UI space.
                this.transform.position = NGUIMath.WorldToLocalPoint(_follow.transform.position.ModY(yOffset), cam, TinyUI.camera).Vec2();
                if (ScreenMain.instance != null)
                {
                    // The local names are swapped against the ScreenMain fields: maxDist holds
                    // unitUIScaleMinDist and minDist holds unitUIScaleMaxDist.
                    float maxDist = ScreenMain.instance.unitUIScaleMinDist;
                    float minDist = ScreenMain.instance.unitUIScaleMaxDist;
                    float minScale = ScreenMain.instance.unitUIScaleMin;
                    float maxScale = ScreenMain.instance.unitUIScaleMax;
                    float t = Mathf.Abs(cam.transform.position.z);
                    // Camera depth is normalized between the two distance settings; with
                    // unitUIScaleMinDist 10, unitUIScaleMaxDist 30 and camera z -20, t is 20 and
                    // dist is 0.5.
                    float dist = Mathf.Clamp01((t - maxDist) / (minDist - maxDist));
                    // dist 0 gives unitUIScaleMax and dist 1 gives unitUIScaleMin; with max 1 and
                    // min 0.5, dist 0.5 gives a scale of 0.75.
                    float lerp = Mathf.Lerp(maxScale, minScale, dist);
                    this.transform.localScale = new Vector3(lerp, lerp);
                }
            }
        }
        public void SetActive(bool enabled)
        {
            // Colliders switch on every call, but a fade only starts when the hidden state
            // actually changes, so repeated calls don't restart it.
            colliders.RunFuncOnAll(x => x.enabled = enabled);
            if (enabled && hidden)
            {
                hidden = false;
                // Fades from the current alpha to fully visible over 0.2 seconds.
                GAME.RunCR(TinyCR.Fade( (a) => CmpUnitRosterSlot_UIWidget.alpha = a, CmpUnitRosterSlot_UIWidget.alpha, 1, 0.2f));
            }
            else if (!enabled && !hidden)
            {
                hidden = true;
                // Fades from the current alpha to invisible over 0.2 seconds, while the colliders
                // are already off.
                GAME.RunCR(TinyCR.Fade( (a) => CmpUnitRosterSlot_UIWidget.alpha = a, CmpUnitRosterSlot_UIWidget.alpha, 0, 0.2f));
            }
        }
        public void SetSelected(bool selected)
        {
            // Hides the info button and selection icon on every call and shows the unit name only
            // while selected.
            InfoButton_Transform.SetActive(false);
            selectionIcon_Transform.SetActive(false);
            unitName_Transform.SetActive(selected);
        }
        public void Clicked()
        {
            // Passes this slot's rosterId so the owner of the callback knows which slot was
            // chosen.
            this._clickCallback.SafeInvoke(rosterId);
        }
        public void InfoClick()
        {
            // Nothing is queued when the slot has no card.
            if (cardInst != null)
            {
                PopupUnitDetailsRequest req = new PopupUnitDetailsRequest();
                req.card = cardInst;
                req.sceneProp = _sceneProp;
                // After a level-up, the team edit screen is shown again if it is visible;
                // otherwise the inner team screen is recentered.
                req.onLevelUpCallback = ()=>
                {
                    if (TinyUI.IsShowingUI<ScreenTeamEdit>())
                    {
                        ScreenTeamEdit.instance.Show();
                    }
                    else
                    {
                        InnerScreenTeam.instance.CenterOnEntire();
                    }
                };
                TinyUI.Queue<PopupUnitDetails>(true, req);
            }
        }
        public override void Destroy()
        {
            base.Destroy();
			// Despawns under CMP_NAME, the same name Spawn uses, and instafound stays set on the
			// instance.
			TinyObjectPooling.Despawn(this, CMP_NAME);
        }
	}
}
