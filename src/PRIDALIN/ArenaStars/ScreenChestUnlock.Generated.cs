/*
 * Plays a chest-opening screen that reveals each reward of one or more chests in turn. SetContent
 * prepares the first chest's rewards, grants them and centres the camera on the chest; OpenChest,
 * passed as the camera callback, starts OpenAllChestsCR, which runs OpenChestCR once per chest and
 * waits for a tap between chests. Tick turns Escape, mouse presses and the off-screen button into
 * flags that the coroutines poll (canClickToSkip, clickedToSpeedupTransition, _waitForNextTap),
 * and it eases the vignette the legendary reveal waits on. Awake must run first, because it looks
 * up component references and builds the display unit and the dock slots. Init records diorama and
 * overlay state that TransOutCR restores before it invokes the content's completion callback.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
using System.Linq;

using Stream = System.IO.Stream;
using File = System.IO.File;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The screen is a UIBase whose lifecycle overrides (Init, Tick, SetContent, TransInCR,
    /// TransOutCR, Cleanup) are called by the UI framework.
    /// </summary>
    public class ScreenChestUnlock : UIBase
    {
        /// <summary>
        /// Each [NonSerialized] reference in this block is filled in Awake from a dictionary of
        /// components keyed by the same string as the field name.
        /// </summary>
        [NonSerialized]public BoxCollider2D OffscreenAutomatedTestButton_BoxCollider2D;
        [NonSerialized]public ScreenChestUnlock ScreenChestUnlock_ScreenChestUnlock;
        [NonSerialized]public TinyButton OffscreenAutomatedTestButton_TinyButton;
        [NonSerialized]public TinyLabel nameLabel_TinyLabel;
        [NonSerialized]public TinyLabel amountLeftPrefix_TinyLabel;
        [NonSerialized]public TinyLabel amountLeftVal_TinyLabel;
        [NonSerialized]public TinyLabel NextChestLabel_TinyLabel;
        [NonSerialized]public Transform ScreenChestUnlock_Transform;
        [NonSerialized]public Transform OffscreenAutomatedTestButton_Transform;
        [NonSerialized]public Transform Vignette_Transform;
        [NonSerialized]public Transform ChestUnlocked_Transform;
        [NonSerialized]public Transform nameLabel_Transform;
        [NonSerialized]public Transform amountLeftPrefix_Transform;
        [NonSerialized]public Transform cardIconShadow_Transform;
        [NonSerialized]public Transform cardIcon_Transform;
        [NonSerialized]public Transform amountLeftVal_Transform;
        [NonSerialized]public Transform blackLabelBar_Transform;
        [NonSerialized]public Transform blackCardBar_Transform;
        [NonSerialized]public Transform unlockedItems_Transform;
        [NonSerialized]public Transform unlockedItemsDock_Transform;
        [NonSerialized]public Transform itemPosition_Transform;
        [NonSerialized]public Transform NextChestLabel_Transform;
        [NonSerialized]public UIGrid unlockedItemsDock_UIGrid;
        [NonSerialized]public UILabel nameLabel_UILabel;
        [NonSerialized]public UILabel amountLeftPrefix_UILabel;
        [NonSerialized]public UILabel amountLeftVal_UILabel;
        [NonSerialized]public UILabel NextChestLabel_UILabel;
        [NonSerialized]public UIPanel ScreenChestUnlock_UIPanel;
        [NonSerialized]public UISprite OffscreenAutomatedTestButton_UISprite;
        [NonSerialized]public UISprite Vignette_UISprite;
        [NonSerialized]public UISprite cardIconShadow_UISprite;
        [NonSerialized]public UISprite cardIcon_UISprite;
        [NonSerialized]public UISprite blackLabelBar_UISprite;
        [NonSerialized]public UISprite blackCardBar_UISprite;
        [NonSerialized]public UIWidget ChestUnlocked_UIWidget;
        [NonSerialized]public UIWidget unlockedItems_UIWidget;

        /// <summary>
        /// Set only by SetContent, then read by OpenAllChestsCR and TransOutCR, so both need
        /// SetContent to have run with a matching content object.
        /// </summary>
        private ScreenChestUnlockContent _content;
        /// <summary>
        /// Captured in Init and handed back to ArenaStars.EnableDiorama in TransOutCR.
        /// </summary>
        [NonSerialized]public bool prevShowingDiorama;
        /// <summary>
        /// Captured in Init and restored with GAME.ShowOverlayBits in TransOutCR, undoing the
        /// OverlayElementType.None set in SetContent.
        /// </summary>
        [NonSerialized]public OverlayElementType prevMask;
        /// <summary>
        /// Pooled chest model spawned once in Awake; it is shown in Init, opened per chest and
        /// hidden in TransOutCR.
        /// </summary>
        [NonSerialized]public SceneProp currentChestDisplayUnit;
        /// <summary>
        /// Rebuilt in every SetupForOpenChestData as a box of chestFocusSize centred on the display
        /// unit's position shifted by chestFocusOffset; SetContent hands it to the camera.
        /// </summary>
        public Bounds chestFocusBounds;
        public Vector2 chestFocusSize;
        public Vector2 chestFocusOffset;
        private TinySprite underlineHighlight;
        /// <summary>
        /// Becomes true only at the end of OpenAllChestsCR; from then on Tick treats a tap or
        /// Escape as a request to close instead of a skip.
        /// </summary>
        public bool finishedTransition;
        /// <summary>
        /// When true, most timings in OpenChestCR drop to 0.1 s, pips use 0.5 and the item wait and
        /// number count-up are skipped; it is cleared again after each item settles.
        /// </summary>
        public bool clickedToSpeedupTransition;
        /// <summary>
        /// Arms one speed-up: Tick consumes it on the first tap, and OpenChestCR re-arms it only
        /// after an item has settled.
        /// </summary>
        public bool canClickToSkip;
        [NonSerialized]public GameObject sparklePrefab;
        public const int ITEM_LOCATION_COUNT = 3;
        /// <summary>
        /// Read every Tick: Legendary drives the vignette towards 1, any other value towards 0.
        /// </summary>
        public eRarityType currentItemRarity;
        /// <summary>
        /// vignetteAmount and vignetteV are the value and velocity pair passed to SmoothTo; the
        /// legendary branch of OpenChestCR waits until vignetteAmount reaches 0.98.
        /// </summary>
        public float vignetteAmount;
        public float vignetteV;
        /// <summary>
        /// Value and velocity pair for the legendary chest tint, eased towards 1 inside OpenChestCR
        /// itself rather than in Tick.
        /// </summary>
        public float legendaryGlowAmount;
        public float legendaryGlowV;
        public ChestDef chestDef;
        /// <summary>
        /// Legendary burn effect; it is spawned at most once while non-null and killed when a pip
        /// lands, when a non-legendary item follows, or in TransOutCR.
        /// </summary>
        public CmpParticleEffect glow;
        /// <summary>
        /// Offset from ChestItemSlide1 for the slide sound; it grows with each item pushed off the
        /// dock and the sound is capped at ChestItemSlide8.
        /// </summary>
        public int currentSoundIndex;
        /// <summary>
        /// Set by OpenAllChestsCR between chests and cleared by Tick on the next tap, which lets
        /// the coroutine continue.
        /// </summary>
        private bool _waitForNextTap;
        /// <summary>
        /// Lasts a single frame: Tick reads it as a tap and clears it at the end.
        /// </summary>
        private bool _clickedOffscreenButton;
        /// <summary>
        /// Items spawned for the chest being shown; they are released at the start of each setup
        /// and in Cleanup.
        /// </summary>
        private List<CmpUnlockedItem> _newRewards = new List<CmpUnlockedItem>();
        public float componentSlideInTime = 0.3f;
        /// <summary>
        /// Seconds used both for the amount count-up and for the progress bar fill of each revealed
        /// item.
        /// </summary>
        public float numberCountingTime = 1.5f;
        /// <summary>
        /// Card definition ids the player did not own before this chest's rewards were processed;
        /// only this list drives the NEW badge.
        /// </summary>
        public List<int> newCards = new List<int>();
        public List<int> newEmotes = new List<int>();
        public List<int> newSkins = new List<int>();
        /// <summary>
        /// Three empty slot transforms created in Awake under the dock; items move to the slot
        /// given by their destinationIndex.
        /// </summary>
        public Transform[] itemLocations = new Transform[ITEM_LOCATION_COUNT];
        /// <summary>
        /// Items currently in the dock, oldest first; once all slots are taken the oldest is
        /// removed with Dequeue and slid off screen.
        /// </summary>
        public List<CmpUnlockedItem> currentOnScreenCmps = new List<CmpUnlockedItem>();


        /// <summary>
        /// Resolves the component references first, because the rest of Awake uses
        /// blackLabelBar_UISprite, unlockedItemsDock_Transform and the test button.
        /// ScreenMain.instance must already exist for its display unit prefab.
        /// </summary>
        public void Awake()
        {
            Dictionary<string, Component> found;
            InstaFinderUtils.Dic(gameObject, out found);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_BoxCollider2D, "OffscreenAutomatedTestButton_BoxCollider2D", found);
            InstaFinderUtils.Set(ref ScreenChestUnlock_ScreenChestUnlock, "ScreenChestUnlock_ScreenChestUnlock", found);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_TinyButton, "OffscreenAutomatedTestButton_TinyButton", found);
            InstaFinderUtils.Set(ref nameLabel_TinyLabel, "nameLabel_TinyLabel", found);
            InstaFinderUtils.Set(ref amountLeftPrefix_TinyLabel, "amountLeftPrefix_TinyLabel", found);
            InstaFinderUtils.Set(ref amountLeftVal_TinyLabel, "amountLeftVal_TinyLabel", found);
            InstaFinderUtils.Set(ref NextChestLabel_TinyLabel, "NextChestLabel_TinyLabel", found);
            InstaFinderUtils.Set(ref ScreenChestUnlock_Transform, "ScreenChestUnlock_Transform", found);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_Transform, "OffscreenAutomatedTestButton_Transform", found);
            InstaFinderUtils.Set(ref Vignette_Transform, "Vignette_Transform", found);
            InstaFinderUtils.Set(ref ChestUnlocked_Transform, "ChestUnlocked_Transform", found);
            InstaFinderUtils.Set(ref nameLabel_Transform, "nameLabel_Transform", found);
            InstaFinderUtils.Set(ref amountLeftPrefix_Transform, "amountLeftPrefix_Transform", found);
            InstaFinderUtils.Set(ref cardIconShadow_Transform, "cardIconShadow_Transform", found);
            InstaFinderUtils.Set(ref cardIcon_Transform, "cardIcon_Transform", found);
            InstaFinderUtils.Set(ref amountLeftVal_Transform, "amountLeftVal_Transform", found);
            InstaFinderUtils.Set(ref blackLabelBar_Transform, "blackLabelBar_Transform", found);
            InstaFinderUtils.Set(ref blackCardBar_Transform, "blackCardBar_Transform", found);
            InstaFinderUtils.Set(ref unlockedItems_Transform, "unlockedItems_Transform", found);
            InstaFinderUtils.Set(ref unlockedItemsDock_Transform, "unlockedItemsDock_Transform", found);
            InstaFinderUtils.Set(ref itemPosition_Transform, "itemPosition_Transform", found);
            InstaFinderUtils.Set(ref NextChestLabel_Transform, "NextChestLabel_Transform", found);
            InstaFinderUtils.Set(ref unlockedItemsDock_UIGrid, "unlockedItemsDock_UIGrid", found);
            InstaFinderUtils.Set(ref nameLabel_UILabel, "nameLabel_UILabel", found);
            InstaFinderUtils.Set(ref amountLeftPrefix_UILabel, "amountLeftPrefix_UILabel", found);
            InstaFinderUtils.Set(ref amountLeftVal_UILabel, "amountLeftVal_UILabel", found);
            InstaFinderUtils.Set(ref NextChestLabel_UILabel, "NextChestLabel_UILabel", found);
            InstaFinderUtils.Set(ref ScreenChestUnlock_UIPanel, "ScreenChestUnlock_UIPanel", found);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_UISprite, "OffscreenAutomatedTestButton_UISprite", found);
            InstaFinderUtils.Set(ref Vignette_UISprite, "Vignette_UISprite", found);
            InstaFinderUtils.Set(ref cardIconShadow_UISprite, "cardIconShadow_UISprite", found);
            InstaFinderUtils.Set(ref cardIcon_UISprite, "cardIcon_UISprite", found);
            InstaFinderUtils.Set(ref blackLabelBar_UISprite, "blackLabelBar_UISprite", found);
            InstaFinderUtils.Set(ref blackCardBar_UISprite, "blackCardBar_UISprite", found);
            InstaFinderUtils.Set(ref ChestUnlocked_UIWidget, "ChestUnlocked_UIWidget", found);
            InstaFinderUtils.Set(ref unlockedItems_UIWidget, "unlockedItems_UIWidget", found);

            currentChestDisplayUnit = TinyObjectPooling.Spawn(ScreenMain.instance.displayUnitPrefab, "display unit", Vector3.zero).GetComponent<SceneProp>();
              underlineHighlight = new TinySprite();
              // The underline highlight wraps the black label bar sprite and is flashed in
              // OpenChestCR when the chest opens.
              underlineHighlight.Init(blackLabelBar_UISprite);
              sparklePrefab = TinyRes.LoadResFromBundle<GameObject>(eAssetBundleType.fx, "ChestSparkles");
              // Builds slots named item_1 to item_3 as children of the dock. The UIGrid
              // repositioning in SetupForOpenChestData lays out the dock's children, which include
              // these slots.
              for (int n = 0; n < ITEM_LOCATION_COUNT; n++)
              {
                  GameObject container = new GameObject("item_" + (n + 1));
                  container.transform.parent = unlockedItemsDock_Transform;
                  itemLocations[n] = container.transform;
              }
              // A click on the off-screen button is handled as if the screen had been tapped,
              // through _clickedOffscreenButton.
              OffscreenAutomatedTestButton_TinyButton.clickCallback = OffScreenButtonClicked;
          }

        private void OffScreenButtonClicked()
        {
            _clickedOffscreenButton = true;
        }

        /// <summary>
        /// Spawns the pooled sparkle effect at a fixed world position and rotation, recolours it
        /// over its lifetime with the rarity gradient when it has a ParticleSystem, and returns it
        /// to the pool after 2 seconds. OpenChestCR uses it only for Common items.
        /// </summary>
        public void SpawnSparkles(Gradient gradientColor)
        {
            GameObject go = TinyObjectPooling.Spawn(sparklePrefab, "ChestSparkles", new Vector3(-0.013f, 0.162f, 0.117f), Quaternion.Euler(-75f, -41f, 4f), null);
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particles.colorOverLifetime;
                colorOverLifetime.color = gradientColor;
            }
            MonoBehaviorUtility.DelayedFunction(() =>
            {
                TinyObjectPooling.Despawn(go, "ChestSparkles");
            }, 2f);
        }

        /// <summary>
        /// Resets the finished flag and saves the diorama and overlay state before SetContent
        /// changes it, so that TransOutCR can restore it.
        /// </summary>
        public override void Init()
        {
            base.Init();
            finishedTransition = false;
            prevShowingDiorama = ArenaStars.showingDiorama;
            prevMask = ScreenOverlay.currentMask;
            currentChestDisplayUnit.Show(true, 0f);
            NextChestLabel_Transform.SetActive(false);
        }

        /// <summary>
        /// Escape works only while the screen is Active and focused: it closes the screen once the
        /// sequence is finished, otherwise it uses up the armed speed-up. A mouse press or an
        /// off-screen click before the end uses the speed-up and releases a between-chest wait;
        /// after the end, and while Active, it plays a click sound and closes.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (state == UIBase.State.Active && Input.GetKeyUp(KeyCode.Escape) && hasFocus)
            {
                if (finishedTransition)
                {
                    Close();
                }
                else if (canClickToSkip)
                {
                    canClickToSkip = false;
                    clickedToSpeedupTransition = true;
                }
            }

            if (!finishedTransition && (Input.GetMouseButtonDown(0) || _clickedOffscreenButton))
            {
                if (canClickToSkip)
                {
                    canClickToSkip = false;
                    clickedToSpeedupTransition = true;
                }
                if (_waitForNextTap)
                {
                    _waitForNextTap = false;
                }
            }
            else if (state == UIBase.State.Active && finishedTransition && (Input.GetMouseButtonDown(0) || _clickedOffscreenButton))
            {
                Game.PlaySound(eSoundFXType.UI_Click, null, -1);
                Close();
            }

            // OpenChestCR blocks on this smoothing for legendary items, so the reveal only
            // progresses while Tick keeps being called.
            float targetVignette = currentItemRarity == eRarityType.Legendary ? 1f : 0f;
            vignetteAmount = NGUIExtensions.SmoothTo(vignetteAmount, targetVignette, ref vignetteV, 0.3f);
            Vignette_UISprite.alpha = vignetteAmount;
            // Cleared last so that one button click counts as exactly one tap in the checks above.
            _clickedOffscreenButton = false;
        }

        /// <summary>
        /// Returns the reward items of the last chest before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            TinyCmp.CleanupTinyCmpList(_newRewards);
            base.Cleanup();
        }

        /// <summary>
        /// Expects a ScreenChestUnlockContent with at least one entry in data. The first chest is
        /// prepared and its rewards granted here, which is why OpenAllChestsCR passes setData false
        /// for index 0. The reveal starts from OpenChest, which is passed as the callback of
        /// CenterOnBounds.
        /// </summary>
        public override void SetContent(object content = null)
        {
            _content = content as ScreenChestUnlockContent;
            Game.PlaySound(eSoundFXType.ChestUnlockFanfare, null, -1);
            SetupForOpenChestData(_content.data[0]);
            ScreenMain.managementCamera.CenterOnBounds(chestFocusBounds, OpenChest);
            GAME.ShowOverlayBits(OverlayElementType.None);
            ScreenMain.SetScenePropsStatus(false);
            base.SetContent(content);
        }

        /// <summary>
        /// Builds the reward items for one chest and grants the rewards. The new-item lists must be
        /// filled before ProcessRewardData runs, because after that GetInst would find every reward
        /// and nothing would count as new.
        /// </summary>
        private void SetupForOpenChestData(OpenChestData data)
        {
            RewardData rewardData = data.rewardData;

            newCards.Clear();
            rewardData.updatedCards.RunFuncOnAll((CardInst cardInst) =>
            {
                if (PlayerManager.cards.GetInst(cardInst.cardDefId) == null)
                {
                    newCards.Add(cardInst.cardDefId);
                }
            }, null);

            newSkins.Clear();
            rewardData.skins.RunFuncOnAll((SkinInst skinInst) =>
            {
                if (PlayerManager.skins.GetInst(skinInst.defId) == null)
                {
                    newSkins.Add(skinInst.defId);
                }
            }, null);

            newEmotes.Clear();
            rewardData.emotes.RunFuncOnAll((EmoteInst emoteInst) =>
            {
                if (PlayerManager.emotes.GetInst(emoteInst.defId) == null)
                {
                    newEmotes.Add(emoteInst.defId);
                }
            }, null);

            // Releases the items of the previous chest before new ones are spawned.
            TinyCmp.CleanupTinyCmpList(_newRewards);
            // The sorted order is written back into rewardData, so the items below are spawned,
            // and the rewards processed, in reveal order.
            List<RewardInst> sortedRewards = rewardData.rewards.ToList();
            sortedRewards.Sort(SortRewards);
            rewardData.rewards = sortedRewards.ToArray();

            for (int n = 0; n < rewardData.rewards.Length; n++)
            {
                CmpUnlockedItem item = CmpUnlockedItem.Spawn(unlockedItems_Transform);
                item.SetContent(rewardData.rewards[n]);
                _newRewards.Add(item);
            }

            // Lays out the dock once and then disables the grid, so the animated moves in
            // OpenChestCR are not overridden by the grid.
            unlockedItemsDock_UIGrid.Reposition();
            unlockedItemsDock_UIGrid.enabled = false;
            // The chest header stays invisible until OpenChestCR fades it in.
            ChestUnlocked_UIWidget.alpha = 0f;

            chestDef = TinyDefinition.LookupDefinition<ChestDef>(data.chestDefId);
            nameLabel_UILabel.text = chestDef.GetLocalizedName();
            currentChestDisplayUnit.SetChest(chestDef);
            chestFocusBounds = new Bounds(currentChestDisplayUnit.transform.position.AddOffset(chestFocusOffset), chestFocusSize);

            // Rewards are granted here only outside a scripted tutorial battle; the reveal plays
            // either way.
            if (!TutorialManager.InScriptedBattle)
            {
                PlayerManager.ProcessRewardData(new RewardData[] { rewardData });
            }

            // Each item is parked hidden at the right edge of the screen at its own height. Slot
            // indices are clamped to the last slot: with 5 rewards the destinations are 0, 1, 2,
            // 2, 2, and later items are decremented as the dock shifts.
            for (int n = 0; n < _newRewards.Count; n++)
            {
                CmpUnlockedItem item = _newRewards[n];
                Vector2 startPos = TinyUI.MidRightWorld();
                item.transform.position = startPos.SetY(item.transform.position.y);
                item.gameObject.SetActive(false);
                item.destinationIndex = n < ITEM_LOCATION_COUNT ? n : ITEM_LOCATION_COUNT - 1;
            }
        }

        /// <summary>
        /// Orders rewards by the numeric value of their type first. Within a type, currencies sort
        /// by larger amount first, skins and emotes by larger defId first, and cards by rarity
        /// value ascending and then larger amount first. Example: two cards of equal rarity, A with
        /// amount 10 and B with 4, give 4 - 10 = -6, so A comes first. A card with no definition
        /// compares as equal.
        /// </summary>
        private int SortRewards(RewardInst A, RewardInst B)
        {
            eRewardType typeA = A.rewardType;
            eRewardType typeB = B.rewardType;
            if (typeA != typeB)
            {
                return (int)typeA - (int)typeB;
            }

            switch (typeA)
            {
                case eRewardType.HardCurrency:
                case eRewardType.SoftCurrency:
                    return B.amount - A.amount;
                case eRewardType.Skin:
                    return B.defId - A.defId;
                case eRewardType.Emote:
                    return B.defId - A.defId;
                case eRewardType.Card:
                    CardDef cardA = TinyDefinition.LookupDefinition<CardDef>(A.defId);
                    CardDef cardB = TinyDefinition.LookupDefinition<CardDef>(B.defId);
                    if (cardA == null || cardB == null)
                    {
                        return 0;
                    }
                    if (cardB.rarity == cardA.rarity)
                    {
                        return B.amount - A.amount;
                    }
                    return (int)cardA.rarity - (int)cardB.rarity;
                default:
                    return 0;
            }
        }

        private void OpenChest()
        {
            StartCoroutine(OpenAllChestsCR());
        }

        /// <summary>
        /// Chest definition ids 7, 6 and 5 are checked first and take priority over rarity. Any
        /// rarity not listed below plays no opening sound.
        /// </summary>
        private void PlayChestSound()
        {
            if (chestDef.id == 7)
            {
                Game.PlaySound(eSoundFXType.ChestGoddessOpen, null, -1);
            }
            else if (chestDef.id == 6)
            {
                Game.PlaySound(eSoundFXType.ChestHeroOpen, null, -1);
            }
            else if (chestDef.id == 5)
            {
                Game.PlaySound(eSoundFXType.ChestMagicOpen, null, -1);
            }
            else
            {
                switch (chestDef.rarity)
                {
                    case eRarityType.Common:
                    case eRarityType.Rare:
                        Game.PlaySound(eSoundFXType.ChestCollect, null, -1);
                        break;
                    case eRarityType.Epic:
                        Game.PlaySound(eSoundFXType.ChestMagicOpen, null, -1);
                        break;
                    case eRarityType.Legendary:
                        Game.PlaySound(eSoundFXType.ChestLegendaryOpen, null, -1);
                        break;
                    case eRarityType.Heroic:
                        Game.PlaySound(eSoundFXType.ChestHeroOpen, null, -1);
                        break;
                }
            }
        }

        /// <summary>
        /// Plays each chest in order. Index 0 was already prepared by SetContent, so only later
        /// chests pass setData true. Between chests (for 3 chests that is twice, never after the
        /// last) it fades in the next-chest label over 0.2 s and waits for a tap. At the end it
        /// restores the main audio mix and sets finishedTransition, so the next tap closes the
        /// screen.
        /// </summary>
        public IEnumerator OpenAllChestsCR()
        {
            for (int i = 0; i < _content.data.Length; i++)
            {
                OpenChestData openData = _content.data[i];
                yield return OpenChestCR(openData, i != 0);

                if (i < _content.data.Length - 1)
                {
                    NextChestLabel_Transform.SetActive(true);
                    yield return TinyCR.Fade((float val) =>
                    {
                        NextChestLabel_UILabel.alpha = val;
                    }, 0f, 1f, 0.2f, null, 0f, null);

                    // Set only after the fade ends; a tap during the fade does not release this
                    // wait. The releasing tap may also set clickedToSpeedupTransition, but
                    // OpenChestCR clears it when it starts.
                    _waitForNextTap = true;
                    while (_waitForNextTap)
                    {
                        yield return null;
                    }

                    NextChestLabel_Transform.SetActive(false);
                    NextChestLabel_UILabel.alpha = 0f;
                }
            }

            TinyAudio.TransitionToMain();
            finishedTransition = true;
        }

        /// <summary>
        /// Reveals the rewards of one chest one at a time. With setData true it first plays the
        /// explosion and prepares the chest's data; otherwise it uses what SetContent prepared.
        /// Each item goes through an optional legendary build-up, a pip flying from the chest, the
        /// item reveal and counting, and a slide into the dock.
        /// </summary>
        public IEnumerator OpenChestCR(OpenChestData data, bool setData = true)
        {
            currentOnScreenCmps.Clear();
            // canClickToSkip ends this block false, so taps during the chest opening do nothing.
            // It is first armed at the end of an item, which means a speed-up affects the items
            // after the one on screen.
            canClickToSkip = true;
            clickedToSpeedupTransition = false;
            vignetteAmount = 0f;
            legendaryGlowAmount = 0f;
            currentSoundIndex = 0;
            currentItemRarity = eRarityType.Null;
            canClickToSkip = false;

            GAME.DisplayCamShake(ArenaStars.GameDefinition.chestOpenShake);
            PlayChestSound();

            if (setData)
            {
                GameDef def = ArenaStars.GameDefinition;
                Vector2 chestUIPos = TinyUI.WorldToUI(currentChestDisplayUnit.transform.position);
                CmpParticleEffect.Spawn(def.epicChestExplosion, chestUIPos, false, null);
                SetupForOpenChestData(data);
            }

            currentChestDisplayUnit.OpenDisplayChest();

            // The header shows "x" followed by the number of rewards, and the number counts down
            // as items are revealed.
            int finalRewardCount = _newRewards.Count;
            amountLeftVal_UILabel.text = finalRewardCount.ToString();
            amountLeftPrefix_UILabel.text = "x";

            StartCoroutine(TinyCR.Fade((float alpha) =>
            {
                ChestUnlocked_UIWidget.alpha = alpha;
            }, 0f, 1f, 0.05f, null, 0f, null));
            TinyCR.Pop(ChestUnlocked_Transform, 0.15f, 1f);

            // Matches the 0.15 s pop of the header before the looping sound and the underline
            // highlight start.
            yield return new WaitForSeconds(0.15f);

            // The predicate keeps the loop sound going only while the screen is Active.
            Game.PlaySound(eSoundFXType.ChestOpenLoop, (float time) => state == UIBase.State.Active, -1);
            underlineHighlight.Highlight(ArenaStars.GameDefinition.buttonClickHighlight, (Action)null, 0f);

            yield return new WaitForSeconds(0.5f);

            // The counter and its bar appear only when the chest has at least one reward.
            if (finalRewardCount > 0)
            {
                amountLeftVal_Transform.SetActive(true);
                amountLeftPrefix_Transform.SetActive(true);
                blackCardBar_Transform.SetActive(true);
            }

            GameDef gameDef = ArenaStars.GameDefinition;

            for (int i = 0; i < finalRewardCount; i++)
            {
                CmpUnlockedItem cmp = _newRewards[i];
                currentItemRarity = cmp.rarity;
                ChestPipArgs args = currentItemRarity == eRarityType.Legendary ? ArenaStars.GameDefinition.chestPipLegArgs : ArenaStars.GameDefinition.chestPipArgs;

                // A legendary item lowers the audio through a low-pass filter, waits for Tick to
                // bring the vignette to 0.98, spawns the burn glow if none exists yet, and then
                // eases the chest FX tint from white to the legendary colour one frame at a time.
                if (currentItemRarity == eRarityType.Legendary)
                {
                    TinyAudio.TransitionToLowPass();
                    while (vignetteAmount < 0.98f)
                    {
                        yield return null;
                    }

                    Vector2 glowPos = TinyUI.WorldToUI(currentChestDisplayUnit.transform.position.AddOffset(args.spawnOffset));
                    ParticleEffectArgs effectArgs = ArenaStars.GameDefinition.legChestBurn;
                    if (glow == null)
                    {
                        glow = CmpParticleEffect.Spawn(effectArgs, glowPos, true, null);
                    }

                    while (legendaryGlowAmount < 0.98f)
                    {
                        legendaryGlowAmount = NGUIExtensions.SmoothTo(legendaryGlowAmount, 1f, ref legendaryGlowV, 0.3f);
                        currentChestDisplayUnit.SetChestFXTint(Color.Lerp(Color.white, ArenaStars.GameDefinition.Legendary, legendaryGlowAmount));
                        yield return null;
                    }
                }
                else
                {
                    // A non-legendary item removes any glow left by an earlier legendary one and
                    // resets the tint before the shake.
                    if (glow != null)
                    {
                        glow.FullKill();
                        glow = null;
                    }
                    currentChestDisplayUnit.SetChestFXTint(Color.white);
                    GAME.DisplayCamShake(ArenaStars.GameDefinition.mediumCamShake);
                }

                // Shows the number of items still to come: with 5 rewards the counter reads 4
                // after the first item. On the last item the counter, its prefix and the bar are
                // cleared and hidden.
                amountLeftVal_UILabel.text = (finalRewardCount - (i + 1)).ToString();
                if (i + 1 == finalRewardCount)
                {
                    amountLeftVal_UILabel.text = string.Empty;
                    amountLeftPrefix_UILabel.text = string.Empty;
                    amountLeftVal_Transform.SetActive(false);
                    amountLeftPrefix_Transform.SetActive(false);
                    blackCardBar_Transform.SetActive(false);
                }
                TinyCR.Pop(amountLeftVal_UILabel.transform, 0.1f, 0.1f);

                Gradient rarityGrad = ArenaStars.GameDefinition.GetRarityColorGrad(cmp.rarity);
                Color rarityColor = Color.white;

                // Common items get sparkles. Other rarities get a poof effect at the chest's world
                // point, but only when the definition supplies one for that rarity.
                if (cmp.rarity == eRarityType.Common)
                {
                    SpawnSparkles(rarityGrad);
                }
                else
                {
                    ParticleEffectArgs poofArgs = ArenaStars.GameDefinition.GetRarityChestPoof(cmp.rarity);
                    if (poofArgs != null)
                    {
                        Vector3 poofPos = TinyUI.WorldToUI(new Vector3(-0.013f, 0.162f, 0.117f));
                        CmpParticleEffect.Spawn(poofArgs, poofPos, false, null);
                    }
                }

                // Cleared by the pip's arrival callback; the loop below holds the item back until
                // the pip has landed. The pip gets 0.5 when sped up and -1 otherwise.
                bool waiting = true;
                Game.PlaySound(eSoundFXType.ChestCardBurst, null, -1);

                // Common pips are spawned with Null rarity; every other rarity is passed through.
                eRarityType pipRarity = currentItemRarity != eRarityType.Common ? currentItemRarity : eRarityType.Null;
                CmpChestPip.Spawn(args, currentChestDisplayUnit.transform, itemPosition_Transform.position, rarityGrad, rarityGrad, rarityColor, () =>
                {
                    if (glow != null)
                    {
                        glow.FullKill();
                        glow = null;
                    }
                    ParticleEffectArgs hitArgs = ArenaStars.GameDefinition.GetRarityCardHit(cmp.rarity);
                    if (hitArgs != null)
                    {
                        CmpParticleEffect.Spawn(hitArgs, itemPosition_Transform.position, false, null);
                    }
                    if (currentItemRarity == eRarityType.Legendary)
                    {
                        GAME.DisplayCamShake(ArenaStars.GameDefinition.largeCamShake);
                    }
                    waiting = false;
                }, clickedToSpeedupTransition ? 0.5f : -1f, null, null, 1f, false, 0, pipRarity);

                while (waiting)
                {
                    yield return null;
                }

                // The amount text is blanked before the item appears, so that either the count-up
                // or the direct assignment below fills it.
                cmp.amountLabel_UILabel.text = string.Empty;
                cmp.gameObject.SetActive(true);
                PlayPipSound(cmp);
                cmp.transform.localScale = args.itemStartScale;
                cmp.BottomContainer_UIWidget.alpha = 1f;
                cmp.transform.position = itemPosition_Transform.position.AddOffset(args.endOffset);

                // Normally the amount counts up and the progress bar fills over
                // numberCountingTime, with a fill sound only for cards. When sped up, the final
                // amount is written at once with comma grouping.
                if (!clickedToSpeedupTransition)
                {
                    cmp.progressBar.SetEmpty();
                    cmp.CountUpFinalRewards(numberCountingTime);
                    cmp.progressBar.FillEffect(numberCountingTime, cmp.rewardType == eRewardType.Card ? eSoundFXType.CardProgressFill : eSoundFXType.None);
                }
                else
                {
                    cmp.amountLabel_UILabel.text = cmp.finalRewardAmount.ToCommaString();
                }

                cmp.Highlight(args.itemShowHighlight, rarityColor);

                // Only card rewards whose definition id is in newCards get the NEW badge; skins
                // and emotes never do here.
                bool isNew = false;
                if (cmp.rewardType == eRewardType.Card && newCards.Contains(cmp.cardDef.id))
                {
                    isNew = true;
                }

                GAME.RunCR(TinyCR.Bulge(cmp.transform, args.itemStartScale, args.itemBulgeToScale, args.itemShowBulgeTime, args.itemShowBulgeCurveOut, args.itemShowBulgeCurveIn, 0f));

                if (isNew)
                {
                    cmp.NewContainer_Transform.SetActive(true);
                    TinyCR.Pop(cmp.NewContainer_Transform, 0.1f, 0.3f);
                }

                // The slam-down runs only when its start time is positive; it moves the item down
                // by slamDownStartAmount and takes 0.1 s when sped up.
                if (args.slamDownStartTime > 0f)
                {
                    Vector2 slamPos = cmp.transform.position.SetY(cmp.transform.position.y - args.slamDownStartAmount);
                    yield return TinyCR.MoveItWorld(cmp.transform, () => (Vector3)slamPos, clickedToSpeedupTransition ? 0.1f : args.slamDownStartTime, 0f, args.slamDownStartCurve, null);
                }

                // Counts the item's display time down frame by frame and leaves early once a tap
                // sets the speed-up flag.
                float waitingTime = args.itemWaitTime;
                while (waitingTime > 0f && !clickedToSpeedupTransition)
                {
                    waitingTime -= Time.deltaTime;
                    if (waitingTime > 0f)
                    {
                        yield return null;
                    }
                }

                // While the item travels, it shrinks to unit scale and its bottom container fades
                // out.
                GAME.RunCR(TinyCR.Scale(cmp.transform, args.itemStartScale, Vector3.one, clickedToSpeedupTransition ? 0.1f : args.itemPathTime, TinyUI.curves.transIn, false, 0f, false));
                GAME.RunCR(TinyCR.Fade((float alpha) =>
                {
                    cmp.BottomContainer_UIWidget.alpha = alpha;
                }, 1f, 0f, clickedToSpeedupTransition ? 0.1f : args.itemPathTime, null, 0f, null));

                // From the fourth item on (i of 3 or more) every slot is taken. The oldest item
                // slides up to the panel's second world corner height at the first slot's x and is
                // then hidden, and the rest move down one slot. Example at i = 3: the dock holds
                // slots 0, 1 and 2, the slot-0 item leaves, the others go to 0 and 1, and the new
                // item takes slot 2.
                if (i >= ITEM_LOCATION_COUNT)
                {
                    Game.PlaySound((eSoundFXType)Mathf.Min((int)eSoundFXType.ChestItemSlide8, (int)eSoundFXType.ChestItemSlide1 + currentSoundIndex), null, -1);
                    currentSoundIndex++;

                    CmpUnlockedItem oldest = currentOnScreenCmps.Dequeue();
                    Vector2 exitPos = panel.worldCorners[1].SetX(itemLocations[0].position.x).ModY(0.5f);
                    GAME.RunCR(TinyCR.MoveItWorld(oldest.transform, () => (Vector3)exitPos, clickedToSpeedupTransition ? 0.1f : args.itemPathTime, 0f, args.itemPathCurve, () =>
                    {
                        oldest.gameObject.SetActive(false);
                    }));

                    for (int t = 0; t < currentOnScreenCmps.Count; t++)
                    {
                        CmpUnlockedItem onScreenCmp = currentOnScreenCmps[t];
                        onScreenCmp.destinationIndex--;
                        GAME.RunCR(TinyCR.MoveItWorld(onScreenCmp.transform, () => itemLocations.GetValueClampedAt(onScreenCmp.destinationIndex).position, clickedToSpeedupTransition ? 0.1f : args.itemPathTime, 0f, args.itemPathCurve, null));
                    }
                }

                // Added after the shift loop so that the new item is not shifted along with the
                // others.
                currentOnScreenCmps.Add(cmp);
                // Unlike the moves started with RunCR, this one is awaited, so the next item
                // starts only after this one reaches its slot.
                yield return TinyCR.MoveItWorld(cmp.transform, () => itemLocations.GetValueClampedAt(cmp.destinationIndex).position, clickedToSpeedupTransition ? 0.1f : args.itemPathTime, 0f, args.itemPathCurve, null);

                GAME.RunCR(TinyCR.Bulge(cmp.transform, Vector3.one, args.itemBulgeToFinishedScale, args.itemShowBulgeTime, args.itemShowBulgeCurveOut, args.itemShowBulgeCurveIn, 0f));

                // Undoes the low-pass mix set at the start of a legendary item.
                if (currentItemRarity == eRarityType.Legendary)
                {
                    TinyAudio.TransitionToMain();
                }

                cmp.Highlight(args.itemFinalShowHighlight, rarityColor);
                // Re-arms one tap to speed up the next item and clears the speed-up used for this
                // one.
                canClickToSkip = true;
                clickedToSpeedupTransition = false;
            }

            yield return new WaitForSeconds(0.2f);

            // After the last item any remaining glow stops looping instead of being killed, so it
            // can fade out by itself.
            if (glow != null)
            {
                glow.TurnOffLooping();
            }
        }

        /// <summary>
        /// Currency rewards are matched by type first; everything else plays by rarity, and
        /// rarities not listed, such as Heroic, play nothing.
        /// </summary>
        private void PlayPipSound(CmpUnlockedItem cmp)
        {
            if (cmp.rewardType == eRewardType.SoftCurrency)
            {
                Game.PlaySound(eSoundFXType.UI_ButtonCoins, null, -1);
            }
            else if (cmp.rewardType == eRewardType.HardCurrency)
            {
                Game.PlaySound(eSoundFXType.UI_ButtonShards, null, -1);
            }
            else
            {
                switch (cmp.rarity)
                {
                    case eRarityType.Common:
                        Game.PlaySound(eSoundFXType.CardCommon, null, -1);
                        break;
                    case eRarityType.Rare:
                        Game.PlaySound(eSoundFXType.CardRare, null, -1);
                        break;
                    case eRarityType.Epic:
                        Game.PlaySound(eSoundFXType.CardEpic, null, -1);
                        break;
                    case eRarityType.Legendary:
                        Game.PlaySound(eSoundFXType.CardLegendary, null, -1);
                        break;
                }
            }
        }

        /// <summary>
        /// Hides the diorama while the chest screen is shown; TransOutCR restores the value saved
        /// in Init.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            ArenaStars.EnableDiorama(false);
            yield return null;
        }

        /// <summary>
        /// Cleans up the glow and the audio mix, restores the diorama and overlay mask from Init,
        /// returns to the main screen tab from the content and hides the chest over 0.3 s. The
        /// completion callback runs last, after this state has been restored.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            if (glow != null)
            {
                glow.FullKill();
                glow = null;
            }
            TinyAudio.TransitionToMain();
            ArenaStars.EnableDiorama(prevShowingDiorama);
            GAME.ShowOverlayBits(prevMask);
            ArenaStars.instance.ShowMainScreen(_content.mainScreenTab);
            currentChestDisplayUnit.Show(false, 0.3f);
            _content.completeCallback.SafeInvoke();
            yield return null;
        }
    }
}
