/*
 * Drives one card portrait in a roster list. SetContent fills it from a card definition and an
 * optional owned instance, then SetSelected decides which buttons, labels and outline show. Clicks
 * flow through Clicked, UseClick and CancelClicked into caller-supplied callbacks keyed by the
 * card's definition id. The upgrade and info paths open a unit-details popup for the matching
 * scene prop. Tick must be called each frame to ease the portrait toward targetY, which
 * SetSelected raises when selected. Destroy hands the object to TinyObjectPooling, so SetContent
 * first resets all per-card state an earlier card left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public partial class CmpUnitRosterPortrait : TinyCmp
    {
        /// <summary>
        /// Both child components are spawned on the first SetContent and kept for every later call
        /// on the same instance.
        /// </summary>
        private CmpManaCostDisplay _manaDisplay;
        private CmpUnitProgressBar _unitProgress;
        public CardInst cardInst;
        public CardDef cardDef;
        private bool _selected;
        /// <summary>
        /// True when the owned card's progress meets the next level's required amount;
        /// SetUpgradeButton and Clicked read it.
        /// </summary>
        private bool _upgradeReady;
        public Action<int> useCallback;
        private Action<int> _clickCallback;
        public Action<UpgradeCardResponse> onUpgradedCallback;
        /// <summary>
        /// Receives a card definition id and returns false when that card can't be used;
        /// SetSelected turns false into the in-use label.
        /// </summary>
        private Func<int, bool> _validationSelection;
        public bool valid;
        private int _cost;
        private int _progressCost;
        private bool _maxLevel;
        private bool _noButtons;
        /// <summary>
        /// Icon tint: white for owned cards, Colors.DISABLED_COLOR for unowned ones;
        /// FadeToCurrentColor fades toward it.
        /// </summary>
        public Color currentOwnedColor;
        public bool selectNoneOnClick;

        /// <summary>
        /// Upward local Y offset for a selected portrait, which Tick reaches over about
        /// SELECTION_SMOOTHING_TIME seconds.
        /// </summary>
        public const float SELECTION_Y_NUDGE = 40f;
        public const float SELECTION_SMOOTHING_TIME = 0.3f;

        /// <summary>
        /// Velocity carried between Tick calls by SmoothTo; targetY is either 0 or
        /// SELECTION_Y_NUDGE.
        /// </summary>
        public float nudgeUpV;
        public float targetY;

        public bool selected;

        /// <summary>
        /// Built once from every UIWidget under this object, including those of the spawned
        /// progress bar and mana display; iconEffect is the entry whose object is named
        /// TeamFighterSprite.
        /// </summary>
        private List<TinySprite> effects;
        private TinySprite iconEffect;

        public Action onClick;
        public Action onLevelUpFinished;

        public void RunEffect()
        {
            // Highlights every collected widget, then pops the transform for 0.2 s.
            effects.RunFuncOnAll(x => x.Highlight(GameDefinition.buttonClickHighlight), null);
            TinyCR.Pop(transform, 0.2f, 0.2f);
        }

        public Coroutine FadeToCurrentColor(float time = 1f)
        {
            // The counter runs t from 0 to 1 over time seconds along the slowToFast curve, so the
            // icon moves from white to currentOwnedColor; the returned coroutine lets callers wait
            // for it.
            return GAME.RunCR(TinyCR.FloatCounter(t =>
            {
                TeamFighterSprite_UISprite.color = Color.Lerp(Color.white, currentOwnedColor, t);
            },
                                                        0f, 1f, time, TinyUI.curves.slowToFast));
        }

        public void SetContent(CardDef cardDef, CardInst cardInst, Action<int> clickCallback, Action<int> useCallback, Func<int, bool> validationSelection, bool noButtons = false, Func<bool> effectVisible = null, bool showNew = true, bool selectNoneOnClick = false)
        {
            // Clear the callbacks and visibility left by a previous card before binding this one.
            onClick = null;
            onLevelUpFinished = null;
            this.selectNoneOnClick = selectNoneOnClick;
            _upgradeReady = false;
            selected = false;
            upgradeContainer_Transform.SetActive(false);
            selectedOutline_Transform.SetActive(false);
            TeamFighterSprite_TinyButton.clickCallback = Clicked;
            InfoButton_TinyButton.clickCallback = InfoClick;
            UseButton_TinyButton.clickCallback = UseClick;
            _noButtons = noButtons;
            UnitProgressDock_Transform.SetActive(true);
            currentOwnedColor = Color.white;
            TeamFighterSprite_UISprite.color = currentOwnedColor;
            upgradeContainer_Transform.SetActive(false);
            InfoButton_Transform.SetActive(false);
            UseButton_Transform.SetActive(false);
            InUseLabel_Transform.SetActive(false);
            CancelButton_Transform.SetActive(false);
            CancelButton_TinyButton.clickCallback = null;

            // Created once per instance and reused; the dock it sits in is hidden further down
            // when cardInst is null.
            if (_unitProgress == null)
                _unitProgress = CmpUnitProgressBar.Spawn(UnitProgressDock_Transform); //must be spawned here as we want it to display on losses

            // The widget scan runs after both child components exist, so their widgets join
            // effects. It runs only once per instance, so widgets added later are not picked up.
            if (_manaDisplay == null)
            {
                _manaDisplay = CmpManaCostDisplay.Spawn(ManaCostDock_Transform);
                effects = TinySprite.Init(transform.GetComponentsInChildren<UIWidget>()).ToList();
                for (int i = 0; i < effects.Count; i++)
                {
                    var current = effects[i];
                    if (current.transform.name == "TeamFighterSprite") iconEffect = current;
                }
            }

            if (iconEffect != null) iconEffect.UseGreyScale(false);
            upgradeLabel_UILabel.localizer = () => TinyLoc.GetText("ui_common_upgrade");
            this.useCallback = useCallback;
            _clickCallback = clickCallback;
            _validationSelection = validationSelection;

            // Without a click callback the icon is fully inert: the button, the component and the
            // collider are all turned off.
            TeamFighterSprite_TinyButton.EnableButton(_clickCallback != null);
            TeamFighterSprite_TinyButton.enabled = (_clickCallback != null);
            TeamFighterSprite_BoxCollider2D.enabled = (_clickCallback != null);

            this.cardInst = cardInst;

            // A null cardInst means the card isn't owned; level and progress then count as 0.
            var isPlayerOwned = cardInst != null;
            var progress = isPlayerOwned ? cardInst.progress : 0;
            var level = isPlayerOwned ? cardInst.level : 0;
            _maxLevel = false;
            TeamFighterSprite_TinyButton.playSoundDirectFromCode = !isPlayerOwned;
            this.cardDef = cardDef;
            UnitLevelRarityProgression nextLevelProgression = null;
            var isCardNew = PlayerManager.persistentDeviceData.IsCardNew(cardDef.id);
            TeamFighterSprite_UISprite.spriteName = cardDef.IconName;
            ManaCostDock_Transform.SetActive(cardDef.cardType != eCardType.Hero);
            _manaDisplay.SetContent(cardDef.manaCost);
            // Gets the next level's cost and required amount for this level and rarity, and sets
            // _maxLevel through the out parameter; nextLevelProgression is only read when
            // _maxLevel is false.
            nextLevelProgression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardDef.rarity, out _maxLevel);
            NewContainer_Transform.SetActive(isCardNew && showNew);

            if (!_maxLevel)
            {
                _cost = nextLevelProgression.cost;
                _progressCost = nextLevelProgression.amount;
            }

            if (cardInst != null)
            {
                if (_maxLevel)
                {
                    _upgradeReady = false;
                    // At max level the bar gets 0 as the required amount and the max flag set.
                    _unitProgress.SetContent(level, cardInst.progress, 0, true, cardDef.rarity, effectVisible, false);
                }
                else
                {
                    _unitProgress.SetContent(level, progress, nextLevelProgression.amount, false, cardDef.rarity, effectVisible, false);
                    // Example: with progress 12 and a required amount of 10 the card is
                    // upgrade-ready; with progress 9 it is not.
                    if (cardInst.progress >= nextLevelProgression.amount)
                        _upgradeReady = true;
                    else
                        _upgradeReady = false;
                }
            }
            else
            {
                // Unowned cards get the disabled tint and no progress bar.
                currentOwnedColor = Colors.DISABLED_COLOR;
                TeamFighterSprite_UISprite.color = currentOwnedColor;
                UnitProgressDock_Transform.SetActive(false);
            }

            // Runs last so the selection-dependent widgets match the values set above.
            SetSelected(false);
        }

        public void SetUpgradeButton(Action onLevelupCallback, Action onClick = null)
        {
            // The upgrade button shows only for an upgrade-ready card, and only while ScreenMain
            // has at least one display unit.
            if (_upgradeReady && ScreenMain.currentDisplayUnits.Count > 0)
            {
                this.onClick = onClick;
                onLevelUpFinished = onLevelupCallback;
                upgradeContainer_Transform.SetActive(true);
                upgradeButton_TinyButton.clickCallback = ClickedUpgradeButton;
            }
            else
            {
                upgradeContainer_Transform.SetActive(false);
            }
        }

        public void ClickedUpgradeButton()
        {
            upgradeContainer_Transform.SetActive(true);
            ClearNewFlag();
            // onClick runs before the selection is cleared and the popup opens.
            onClick.SafeInvoke();
            if (CancelButton_Transform.gameObject.activeInHierarchy)
            {
                CancelButton_Transform.SetActive(false);
                CancelButton_TinyButton.clickCallback = null;
            }

            if (ScreenTeamEdit.instance != null) ScreenTeamEdit.instance.SelectNone();
            // Spells open nothing here; every other card type opens the details popup.
            if (cardInst.CardDef.cardType == eCardType.Spell)
            {

            }
            else
            {
                SceneProp foundProp = null;
                // Scans the displayed scene props for the one with this card's definition id; the
                // second delegate reports true once a match is stored. If none matches, the popup
                // gets a null sceneProp.
                ScreenMain.currentDisplayUnits.RunFuncOnAll(prop =>
                {
                    if (prop.cardDefId == cardInst.cardDefId)
                    {
                        foundProp = prop;
                    }
                }, p => foundProp != null);

                var request = new PopupUnitDetailsRequest();
                request.card = cardInst;
                request.sceneProp = foundProp;
                // This is the callback stored by SetUpgradeButton.
                request.onLevelUpCallback = onLevelUpFinished;
                TinyUI.Show<PopupUnitDetails>(request: request);
            }
        }

        /// <summary>
        /// Reads _noButtons, _validationSelection and iconEffect, so SetContent must have run first
        /// to set them and find the icon.
        /// </summary>
        public void SetSelected(bool selected)
        {
            this.selected = selected;

            CancelButton_Transform.SetActive(false);
            CancelButton_TinyButton.clickCallback = null;
            InfoButton_Transform.SetActive(selected && !_noButtons);
            UseButton_Transform.SetActive(selected && !_noButtons);
            iconEffect.UseGreyScale(false);
                
            selectedOutline_Transform.SetActive(selected);

            // Defaults to valid; only an owned card with a validator can be marked invalid.
            valid = true;
            if (_validationSelection != null && cardInst != null)
                valid = _validationSelection(cardInst.cardDefId);

            InUseLabel_Transform.SetActive(!valid);

            // activeInHierarchy is true only when every parent is active too, so the greying and
            // the hidden Use button apply only while the portrait is shown.
            if (InUseLabel_Transform.gameObject.activeInHierarchy)
            {
                UseButton_Transform.SetActive(false);
                iconEffect.UseGreyScale(true);
            }

            if (selected)
            {
                UseButton_TinyButton.EnableButton(valid);
                UseButtonInner_UISprite.color = valid ? Colors.activeBlue : Colors.notActiveBlue;
                if (cardInst != null)
                    InfoButtonlabel_UILabel.localizer = () => TinyLoc.GetText("ui_common_info");
                targetY = SELECTION_Y_NUDGE;
            }
            else
            {
                targetY = 0;
            }

            // An open upgrade container takes the place of the Info button.
            if (upgradeContainer_Transform.gameObject.activeInHierarchy)
                InfoButton_Transform.SetActive(false);

            if (cardInst == null)
                ManaCostDock_Transform.SetActive(false);
            else
                ManaCostDock_Transform.SetActive(true);
        }

        public void NotClickable()
        {
            _noButtons = true;
            InfoButton_Transform.SetActive(false);
            UseButton_Transform.SetActive(false);
            TeamFighterSprite_TinyButton.EnableButton(false);
        }

        public void Clicked()
        {
            if (cardInst != null)
            {
                // A second click on an already selected owned card opens the upgrade popup if the
                // card is ready, otherwise info. This is skipped while Cancel is up or the roster
                // is being dragged. The click callback below fires in every case.
                if (selected && !CancelButton_Transform.gameObject.activeSelf &&
                    ScreenTeamEdit.instance != null && !ScreenTeamEdit.instance.rosterScroll_UIScrollView.isDragging)
                {
                    if (_upgradeReady)
                        ClickedUpgradeButton();
                    else
                        InfoClick();
                }

                _clickCallback.SafeInvoke(cardInst.cardDefId);
                // A card shown as in use leaves noneSelectedMode; otherwise selectNoneOnClick
                // clears the team screen's selection.
                if (InUseLabel_Transform.gameObject.activeInHierarchy)
                {
                    if (ScreenTeamEdit.noneSelectedMode)
                        ScreenTeamEdit.noneSelectedMode = false;
                }
                else
                {
                    if (selectNoneOnClick)
                        ScreenTeamEdit.instance.SelectNone();
                }
            }
            else
            {
                // Unowned cards only show a floating text from GetFoundInString at the portrait.
                ScreenOverlay.instance.ShowScrollingText(cardDef.GetFoundInString(), CmpUnitRosterPortrait_Transform.position, eLabelColorType.White, CmpUnitRosterPortrait_Transform, 99999);
            }
            // The new flag is cleared only when the roster isn't being dragged, so scrolling
            // across a portrait keeps its badge.
            if (ScreenTeamEdit.instance != null && !ScreenTeamEdit.instance.rosterScroll_UIScrollView.isDragging) ClearNewFlag();
        }

        /// <summary>
        /// Clears the persisted new-card mark and hides the badge; does nothing for unowned cards.
        /// </summary>
        void ClearNewFlag()
        {
            if (cardInst != null)
            {
                PlayerManager.persistentDeviceData.ClearNewCard(cardInst.cardDefId);
                NewContainer_Transform.SetActive(false);
            }
        }

        public void UseClick()
        {
            // An invalid card ignores Use; a valid one swaps the Use button for Cancel, which
            // routes to CancelClicked.
            if (valid)
            {
                ClearNewFlag();
                useCallback.SafeInvoke(cardInst.cardDefId);
                UseButton_Transform.SetActive(false);
                CancelButton_Transform.SetActive(true);
                CancelButton_TinyButton.clickCallback = CancelClicked;
            }
        }

        public void CancelClicked()
        {
            // Clicked runs while Cancel is still active, so its selected-card branch doesn't open
            // a popup; Cancel is hidden only afterwards.
            Clicked();
            CancelButton_Transform.SetActive(false);
            CancelButton_TinyButton.clickCallback = null;
            Game.PlaySound(eSoundFXType.UI_Click_Negative);
            ScreenTeamEdit.instance.SelectNone();
        }

        public void Tick(float dt)
        {
            // Eases local Y toward targetY, keeping the velocity in nudgeUpV from frame to frame.
            var localPos = transform.localPosition;
            var y = localPos.y.SmoothTo(targetY, ref nudgeUpV, SELECTION_SMOOTHING_TIME);
            transform.localPosition = transform.localPosition.SetY(y);
        }

        public void InfoClick()
        {
            ClearNewFlag();
            if (cardInst.CardDef.cardType == eCardType.Spell)
            {

            }
            else
            {
                SceneProp foundProp = null;
                ScreenMain.currentDisplayUnits.RunFuncOnAll(prop =>
                {
                    if (prop.cardDefId == cardInst.cardDefId)
                    {
                        foundProp = prop;
                    }
                }, p => foundProp != null);

                var request = new PopupUnitDetailsRequest();
                request.card = cardInst;
                request.sceneProp = foundProp;
                // After a level-up started from here, the team edit screen is shown again.
                request.onLevelUpCallback = () =>
                    {
                        ScreenTeamEdit.instance.Show();
                    };
                TinyUI.Show<PopupUnitDetails>(request: request);
            }
        }

        /// <summary>
        /// Stores the callback and asks PlayerDataMediator for the upgrade; UpgradeCompleteCallback
        /// delivers the response later.
        /// </summary>
        public void UpgradeClick(Action<UpgradeCardResponse> onUpgradedCallback)
        {
            this.onUpgradedCallback = onUpgradedCallback;
            PlayerDataMediator.UpgradeCard(cardInst, UpgradeCompleteCallback);
        }

        public void UpgradeCompleteCallback(UpgradeCardResponse response)
        {
            // Invoked once, then cleared so a later response can't reach an old callback.
            onUpgradedCallback.SafeInvoke(response);
            onUpgradedCallback = null;
        }

        public override void Destroy()
        {
            // CMP_NAME is the same name Spawn uses to load the prefab.
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
