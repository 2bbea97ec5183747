/*
 * Runs the home tab of the main screen. Awake finds the tab's widgets by name, binds the play and
 * open-all buttons, and records the on-screen positions of the chest grid and info box. Init runs
 * each time the tab is shown: it rebuilds the chest slots from PlayerManager's slot data and may
 * offer the too-many-chests choice. Each Tick updates the slots, the quest panel and the info box,
 * and adds up the gem cost of opening every locked or unlocking chest for the speed-up button. The
 * static curChestServerAction works as a lock on chest requests: ConfirmedOpenAllChests sets it,
 * and its response callback, ChestActionFailed or ChestActionComplete set it back to None. Awake
 * must run before Init, and Init before Tick, because later steps use the references, positions
 * and info box that the earlier ones create.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIDALIN.ArenaStars {

	public class InnerScreenHome : UIInnerScreen {
		// Components
		[NonSerialized] public BoxCollider2D PlayButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D SpeedButton_BoxCollider2D;
		[NonSerialized] public InnerScreenHome Home_InnerScreenHome;
		[NonSerialized] public TinyButton PlayButton_TinyButton;
		[NonSerialized] public TinyButton SpeedButton_TinyButton;
		[NonSerialized] public TinyLabel PlayButtonLabel_TinyLabel;
		[NonSerialized] public TinyLabel MessageLabel_TinyLabel;
		[NonSerialized] public TinyLabel SpeedDescriptionLabel_TinyLabel;
		[NonSerialized] public TinyLabel SpeedCostLabel_TinyLabel;
		[NonSerialized] public Transform Home_Transform;
		[NonSerialized] public Transform MainTabPage_Transform;
		[NonSerialized] public Transform PrincessLogo_Transform;
		[NonSerialized] public Transform PlayContainer_Transform;
		[NonSerialized] public Transform PlayButton_Transform;
		[NonSerialized] public Transform PlayButtonLabel_Transform;
		[NonSerialized] public Transform Colour_Transform;
		[NonSerialized] public Transform ColourTwo_Transform;
		[NonSerialized] public Transform BlackCorner_Transform;
		[NonSerialized] public Transform BlackCorner2_Transform;
		[NonSerialized] public Transform BlueCorner_Transform;
		[NonSerialized] public Transform BlueCorner2_Transform;
		[NonSerialized] public Transform BlackCorner3_Transform;
		[NonSerialized] public Transform BlackCorner4_Transform;
		[NonSerialized] public Transform BlackCorner5_Transform;
		[NonSerialized] public Transform MessageLabel_Transform;
		[NonSerialized] public Transform ChestContainer_Transform;
		[NonSerialized] public Transform ChestGrid_Transform;
		[NonSerialized] public Transform SpeedUpContainer_Transform;
		[NonSerialized] public Transform SpeedDescriptionLabel_Transform;
		[NonSerialized] public Transform SpeedUpButton_Transform;
		[NonSerialized] public Transform SpeedCostLabel_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform SpeedButton_Transform;
		[NonSerialized] public Transform SpeedButtonOn_Transform;
		[NonSerialized] public Transform SpeedButtonOnInner_Transform;
		[NonSerialized] public Transform SpeedUpSpinnerContainer_Transform;
		[NonSerialized] public Transform QuestContainer_Transform;
		[NonSerialized] public Transform InfoBoxContainer_Transform;
		[NonSerialized] public UIGrid ChestGrid_UIGrid;
		[NonSerialized] public UILabel PlayButtonLabel_UILabel;
		[NonSerialized] public UILabel MessageLabel_UILabel;
		[NonSerialized] public UILabel SpeedDescriptionLabel_UILabel;
		[NonSerialized] public UILabel SpeedCostLabel_UILabel;
		[NonSerialized] public UILiveEffect PlayButton_UILiveEffect;
		[NonSerialized] public UIPanel Home_UIPanel;
		[NonSerialized] public UISprite PlayButton_UISprite;
		[NonSerialized] public UISprite Colour_UISprite;
		[NonSerialized] public UISprite ColourTwo_UISprite;
		[NonSerialized] public UISprite BlackCorner_UISprite;
		[NonSerialized] public UISprite BlackCorner2_UISprite;
		[NonSerialized] public UISprite BlueCorner_UISprite;
		[NonSerialized] public UISprite BlueCorner2_UISprite;
		[NonSerialized] public UISprite BlackCorner3_UISprite;
		[NonSerialized] public UISprite BlackCorner4_UISprite;
		[NonSerialized] public UISprite BlackCorner5_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UISprite SpeedButton_UISprite;
		[NonSerialized] public UISprite SpeedButtonOn_UISprite;
		[NonSerialized] public UISprite SpeedButtonOnInner_UISprite;
		[NonSerialized] public UIWidget ChestContainer_UIWidget;

		// Static
		public enum eChestServerAction : int {
			/// <summary>
			/// Nothing is being changed on the server
			/// </summary>
			None,
			/// <summary>
			/// Updating server to say this chest starts unlocking
			/// </summary>
			Unlock,
			/// <summary>
			/// Updating server to say this chest is no longer in this slot
			/// </summary>
			Abandon,
			/// <summary>
			/// Updating server to say this chest is fully unlocked
			/// </summary>
			Rush,
			/// <summary>
			/// Updating server to say this chest is fully opened and compensate the player
			/// </summary>
			Open,
			/// <summary>
			/// Updating server to say all chests are open and compensate the player
			/// </summary>
			OpenAll
		}

		/// <summary>
		/// Assigned in Awake, so if a second instance wakes, it replaces the first as the instance
		/// other code reaches.
		/// </summary>
		public static InnerScreenHome instance = null;
		/// <summary>
		/// Any value other than None blocks ConfirmedOpenAllChests and stops the play button from
		/// starting a search. It goes back to None in the open-all response callback, in
		/// ChestActionFailed or in ChestActionComplete.
		/// </summary>
		public static eChestServerAction curChestServerAction; // set this to the current network job so we can decide what to do when a response comes back
		public List<CmpChestSlot> chestSlots = new List<CmpChestSlot>();
		Vector2 localPosForChests;
		/// <summary>
		/// Set while the too-many-chests confirm popup is queued, so calling Init again does not
		/// queue a second one. Either popup button clears it.
		/// </summary>
		bool _showingExtraChests;
		Coroutine _chestSlotsCR;
		Coroutine _helpSlotsCR;
		/// <summary>
		/// The hidden chest position is the screen's local mid-right point moved 200 units further
		/// right, at the same height as the showing position. This puts the grid just off the right
		/// edge.
		/// </summary>
		const float CHEST_CONTAINER_HIDDEN_X_OFFSET = 200f;
		/// <summary>
		/// The info box hides the same way on the opposite side: the mid-left point moved 280 units
		/// further left.
		/// </summary>
		const float HELP_CONTAINER_HIDDEN_X_OFFSET = 280f;
		/// <summary>
		/// The play container sits at local Y 220 when no quest is shown. It drops to Y 0 when the
		/// quest panel takes up space.
		/// </summary>
		const float PLAY_BUTTON_NO_QUEST_SHOWING_Y_POS = 220f;
		const float PLAY_BUTTON_QUEST_SHOWING_Y_POS = 0f;
		/// <summary>
		/// The showing positions are copied from the scene layout in Awake. The hidden positions
		/// are worked out from them in OnScreenResize.
		/// </summary>
		Vector3 _chestShowingPosition;
		Vector3 _chestHiddenPosition;
		Vector3 infoBoxShowingPosition;
		Vector3 infoBoxHiddenPosition;
		/// <summary>
		/// It is private and static, and nothing in this class clears it. So the chests-full popup
		/// from the play button appears at most once while the process runs, across all instances.
		/// </summary>
		static bool _shownFullChestWarning;
		// Private
		CmpQuest _questComponent;
		/// <summary>
		/// Reset to zero and summed again on every Tick. OpenAllChests checks the player's currency
		/// against this value, so it always uses the total from the most recent frame.
		/// </summary>
		int _openAllChestCost;
		CmpSpinner _openAllChestSpinner;

		public CmpInfoBox cmpInfoBox;

		// Unity Functions
		void Awake () {
			// Setup Component References
			Dictionary<string, Component> controls;
			// Gathers the components under this GameObject into a dictionary keyed by name. Each
			// Set call below then copies one entry into the field of the matching name.
			InstaFinderUtils.Dic(gameObject, out controls);
			InstaFinderUtils.Set(ref this.PlayButton_BoxCollider2D, "PlayButton_BoxCollider2D", controls);
			InstaFinderUtils.Set(ref this.SpeedButton_BoxCollider2D, "SpeedButton_BoxCollider2D", controls);
			InstaFinderUtils.Set(ref this.Home_InnerScreenHome, "Home_InnerScreenHome", controls);
			InstaFinderUtils.Set(ref this.PlayButton_TinyButton, "PlayButton_TinyButton", controls);
			InstaFinderUtils.Set(ref this.SpeedButton_TinyButton, "SpeedButton_TinyButton", controls);
			InstaFinderUtils.Set(ref this.PlayButtonLabel_TinyLabel, "PlayButtonLabel_TinyLabel", controls);
			InstaFinderUtils.Set(ref this.MessageLabel_TinyLabel, "MessageLabel_TinyLabel", controls);
			InstaFinderUtils.Set(ref this.SpeedDescriptionLabel_TinyLabel, "SpeedDescriptionLabel_TinyLabel", controls);
			InstaFinderUtils.Set(ref this.SpeedCostLabel_TinyLabel, "SpeedCostLabel_TinyLabel", controls);
			InstaFinderUtils.Set(ref this.Home_Transform, "Home_Transform", controls);
			InstaFinderUtils.Set(ref this.MainTabPage_Transform, "MainTabPage_Transform", controls);
			InstaFinderUtils.Set(ref this.PrincessLogo_Transform, "PrincessLogo_Transform", controls);
			InstaFinderUtils.Set(ref this.PlayContainer_Transform, "PlayContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.PlayButton_Transform, "PlayButton_Transform", controls);
			InstaFinderUtils.Set(ref this.PlayButtonLabel_Transform, "PlayButtonLabel_Transform", controls);
			InstaFinderUtils.Set(ref this.Colour_Transform, "Colour_Transform", controls);
			InstaFinderUtils.Set(ref this.ColourTwo_Transform, "ColourTwo_Transform", controls);
			InstaFinderUtils.Set(ref this.BlackCorner_Transform, "BlackCorner_Transform", controls);
			InstaFinderUtils.Set(ref this.BlackCorner2_Transform, "BlackCorner2_Transform", controls);
			InstaFinderUtils.Set(ref this.BlueCorner_Transform, "BlueCorner_Transform", controls);
			InstaFinderUtils.Set(ref this.BlueCorner2_Transform, "BlueCorner2_Transform", controls);
			InstaFinderUtils.Set(ref this.BlackCorner3_Transform, "BlackCorner3_Transform", controls);
			InstaFinderUtils.Set(ref this.BlackCorner4_Transform, "BlackCorner4_Transform", controls);
			InstaFinderUtils.Set(ref this.BlackCorner5_Transform, "BlackCorner5_Transform", controls);
			InstaFinderUtils.Set(ref this.MessageLabel_Transform, "MessageLabel_Transform", controls);
			InstaFinderUtils.Set(ref this.ChestContainer_Transform, "ChestContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.ChestGrid_Transform, "ChestGrid_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedUpContainer_Transform, "SpeedUpContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedDescriptionLabel_Transform, "SpeedDescriptionLabel_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedUpButton_Transform, "SpeedUpButton_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedCostLabel_Transform, "SpeedCostLabel_Transform", controls);
			InstaFinderUtils.Set(ref this.CurrencyIcon_Transform, "CurrencyIcon_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedButton_Transform, "SpeedButton_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedButtonOn_Transform, "SpeedButtonOn_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedButtonOnInner_Transform, "SpeedButtonOnInner_Transform", controls);
			InstaFinderUtils.Set(ref this.SpeedUpSpinnerContainer_Transform, "SpeedUpSpinnerContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.QuestContainer_Transform, "QuestContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.InfoBoxContainer_Transform, "InfoBoxContainer_Transform", controls);
			InstaFinderUtils.Set(ref this.ChestGrid_UIGrid, "ChestGrid_UIGrid", controls);
			InstaFinderUtils.Set(ref this.PlayButtonLabel_UILabel, "PlayButtonLabel_UILabel", controls);
			InstaFinderUtils.Set(ref this.MessageLabel_UILabel, "MessageLabel_UILabel", controls);
			InstaFinderUtils.Set(ref this.SpeedDescriptionLabel_UILabel, "SpeedDescriptionLabel_UILabel", controls);
			InstaFinderUtils.Set(ref this.SpeedCostLabel_UILabel, "SpeedCostLabel_UILabel", controls);
			InstaFinderUtils.Set(ref this.PlayButton_UILiveEffect, "PlayButton_UILiveEffect", controls);
			InstaFinderUtils.Set(ref this.Home_UIPanel, "Home_UIPanel", controls);
			InstaFinderUtils.Set(ref this.PlayButton_UISprite, "PlayButton_UISprite", controls);
			InstaFinderUtils.Set(ref this.Colour_UISprite, "Colour_UISprite", controls);
			InstaFinderUtils.Set(ref this.ColourTwo_UISprite, "ColourTwo_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlackCorner_UISprite, "BlackCorner_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlackCorner2_UISprite, "BlackCorner2_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlueCorner_UISprite, "BlueCorner_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlueCorner2_UISprite, "BlueCorner2_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlackCorner3_UISprite, "BlackCorner3_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlackCorner4_UISprite, "BlackCorner4_UISprite", controls);
			InstaFinderUtils.Set(ref this.BlackCorner5_UISprite, "BlackCorner5_UISprite", controls);
			InstaFinderUtils.Set(ref this.CurrencyIcon_UISprite, "CurrencyIcon_UISprite", controls);
			InstaFinderUtils.Set(ref this.SpeedButton_UISprite, "SpeedButton_UISprite", controls);
			InstaFinderUtils.Set(ref this.SpeedButtonOn_UISprite, "SpeedButtonOn_UISprite", controls);
			InstaFinderUtils.Set(ref this.SpeedButtonOnInner_UISprite, "SpeedButtonOnInner_UISprite", controls);
			InstaFinderUtils.Set(ref this.ChestContainer_UIWidget, "ChestContainer_UIWidget", controls);

			// Chest params
			this._chestShowingPosition = this.ChestContainer_Transform.localPosition;
			// Both showing positions must be captured before OnScreenResize runs at the end of
			// Awake. That method works out the hidden positions from them, and they would be wrong
			// if the containers had already moved.
			this.infoBoxShowingPosition = InfoBoxContainer_Transform.localPosition;

			// The quest panel is spawned once here, and Tick reuses it for every quest.
			this._questComponent = CmpQuest.Spawn(this.QuestContainer_Transform);

			// Init references
			InnerScreenHome.instance = this;
			this.localPosForChests = this.ChestContainer_Transform.localPosition;
			// Recomputes the hidden positions whenever the screen size changes, because they
			// depend on the screen's mid-left and mid-right points.
			TinyUI.OnScreenResize += this.OnScreenResize;
			this.HookupPlayButton();
			// Called once right away so the hidden positions are valid before the first show or
			// hide slide.
			this.OnScreenResize();
			this.SpeedButton_TinyButton.clickCallback = this.OpenAllChests;
			// The spinner stays hidden until an open-all request is in flight. While the request
			// runs, it takes the place of the speed-up button.
			this._openAllChestSpinner = CmpSpinner.Spawn(this.SpeedUpSpinnerContainer_Transform);
			this.SpeedUpSpinnerContainer_Transform.SetActive(false);
		}

		void OnScreenResize() {
			// The chest grid is snapped back to its showing position only while the application is
			// in MainScreen state. In any other state it keeps its current position.
			if (ArenaStars.State == ApplicationState.MainScreen) {
				this.ChestContainer_Transform.localPosition = _chestShowingPosition;
			}
			// Example: if LocalMidRight is (400, 0) and the showing Y is -150, the hidden position
			// becomes (600, -150).
			this._chestHiddenPosition = TinyUI.LocalMidRight().SetY(_chestShowingPosition.y).AddX(CHEST_CONTAINER_HIDDEN_X_OFFSET);
			this.infoBoxHiddenPosition = TinyUI.LocalMidLeft().SetY(infoBoxShowingPosition.y).AddX(-HELP_CONTAINER_HIDDEN_X_OFFSET); 
		}

		public override void Init (bool initialInit = false) {
			// Runs every time the tab is initialized. It restores the main HUD, the logo and the
			// play button, then pulls fresh chest data into the slots.
			base.Init(initialInit);
			ScreenMain.ShowMainHudElements();
			ShowLogoAndPlayButton(true);
			HookupPlayButton();
			UpdateChests();
			// TooManyChests fills dummy with a chest. The yes callback later uses it for both the
			// gem price and the chest to open.
			ChestInst dummy;
			if (PlayerManager.TooManyChests(out dummy) && !_showingExtraChests) {
				_showingExtraChests = true;
				GAME.ShowOverlayBits(OverlayElementType.currencies);
				ArenaStars.QueuePopupConfirm(
					new YesNoContent{
						title = TinyLoc.GetText("ui_too_many_chests_title"),
						message = TinyLoc.GetText("ui_too_many_chests_message"),
						yes = TinyLoc.GetText("ui_too_many_chests_yes"),
						no = TinyLoc.GetText("ui_too_many_chests_no"),
						noCallback = delegate() {
							_showingExtraChests = false;
							// Declining gives up the extra chests through PlayerDataMediator.
							PlayerDataMediator.AbandonExtraChests();
							ScreenMain.ShowMainHudElements();
						},
						yesCallback = delegate() {
							_showingExtraChests = false;
							// Accepting sends the chest's OpenImmediatelyGemCost through the
							// hard-currency spend flow. The chest is only opened from inside that
							// flow's callback.
							ArenaStars.HardCurrencySpendInterrupt(dummy.OpenImmediatelyGemCost,
								delegate() {
									PlayerDataMediator.OpenChest(dummy, true); // - Open immediately
								});
							ScreenMain.ShowMainHudElements();
						}
					}
				);
			}
			// The info box is spawned lazily the first time Init runs and is reused afterwards.
			// Tick calls it without a null check, so Init must run before the first Tick.
			if (cmpInfoBox == null) {
				cmpInfoBox = CmpInfoBox.Spawn(this.InfoBoxContainer_Transform);
			}
			cmpInfoBox.SetContentForHome();
			initialized = true;
		}

		public override void OnCentered() {
			base.OnCentered();
			
			// The info box scroll view is snapped to center only when the main scroll view's
			// moving timer has reached 0.5 seconds.
			if (ScreenMain.instance.scrollViewMovingTimer >= .5f) {
				cmpInfoBox.SnapScrollviewToCenter();
			}
		}

		void OnPlayButtonClicked () {
			// On the first click with every chest slot full, when the global setting allows it,
			// the chests-full popup is queued and no search starts. Later clicks go straight to
			// the search path.
			if (DefManager.globalGameDefs.showChestSlotsFullPopup && PlayerManager.AreChestSlotsFull() && !_shownFullChestWarning) {
				InnerScreenHome._shownFullChestWarning = true;
				TinyUI.Queue<PopupChestsFull>();
			} else {
				// A click does nothing while any chest server action is pending.
				if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None) {
					StartSearching();
				}
			}
		}

		public void StartSearching() {
			if (ArenaStars.instance.matchMakingServers.IsNullOrEmpty()) {
				// The current overlay mask is saved so the OK button of the no-servers dialogue
				// can restore it. The overlay is hidden while the dialogue is up.
				OverlayElementType prevMask = ScreenOverlay.currentMask;
				GAME.ShowOverlayBits(OverlayElementType.None);
				ArenaStars.QueuePopupDialogue(
					new PopupDialogueContent {
						title = TinyLoc.GetText("ui_no_match_making_servers_title"),
						message = TinyLoc.GetText("ui_no_match_making_servers_body"),
						buttonText = TinyLoc.GetText("ui_common_ok"),
						buttonCallback = delegate() {
							GAME.ShowOverlayBits(prevMask);
						}
					}
				);
				return;
			}
			else {
				ShowSearchingPopup();
			}
		}

		public void ShowSearchingPopup() {			
			// Hides the navigation, scrolling, chest slots, info box, logo, play button and quest
			// panel, plus the team screen's elements when that tab is selected. Then PopupVersus
			// is queued. Nothing in this method shows those elements again.
			GAME.ShowOverlayBits(OverlayElementType.None); // - Turn off overlay bits while searching
			ScreenMain.ShowNavButtons(false);
			ScreenMain.instance.EnableScrolling(false);
			this.ShowChestSlots(false);
			this.ShowLogoAndPlayButton(false);
			if (ScreenMain.instance.selected == eMainSelectionType.Team) {
				InnerScreenTeam.instance.ShowMainElements(false);
			}
			TinyUI.Queue<PopupVersus>();
		}

		public void ShowLogoAndPlayButton(bool show) {
			// The quest panel is toggled only if it exists, because the logo and play container do
			// not depend on it.
			this.PrincessLogo_Transform.SetActive(show);
			this.PlayContainer_Transform.SetActive(show);
			if (this._questComponent != null) {
				this._questComponent.CmpQuest_Transform.SetActive(show);
			}
		}	

		void HookupPlayButton () {
			// Resets the label to the localized Play text, clears the connection message, and
			// binds the click handler again.
			this.SetButtonLabel(TinyLoc.GetText("ui_common_play"));
			this.SetConnectionStatusLabel(string.Empty);
			this.PlayButton_TinyButton.clickCallback = this.OnPlayButtonClicked;
		}

		void SetButtonLabel (string text) {
			this.PlayButtonLabel_UILabel.text = text;
		}

		void SetConnectionStatusLabel (string text) {
			this.MessageLabel_UILabel.text = text;
		}

		void OpenAllChests () {
			// The balance is compared with the cost from the latest Tick. If it is too low, the
			// not-enough-currency flow runs and no confirm popup is shown.
			if (PlayerManager.HardCurrency < _openAllChestCost) {
				GAME.ShowNotEnoughHardCurrency(true);
			} else {
				ArenaStars.QueuePopupConfirm(
					new YesNoContent{
						yesCallback = delegate() {
							ConfirmedOpenAllChests();
						},
						title = TinyLoc.GetText("ui_confirm_open_all_chests_title"),
						message = TinyLoc.GetText("ui_confirm_open_all_chests_desc").Replace("{AMOUNT}", _openAllChestCost.ToCommaString())
					});
			}
		}

		void ConfirmedOpenAllChests() {
			// The lock check means a second confirm that arrives while a request is pending does
			// nothing.
			if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None) {
				InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.OpenAll;
				this.SpeedUpSpinnerContainer_Transform.SetActive(true);
				this.SpeedUpButton_Transform.SetActive(false);
				PlayerDataMediator.OpenAllChests(
					delegate (OpenAllChestsResponse response) {
						// Once the response arrives, the lock is cleared and the button comes
						// back. The chest list is then set to an empty array, the server's
						// currency balance is applied, and the rewards are shown on the Home tab.
						InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.None;
						this.SpeedUpSpinnerContainer_Transform.SetActive(false);
						this.SpeedUpButton_Transform.SetActive(true);
						ArenaStars.ChestsUpdated(new ChestInst[0]);
						PlayerManager.SetHardCurrencyFromServer(response.newHardCurrencyBalance); // - Take cost
						ArenaStars.OnRewardReceived(response.data, eMainSelectionType.Home);
					});
			}
		}

		public override void Tick (float dt) {
			// Example: a Locked chest with OpenImmediatelyGemCost 40 plus an Unlocking chest with
			// SpeedUpUnlockingGemCost 15 gives a cost of 55 and a count of 2. Empty or other-state
			// slots add nothing.
			this._openAllChestCost = 0;
			int numLockedChests = 0;
			for (int i = 0; i < chestSlots.Count; i++) {
				CmpChestSlot chestSlot = chestSlots[i];
				chestSlot.Tick(dt);
				if (chestSlot.chest != null) {
					switch (chestSlot.chest.CurrentState) {
						case ChestState.Locked:
							numLockedChests++;
							this._openAllChestCost += chestSlot.chest.OpenImmediatelyGemCost;
							break;
						case ChestState.Unlocking:
							numLockedChests++;
							this._openAllChestCost += chestSlot.chest.SpeedUpUnlockingGemCost;
							break;
					}
				}
			}
			if (this._openAllChestSpinner != null) {
				_openAllChestSpinner.Tick(dt);
			}
			// The speed-up button needs at least two locked or unlocking chests and a positive
			// cost. It stays hidden in the training arena and in the first-chest and
			// scripted-battle tutorials.
			SpeedUpContainer_Transform.SetActive(numLockedChests > 1 && _openAllChestCost > 0 && !PlayerManager.InTrainingArena && !TutorialManager.InFirstChestOpen && !TutorialManager.InScriptedBattle);
			SpeedCostLabel_UILabel.text = _openAllChestCost.ToCommaString();

			if (this._questComponent != null) {
				// A new quest is chosen only when the panel has no quest. HideQuestContainer
				// clears it, so the next Tick can fill it again if quests remain.
				if (this._questComponent.questInst == null) {
					if (PlayerManager.GetNumQuests() > 0) {
						PlayerQuestInst questToShow = GetQuestToShow();
						this._questComponent.SetContent(questToShow);
						this.QuestContainer_Transform.SetActive(true);
						this.PlayContainer_Transform.SetLocalY(PLAY_BUTTON_QUEST_SHOWING_Y_POS);
					} else {
						this.HideQuestContainer();
					}
				}
				this._questComponent.Tick(dt);
			}

			cmpInfoBox.Tick(dt);

			base.Tick(dt);
		}

		/// <summary>
		/// Gets the prioritized quest, if the quest that has ended and unlocked is not collected, show that.
		/// If there is no such quest, show the quest that is closest to ending.
		/// </summary>
		/// <returns>The quest to show.</returns>
		PlayerQuestInst GetQuestToShow() {
			// The first pass returns the first quest, in list order, that has ended, has a level
			// above zero and is not collected. This quest takes priority over the sort below.
			List<PlayerQuestInst> quests = PlayerManager.FilterAndGetQuests();
			int now = TinyApiServer.CurrentUnixTime;
			for (int j = 0; j < quests.Count; j++) {
				PlayerQuestInst quest = quests[j];
				if (quest.endTime < now && quest.level > 0 && !quest.collected) {
					return quest;
				}
			}

			// Returns null when the filtered list is empty, even if GetNumQuests was positive.
			// SetContent then receives null.
			if (quests.Count == 0) {
				return null;
			}

			// Sorts by time left until endTime, shortest first. Example: quests ending in 300 and
			// 120 seconds put the 120-second one at index 0, and quests that have already ended
			// sort even earlier.
			quests.Sort(delegate (PlayerQuestInst a, PlayerQuestInst b) {
					int aTimeUntilCompletion = a.endTime - now;
					int bTimeUntilCompletion = b.endTime - now;
					return aTimeUntilCompletion - bTimeUntilCompletion;
				}
			);
			return quests[0];
		}

		public void PossiblyHideQuestComponent() {
			if (this._questComponent != null && this._questComponent.questInst != null) {
				TimeSpan completionTime = TinyApiServer.GetTimeSpanUntil(this._questComponent.questInst.endTime);
				// The panel is hidden when the quest's end time has passed and its level is zero,
				// or when it has been collected. The next Tick then picks another quest if there
				// is one.
				bool isTimeSpanLessOrEqualToZero = completionTime.TotalSeconds < 0;
				bool isLevelZero = this._questComponent.questInst.level == 0;
				bool isCollected = this._questComponent.questInst.collected;
				if ((isTimeSpanLessOrEqualToZero && isLevelZero) || isCollected) {
					this.HideQuestContainer();
				}
			}
		}

		void HideQuestContainer() {
			// The play container moves back up because no quest panel is shown.
			this._questComponent.SetContent(null);
			this.QuestContainer_Transform.SetActive(false);
			this.PlayContainer_Transform.SetLocalY(PLAY_BUTTON_NO_QUEST_SHOWING_Y_POS);
		}

		public override void OnLanguageChanged () {
			base.OnLanguageChanged();
			// Only the play label's localized text is fetched again here. The message label keeps
			// whatever text it has.
			SetButtonLabel(TinyLoc.GetText("ui_common_play"));
		}

		public void UpdateChests() {
			// Slot components are added lazily until the list reaches MAX_CHEST_SLOTS, and the
			// list never shrinks. Each slot is then given the chest at its index, which may be
			// null for an empty slot.
			for (int i = 0; i < PlayerManager.MAX_CHEST_SLOTS; i++) {
				if (i >= chestSlots.Count) {
					chestSlots.Add(CmpChestSlot.Spawn(ChestGrid_Transform));
				}
				ChestInst chestToShow = PlayerManager.GetChestBySlotIndex(i);
				chestSlots[i].SetContent(chestToShow);
			}
			// Lays the grid out again so newly added slots take their places.
			ChestGrid_UIGrid.Reposition();
		}

		public void ShowChestSlots(bool show) {
			// Any slide already running is stopped first, so two moves never fight over the same
			// transform.
			if (this._chestSlotsCR != null) {
				MonoBehaviorUtility.StopCR(ref this._chestSlotsCR);
			}
			if (this._helpSlotsCR != null) {
				MonoBehaviorUtility.StopCR(ref this._helpSlotsCR);
			}
			if (show) {
				// The chest grid and the info box always slide together in opposite directions.
				// Each slide takes 0.2 seconds and uses the UI in or out curve.
				this._chestSlotsCR = MonoBehaviorUtility.StartCR(this.ShowChestSlotsCR());
				this._helpSlotsCR = MonoBehaviorUtility.StartCR(this.ShowInfoBoxCR());
			} else {
				this._chestSlotsCR = MonoBehaviorUtility.StartCR(this.HideChestSlotsCR());
				this._helpSlotsCR = MonoBehaviorUtility.StartCR(this.HideInfoBoxCR());
			}
		}
				
		IEnumerator ShowChestSlotsCR() {
			// Each slide starts from a fixed endpoint, not the current position. If a
			// half-finished hide is interrupted by a show, the container first jumps to its hidden
			// position.
			yield return TinyCR.Move(this.ChestContainer_Transform, this._chestHiddenPosition, this._chestShowingPosition, .2f, TinyUI.CurrentSettings.curves.transIn);
		}

		IEnumerator HideChestSlotsCR() {
			yield return TinyCR.Move(this.ChestContainer_Transform, this._chestShowingPosition, this._chestHiddenPosition, .2f, TinyUI.CurrentSettings.curves.transOut);
		}

		IEnumerator ShowInfoBoxCR() {
			yield return TinyCR.Move(this.InfoBoxContainer_Transform, this.infoBoxHiddenPosition, this.infoBoxShowingPosition, .2f, TinyUI.CurrentSettings.curves.transIn);
		}

		IEnumerator HideInfoBoxCR() {
			yield return TinyCR.Move(this.InfoBoxContainer_Transform, this.infoBoxShowingPosition, this.infoBoxHiddenPosition, .2f, TinyUI.CurrentSettings.curves.transOut);
		}

		public void ChestActionFailed() {
			// Only releases the lock. The slots keep their current display.
			InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.None;
		}

		public void ChestActionComplete() {
			// Releases the lock and then refreshes every slot so it shows the result of the
			// completed action.
			InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.None;
			RefreshChests();
		}

		public void RefreshChests() {
			this.chestSlots.RunFuncOnAll(
				delegate (CmpChestSlot chest) {
					chest.Refresh();
				}
			);
		}
		
		public CmpChestSlot GetFakeTutorialChestSlot() {
			// Returns the first slot, in slot order, whose chest has id -1, or null if there is
			// none.
			for (int i = 0; i < chestSlots.Count; i++) {
				CmpChestSlot chestSlot = chestSlots[i];
				if (chestSlot.chest != null && chestSlot.chest.id == -1) {
					return chestSlot;
				}
			}
			return null;
		}

		public CmpChestSlot GetFirstTutorialChestSlot() {
			// Returns the first slot, in slot order, whose chest has chestDefId 8, or null if
			// there is none.
			for (int i = 0; i < chestSlots.Count; i++) {
				CmpChestSlot chestSlot = chestSlots[i];
				if (chestSlot.chest != null && chestSlot.chest.chestDefId == 8) {
					return chestSlot;
				}
			}
			return null;
		}
	}
}
