using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The HUD drawn over every screen: currencies, profile tab, arena progress, back button and
	/// click shields on the main screen; engine and princess bars, timer, mana, cards, KO pips and
	/// emotes in battle. Which parts show is a mask of OverlayElementType bits.
	/// </summary>
	public partial class ScreenOverlay : UIBase
	{
		public static ScreenOverlay instance;

		/// <summary>
		/// The mask last shown. Screens save it before hiding the HUD and show it again on close.
		/// </summary>
		public static OverlayElementType currentMask = OverlayElementType.None;

		/// <summary>
		/// While false the level label and its XP stay as they are, e.g. during an upgrade request.
		/// </summary>
		public static bool canUpdateLevelFill = true;

		public static TinySprite leftEngineHpBar;
		public static TinySprite rightEngineHpBar;
		public static TinySprite leftPrincessHpBar;
		public static TinySprite rightPrincessHpBar;
		public static TinySprite manaBar;
		public static TinySprite timeLabel;
		public static TinySprite timeStar;

		public const int KO_PIPS = 3;
		public const int EMOTE_SLOTS = 4;
		public const float ELEMENT_FADE_TIME = 0.2f;
		public const float FULL_MANA_PULSE_TIME = 1f;
		public const float CURRENCY_COUNT_TIME = 0.5f;

		// Smoothing velocities of the bars' behind-fills, passed by ref from ScreenGame.
		public float leftEngineHpBarDepleteV;
		public float rightEngineHpBarDepleteV;
		public float leftHpBarDepletePrincessV;
		public float rightHpBarDepletePrincessV;

		public bool inScreenTransition;
		public bool pauseCurrencyUpdates;
		public ulong currentVisualXP;

		public List<CmpManaChunk> manaChunks = new List<CmpManaChunk>();
		public TinySprite[] nextTeamFighterIcons;
		public UISprite theirHeroIcon;
		public Transform theirMuteIcon;

		List<CmpEmoteButton> _emoteButtons = new List<CmpEmoteButton>();
		Dictionary<OverlayElementType, Transform[]> _elements;
		Transform[] _leftPips;
		Transform[] _rightPips;
		Action _onBack;
		int _nextCardDefId = -1;
		long _shownSoftCurrency;
		long _shownHardCurrency;
		Coroutine _currencyCountCR;
		Coroutine _elementFadeCR;
		float _fullManaTime;
		int _maintenanceStartUnix;
		int _newVersionStartUnix;
		bool _collectingCrowns;


		public void Awake()
		{
			Instafind();
			instance = this;

			leftEngineHpBar = MakeTinySprite(LeftEngineHealthFill_UISprite);
			rightEngineHpBar = MakeTinySprite(RightEngineHealthFill_UISprite);
			leftPrincessHpBar = MakeTinySprite(LeftPrincessHealthFill_UISprite);
			rightPrincessHpBar = MakeTinySprite(RightPrincessHealthFill_UISprite);
			manaBar = MakeTinySprite(ManaBarFill_UISprite);
			timeLabel = MakeTinySprite(TimerLabel_UILabel);
			timeStar = MakeTinySprite(TimerStar_UISprite);
			nextTeamFighterIcons = TinySprite.Init(new UIWidget[] { NextTeamFighterSprite_UISprite });

			_leftPips = new Transform[] { LeftKOPip1_Transform, LeftKOPip2_Transform, LeftKOPip3_Transform };
			_rightPips = new Transform[] { RightKOPip1_Transform, RightKOPip2_Transform, RightKOPip3_Transform };

			// Each element lists every object of its part of the HUD, so hiding the element hides
			// its labels, bars and icons too.
			_elements = new Dictionary<OverlayElementType, Transform[]>
			{
				{ OverlayElementType.currencies, Parts(softCurIcon_Transform, softCurVal_Transform, hardCurIcon_Transform, hardCurVal_Transform) },
				{ OverlayElementType.playerProfileTab, Parts(ProfileTab_Transform, ProfileName_Transform, ProfileLevel_Transform, OptionsButton_Transform, NewsButton_Transform) },
				{ OverlayElementType.arenaContainer, Parts(ArenaContainer_Transform, ArenaTierLabel_Transform, ArenaLabel_Transform, ArenaBarFill_Transform, trophyCurIcon_Transform, trophyCurVal_Transform) },
				{ OverlayElementType.bountiesContainer, Parts(BountiesContainer_Transform, BountiesLabel_Transform) },
				{ OverlayElementType.testDeckContainer, Parts(TestDeckButton_Transform) },
				{ OverlayElementType.BackButton, Parts(backBG_Transform, backLabel_Transform) },
				{ OverlayElementType.leftInfo, Parts(LeftEngineInfo_Transform, LeftPrincessInfo_Transform, LeftEngineHealthBg_UISprite, LeftEngineHealthFill_UISprite, LeftEngineHealthBehindFill_UISprite,
					LeftEngineLabel_UILabel, LeftPrincessHealthBg_UISprite, LeftPrincessHealthFill_UISprite, LeftPrincessHealthBehindFill_UISprite, LeftPrincessLabel_UILabel, LeftPrincessSprite_UISprite, LeftRankLvVal_UILabel) },
				{ OverlayElementType.rightInfo, Parts(RightEngineInfo_Transform, RightPrincessInfo_Transform, RightEngineHealthBg_UISprite, RightEngineHealthFill_UISprite, RightEngineHealthBehindFill_UISprite,
					RightEngineLabel_UILabel, RightPrincessHealthBg_UISprite, RightPrincessHealthFill_UISprite, RightPrincessHealthBehindFill_UISprite, RightPrincessLabel_UILabel, RightPrincessSprite_UISprite, RightRankLvVal_UILabel) },
				{ OverlayElementType.timer, Parts(TimerLabel_Transform, TimerBacker_UISprite, TimerStar_UISprite) },
				{ OverlayElementType.abilities, Parts(AbilityAnchor_Transform, Abilities_UIGrid) },
				{ OverlayElementType.teamFighters, Parts(TeamFighterAnchor_Transform, TeamFighters_UIGrid, ManaChunks_Transform, ManaLabel_Transform, ManaIcon_UISprite,
					ManaBarBg_UISprite, ManaBarFill_UISprite, ManaBarBehindFill_UISprite, NextTeamFighterContainer_Transform, NextTeamFighterSprite_UISprite, NextTeamFighterLabel_Transform) },
				{ OverlayElementType.KOContainers, Parts(LeftKOContainer_Transform, RightKOContainer_Transform, LeftKOPip1_Transform, LeftKOPip2_Transform, LeftKOPip3_Transform,
					RightKOPip1_Transform, RightKOPip2_Transform, RightKOPip3_Transform) },
			};

			softCurIcon_TinyButton.clickCallback = () => GoToStore();
			hardCurIcon_TinyButton.clickCallback = () => GoToStore();
			ProfileTab_TinyButton.clickCallback = ArenaStars.ShowPlayerProfile;
			OptionsButton_TinyButton.clickCallback = ArenaStars.ShowOptions;
			NewsButton_TinyButton.clickCallback = ArenaStars.ShowNews;
			trophyCurIcon_TinyButton.clickCallback = ShowArenaLadder;
			backBG_TinyButton.clickCallback = OnBackButtonClick;
			TestDeckButton_TinyButton.clickCallback = ShowDeckChoice;
			BountiesContainer_TinyButton.clickCallback = ShowBountyChest;

			PurchasingClickShield_Transform.SetActive(false);
			TutorialClickShield_Transform.SetActive(false);
			TutorialTapArea_Transform.SetActive(false);
			ReconnectContainer_Transform.SetActive(false);
			PingVal_Transform.SetActive(false);
			LossVal_Transform.SetActive(false);
			EmoteMenu_Transform.SetActive(false);
			LeftMuteIcon_Transform.SetActive(false);
			RightMuteIcon_Transform.SetActive(false);
			MaintenanceLabel_Transform.SetActive(false);
			NewsNotif_Transform.SetActive(false);
			NewArenaUnlocked_Transform.SetActive(false);
			NewIconUnlocked_Transform.SetActive(false);
			FadeOverlay_UISprite.alpha = 0f;
			FadeOverlay_UISprite.transform.SetActive(false);
			SetDamageOverlayAmount(0f);

			ShowElements(OverlayElementType.None);
		}

		static Transform[] Parts(params Component[] parts)
		{
			Transform[] transforms = new Transform[parts.Length];
			for(int i = 0; i < parts.Length; i++)
			{
				transforms[i] = parts[i] != null ? parts[i].transform : null;
			}
			return transforms;
		}

		static TinySprite MakeTinySprite(UIWidget widget)
		{
			TinySprite sprite = new TinySprite();
			sprite.Init(widget);
			return sprite;
		}

		public override void Init()
		{
			base.Init();
			RefreshPlayerDataUI();
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if(PlayerManager.playerData == null)
			{
				return;
			}

			if(!pauseCurrencyUpdates && _currencyCountCR == null)
			{
				SetCurrencyLabels(PlayerManager.SoftCurrency, PlayerManager.HardCurrency);
			}

			if(canUpdateLevelFill && currentVisualXP != PlayerManager.XP)
			{
				ForceSnapLevelAndProgress();
			}

			UpdateServerTimeWarning();
		}

		#region Elements

		/// <summary>
		/// Shows exactly the elements whose bits are set in the mask and hides the others.
		/// Elements that come into view fade in; inScreenTransition is true until they have.
		/// </summary>
		public void ShowElements(OverlayElementType mask)
		{
			OverlayElementType shownBefore = currentMask;
			currentMask = mask;

			List<UIWidget> appearing = new List<UIWidget>();
			foreach(KeyValuePair<OverlayElementType, Transform[]> pair in _elements)
			{
				bool show = (mask & pair.Key) == pair.Key;
				bool wasShown = (shownBefore & pair.Key) == pair.Key;
				for(int i = 0; i < pair.Value.Length; i++)
				{
					Transform element = pair.Value[i];
					if(element == null)
						continue;

					element.SetActive(show);
					if(show && !wasShown)
					{
						UIWidget widget = element.GetComponent<UIWidget>();
						if(widget != null)
						{
							appearing.Add(widget);
						}
					}
				}
			}

			if(_elementFadeCR != null)
			{
				StopCoroutine(_elementFadeCR);
				_elementFadeCR = null;
				inScreenTransition = false;
			}

			if(appearing.Count > 0 && gameObject.activeInHierarchy)
			{
				_elementFadeCR = StartCoroutine(FadeElementsInCR(appearing));
			}
		}

		/// <summary>
		/// The same as ShowElements; kept under the name popups use to restore a saved mask.
		/// </summary>
		public void ShowElementBits(OverlayElementType mask)
		{
			ShowElements(mask);
		}

		IEnumerator FadeElementsInCR(List<UIWidget> widgets)
		{
			inScreenTransition = true;
			yield return TinyCR.Fade((float alpha) =>
			{
				for(int i = 0; i < widgets.Count; i++)
				{
					widgets[i].alpha = alpha;
				}
			}, 0f, 1f, ELEMENT_FADE_TIME);
			inScreenTransition = false;
			_elementFadeCR = null;
		}

		/// <summary>
		/// Sets the back button's title and what a tap on it (or Escape) does.
		/// </summary>
		public void SetBackButton(string title, Action onBack)
		{
			backLabel_UILabel.text = title;
			_onBack = onBack;
		}

		public void OnBackButtonClick()
		{
			if(_onBack == null)
				return;

			Game.PlaySound(eSoundFXType.UI_Click);
			_onBack();
		}

		public void TryShowBountyContainer()
		{
			if(PlayerManager.InTrainingArena || !PlayerManager.CanShowBountys())
				return;

			UpdateBountiesLabel();
			if(!PlayerManager.persistentDeviceData.shownBountysUnlocked)
			{
				PlayerManager.persistentDeviceData.shownBountysUnlocked = true;
				PlayerManager.persistentDeviceData.Save();
				ShowElements(currentMask | OverlayElementType.bountiesContainer);
				TinyCR.Pop(BountiesContainer_Transform);
			}
		}

		void UpdateBountiesLabel()
		{
			PlayerDailyCrownData crowns = PlayerManager.playerData.dailyCrownsData;
			if(crowns != null)
			{
				BountiesLabel_UILabel.text = crowns.currentCrowns + "/" + crowns.requiredCrowns;
			}
		}

		/// <summary>
		/// The daily crowns chest's info: the crowns and time left, and once the crowns are met
		/// and not yet collected a button that collects it.
		/// </summary>
		void ShowBountyChest()
		{
			PlayerDailyCrownData crowns = PlayerManager.playerData.dailyCrownsData;
			ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(DefManager.globalGameDefs.dailyCrownsDef.chestDefId);
			if(inScreenTransition || TinyUI.TransitionInProgress() || crowns == null || chestDef == null)
				return;

			TinyUI.Queue<PopupChestInfo>(true, new ChestInfoContent
			{
				def = chestDef,
				isBountyChest = true,
				showPurchaseButton = !crowns.collected && crowns.currentCrowns >= crowns.requiredCrowns,
				onPurchaseClick = CollectDailyCrowns
			});
		}

		/// <summary>
		/// Collects the daily crowns chest and shows its rewards as an opened chest's; the popup
		/// stays open if the server refuses.
		/// </summary>
		void CollectDailyCrowns()
		{
			if(_collectingCrowns)
				return;

			_collectingCrowns = true;
			PlayerDataMediator.CollectDailyCrownsReward((CollectDailyCrownsRewardResponse response) =>
			{
				_collectingCrowns = false;
				if(!response.success)
					return;

				PlayerManager.playerData.dailyCrownsData = response.dailyCrownsData;
				UpdateBountiesLabel();
				if(TinyUI.IsShowingUI<PopupChestInfo>())
				{
					PopupChestInfo.instance.openingChest = true;
					PopupChestInfo.instance.Close();
				}

				RewardData rewardData = response.rewardData;
				ShowRewards(Array.ConvertAll(rewardData.chestRewards, (ChestRewardData chest) => new OpenChestData(chest.rewardData, chest.defId)), eMainSelectionType.Home);
				PlayerManager.UpdateQuests(rewardData.quests);
			});
		}

		#endregion

		#region Shields and fades

		public void ShowPurchasingClickShield(bool show)
		{
			PurchasingClickShield_Transform.SetActive(show);
		}

		public void EnableTutorialClickShield(bool enable)
		{
			TutorialClickShield_Transform.SetActive(enable);
			if(!enable)
			{
				TutorialTapArea_Transform.SetActive(false);
			}
		}

		/// <summary>
		/// Marks an area (in this overlay's local space) and waits until the player taps the
		/// button inside it. The button's own callback does not run; the caller decides what the
		/// tap does. The tutorial shield is lowered when the tap has come.
		/// </summary>
		public IEnumerator WaitForAreaTapCR(Vector3 localPosition, Vector2 size, TinyButton button)
		{
			EnableTutorialClickShield(true);
			TutorialTapArea_Transform.SetActive(true);
			TutorialTapArea_Transform.localPosition = localPosition;
			TutorialTapArea_UISprite.SetDimensions((int)size.x, (int)size.y);

			bool tapped = false;
			Action original = button.clickCallback;
			button.clickCallback = () => tapped = true;

			while(!tapped)
			{
				yield return null;
			}

			button.clickCallback = original;
			EnableTutorialClickShield(false);
		}

		/// <summary>
		/// Fades a full-screen sheet of the given colour from one alpha to another. The sheet is
		/// removed when it ends fully clear.
		/// </summary>
		public IEnumerator FadeOverlayCR(Color color, float fromAlpha, float toAlpha, float time)
		{
			UISprite sheet = FadeOverlay_UISprite;
			sheet.transform.SetActive(true);
			sheet.color = color;
			sheet.alpha = fromAlpha;
			yield return TinyCR.Fade((float alpha) => sheet.alpha = alpha, fromAlpha, toAlpha, time);
			sheet.alpha = toAlpha;
			if(toAlpha <= 0f)
			{
				sheet.transform.SetActive(false);
			}
		}

		/// <summary>
		/// Reddens the screen edges as the player's princess loses health: 0 clear, 1 full.
		/// </summary>
		public static void SetDamageOverlayAmount(float amount)
		{
			if(instance == null)
				return;

			float alpha = Mathf.Clamp01(amount);
			instance.DamageOverlay_UISprite.alpha = alpha;
			instance.DamageOverlay_UISprite.transform.SetActive(alpha > 0f);
		}

		#endregion

		#region Player data

		/// <summary>
		/// Writes the profile, currencies and arena progress from the player's data.
		/// </summary>
		public void RefreshPlayerDataUI()
		{
			if(PlayerManager.playerData == null)
				return;

			ProfileName_UILabel.text = PlayerManager.Name;
			ProfileTab_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
			ForceSnapLevelAndProgress();

			if(!pauseCurrencyUpdates)
			{
				SetCurrencyLabels(PlayerManager.SoftCurrency, PlayerManager.HardCurrency);
			}

			bool isDefault;
			ArenaDefinition arena = DefManager.arenaDefs != null ? DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out isDefault) : null;
			trophyCurVal_UILabel.text = PlayerManager.Trophies.ToString();
			if(arena != null)
			{
				ArenaTierLabel_UILabel.text = arena.TierName;
				ArenaLabel_UILabel.text = arena.Name;
				ArenaBarFill_UISprite.fillAmount = ArenaProgress(PlayerManager.Trophies, arena.trophyLowerLimit, arena.trophyUpperLimit);
			}

			UpdateBountiesLabel();
		}

		/// <summary>
		/// How far the trophies are from the arena's floor toward its ceiling, from 0 to 1. An
		/// arena with no span counts as full.
		/// </summary>
		public static float ArenaProgress(long trophies, float lowerLimit, float upperLimit)
		{
			float span = upperLimit - lowerLimit;
			if(span <= 0f)
				return 1f;

			return Mathf.Clamp01((trophies - lowerLimit) / span);
		}

		public void ForceSnapLevelAndProgress()
		{
			currentVisualXP = PlayerManager.XP;
			ProfileLevel_UILabel.text = PlayerManager.PlayerLevel.ToString();
		}

		void SetCurrencyLabels(long soft, long hard)
		{
			_shownSoftCurrency = soft;
			_shownHardCurrency = hard;
			softCurVal_UILabel.text = soft.ToCommaString();
			hardCurVal_UILabel.text = hard.ToCommaString();
		}

		/// <summary>
		/// Counts the currency labels up (or down) from what they show to the player's balance,
		/// then lets the labels follow the balance again.
		/// </summary>
		public void CountUpCurrentCurrency()
		{
			if(_currencyCountCR != null)
			{
				StopCoroutine(_currencyCountCR);
			}
			_currencyCountCR = StartCoroutine(CountUpCurrencyCR());
		}

		IEnumerator CountUpCurrencyCR()
		{
			long softFrom = _shownSoftCurrency;
			long hardFrom = _shownHardCurrency;
			long softTo = PlayerManager.SoftCurrency;
			long hardTo = PlayerManager.HardCurrency;

			yield return TinyCR.FloatCounter((float t) =>
			{
				softCurVal_UILabel.text = ((long)Mathf.Lerp(softFrom, softTo, t)).ToCommaString();
				hardCurVal_UILabel.text = ((long)Mathf.Lerp(hardFrom, hardTo, t)).ToCommaString();
			}, 0f, 1f, CURRENCY_COUNT_TIME, TinyUI.curves.reallyFastToSlow);

			SetCurrencyLabels(softTo, hardTo);
			pauseCurrencyUpdates = false;
			_currencyCountCR = null;
		}

		/// <summary>
		/// Badges that need the defs: unseen news, a new arena and new profile icons.
		/// </summary>
		public void CheckNewNotifs()
		{
			if(PlayerManager.persistentDeviceData != null)
			{
				NewsNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNews());
			}

			if(ScreenMain.instance != null)
			{
				ScreenMain.instance.RefreshNotifFlags();
			}
		}

		public void SetMaintenanceModeStartTime(int unixStartTime)
		{
			_maintenanceStartUnix = unixStartTime;
			UpdateServerTimeWarning();
		}

		public void SetNewVersionStartTime(int unixStartTime)
		{
			_newVersionStartUnix = unixStartTime;
			UpdateServerTimeWarning();
		}

		/// <summary>
		/// While a maintenance or a new version is announced and still ahead, a label counts down
		/// to it; maintenance wins when both are.
		/// </summary>
		void UpdateServerTimeWarning()
		{
			string text = null;
			if(_maintenanceStartUnix > 0 && TinyApiServer.GetSecondsUntil(_maintenanceStartUnix) > 0)
			{
				text = TinyLoc.GetText("ui_maintenance_mode_starts_in").Replace("{TIME}", TinyApiServer.GetTimeSpanUntil(_maintenanceStartUnix).ToHMSTimeLeftString());
			}
			else if(_newVersionStartUnix > 0 && TinyApiServer.GetSecondsUntil(_newVersionStartUnix) > 0)
			{
				text = TinyLoc.GetText("ui_new_version_starts_in").Replace("{TIME}", TinyApiServer.GetTimeSpanUntil(_newVersionStartUnix).ToHMSTimeLeftString());
			}

			MaintenanceLabel_Transform.SetActive(text != null);
			if(text != null)
			{
				MaintenanceLabel_UILabel.text = text;
			}
		}

		/// <summary>
		/// Shows the chest-unlock screen for the rewards; it returns to the given main screen tab
		/// and then runs onComplete.
		/// </summary>
		public void ShowRewards(OpenChestData[] data, eMainSelectionType mainScreenTab, Action onComplete = null)
		{
			if(data == null || data.Length == 0)
			{
				onComplete.SafeInvoke();
				return;
			}

			TinyUI.Show<ScreenChestUnlock>(true, true, new ScreenChestUnlockContent
			{
				data = data,
				mainScreenTab = mainScreenTab,
				completeCallback = onComplete
			});
		}

		public void ShowScrollingText(string text, Vector3 position, eLabelColorType color = eLabelColorType.White, Transform follow = null, int depth = 0)
		{
			CmpText.Spawn(transform, position, text, follow, color, depth);
		}

		void GoToStore()
		{
			if(ArenaStars.State != ApplicationState.MainScreen || PlayerManager.InTrainingArena || ScreenMain.instance == null)
				return;

			if(TinyUI.IsTopUI<ScreenMain>())
			{
				ScreenMain.instance.CenterTo(eMainSelectionType.Store);
			}
		}

		void ShowArenaLadder()
		{
			if(inScreenTransition || TinyUI.TransitionInProgress())
				return;

			TinyUI.Show<PopupArenaLadder>();
		}

		void ShowDeckChoice()
		{
			if(inScreenTransition || TinyUI.TransitionInProgress())
				return;

			TinyUI.Show<PopupDeckChoose>();
		}

		#endregion

		#region Battle

		/// <summary>
		/// Empties the KO pips of both sides.
		/// </summary>
		public void InitLifeContainers()
		{
			SetKOS(KO_PIPS, KO_PIPS);
		}

		public void InitRankContainers()
		{
			LeftRankLvVal_UILabel.text = string.Empty;
			RightRankLvVal_UILabel.text = string.Empty;
		}

		public void SetCurrentRanks(int leftRank, int rightRank)
		{
			LeftRankLvVal_UILabel.text = leftRank > 0 ? leftRank.ToString() : string.Empty;
			RightRankLvVal_UILabel.text = rightRank > 0 ? rightRank.ToString() : string.Empty;
		}

		/// <summary>
		/// Each side's pips count the KOs it has scored, that is the lives the other side has
		/// lost.
		/// </summary>
		public void SetKOS(int leftLives, int rightLives)
		{
			int leftKOs = KOsScored(rightLives);
			int rightKOs = KOsScored(leftLives);
			for(int i = 0; i < KO_PIPS; i++)
			{
				SetPipFilled(_leftPips[i], i < leftKOs);
				SetPipFilled(_rightPips[i], i < rightKOs);
			}
		}

		/// <summary>
		/// The KOs scored against an opponent with the given lives left, between 0 and KO_PIPS.
		/// </summary>
		public static int KOsScored(int opponentLives)
		{
			return Mathf.Clamp(KO_PIPS - opponentLives, 0, KO_PIPS);
		}

		void SetPipFilled(Transform pip, bool filled)
		{
			UISprite sprite = pip.GetComponent<UISprite>();
			if(sprite != null)
			{
				sprite.color = filled ? Color.white : Colors.DISABLED_COLOR;
			}
			pipFilled[pip] = filled;
		}

		Dictionary<Transform, bool> pipFilled = new Dictionary<Transform, bool>();

		/// <summary>
		/// The first pip not yet filled on each side (blue the left, red the right); null when
		/// that side's pips are all filled.
		/// </summary>
		public void GetUnActivePipContainers(out Transform blue, out Transform red)
		{
			blue = FirstEmptyPip(_leftPips);
			red = FirstEmptyPip(_rightPips);
		}

		Transform FirstEmptyPip(Transform[] pips)
		{
			for(int i = 0; i < pips.Length; i++)
			{
				bool filled;
				if(!pipFilled.TryGetValue(pips[i], out filled) || !filled)
				{
					return pips[i];
				}
			}
			return null;
		}

		/// <summary>
		/// One chunk per point of mana under the bar; also forgets the next card shown.
		/// </summary>
		public void InitManaContainers(int maxMana)
		{
			TinyCmp.CleanupTinyCmpList(manaChunks);
			for(int i = 0; i < maxMana; i++)
			{
				manaChunks.Add(CmpManaChunk.Spawn(ManaChunks_Transform));
			}
			ManaChunks_UIGrid.Reposition();

			_nextCardDefId = -1;
			_fullManaTime = 0f;
		}

		/// <summary>
		/// Called each frame while the mana bar is full: the bar and its label pulse once a
		/// second.
		/// </summary>
		public void UpdateMaxMana(float dt)
		{
			_fullManaTime += dt;
			if(_fullManaTime >= FULL_MANA_PULSE_TIME)
			{
				_fullManaTime = 0f;
				manaBar.Highlight(ArenaStars.GameDefinition.manaGainHighlight);
				TinyCR.Pop(ManaLabel_Transform, 0.1f, 0.1f);
			}
		}

		public int CurrentlyShowingNextCard()
		{
			return _nextCardDefId;
		}

		public void ChangeNextCard(int cardDefId)
		{
			_nextCardDefId = cardDefId;
			CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(cardDefId);
			if(cardDef != null)
			{
				NextTeamFighterSprite_UISprite.spriteName = cardDef.IconName;
				NextTeamFighterLabel_UILabel.text = cardDef.manaCost.ToString();
			}
			TinyCR.Pop(NextTeamFighterContainer_Transform, 0.1f, 0.1f);
		}

		/// <summary>
		/// Fills the emote menu from the player's emote slots. Our princess icon opens it; the
		/// opponent's icon mutes their emotes.
		/// </summary>
		public void InitEmoteContainers()
		{
			TinyCmp.CleanupTinyCmpList(_emoteButtons);
			for(int i = 0; i < EMOTE_SLOTS; i++)
			{
				CmpEmoteButton button = CmpEmoteButton.Spawn(EmoteMenu_Transform);
				button.SetContent(PlayerManager.EmoteDefIdAtSlotIndex(i));
				button.SetButtonFunctionality(true);
				_emoteButtons.Add(button);
			}
			EmoteMenu_UIGrid.Reposition();
			CloseEmoteMenu();

			bool preferLeft = PlayerManager.PreferLeftSide();
			TinyButton ourIcon = preferLeft ? LeftPrincessSprite_TinyButton : RightPrincessSprite_TinyButton;
			TinyButton theirIcon = preferLeft ? RightPrincessSprite_TinyButton : LeftPrincessSprite_TinyButton;
			theirHeroIcon = preferLeft ? RightPrincessSprite_UISprite : LeftPrincessSprite_UISprite;
			theirMuteIcon = preferLeft ? RightMuteIcon_Transform : LeftMuteIcon_Transform;

			theirHeroIcon.color = Color.white;
			LeftMuteIcon_Transform.SetActive(false);
			RightMuteIcon_Transform.SetActive(false);
			ourIcon.clickCallback = ToggleEmoteMenu;
			theirIcon.clickCallback = () => Game.instance.ToggleEmoteMute();
		}

		void ToggleEmoteMenu()
		{
			EmoteMenu_Transform.SetActive(!EmoteMenu_Transform.gameObject.activeSelf);
		}

		public void CloseEmoteMenu()
		{
			EmoteMenu_Transform.SetActive(false);
		}

		#endregion
	}
}
