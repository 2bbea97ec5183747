using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Runs the new player's tutorials, one at a time. The scripted battle greets the player,
	/// creates their account under the tutorial's tracking id, and plays their first match as a
	/// practice match against the server; it ends once the player is back on the main screen.
	/// The first chest opening walks the player through unlocking and opening the first chest.
	/// ArenaStars ticks the running tutorial every frame.
	/// </summary>
	public class TutorialManager
	{
		[Serializable]
		public class StartTutorialRequest : BaseServerRequest
		{
		}

		[Serializable]
		public class StartTutorialResponse : BaseServerResponse
		{
			/// <summary>
			/// Tracks this tutorial run; the new account is created under it.
			/// </summary>
			public long tutorialId;
		}

		private enum eTutorial
		{
			ScriptedBattle,
			FirstChestOpen,
		}

		private enum eStep
		{
			Intro,
			CreatingAccount,
			WaitForMainScreen,
			WaitForBattle,
			InBattle,
			WaitForUnlock,
			WaitForOpen,
			WaitForRewards,
			Done,
		}

		/// <summary>
		/// The id of the tutorial chest def, the chest the first training win gives.
		/// </summary>
		private const int FIRST_CHEST_DEF_ID = 8;

		public static TutorialManager Instance;

		private static long _trackingId = -1;
		private static readonly List<string> _scriptedBattleSteps = new List<string>();

		private readonly eTutorial _tutorial;
		private eStep _step;
		private ChestInst _firstChest;
		private bool _firstChestNext;

		private TutorialManager(eTutorial tutorial, eStep firstStep)
		{
			_tutorial = tutorial;
			_step = firstStep;
		}

		public static bool InScriptedBattle
		{
			get { return Instance != null && Instance._tutorial == eTutorial.ScriptedBattle; }
		}

		public static bool InFirstChestOpen
		{
			get { return Instance != null && Instance._tutorial == eTutorial.FirstChestOpen; }
		}

		public static void SetTutorialTrackingId(long tutorialId)
		{
			_trackingId = tutorialId;
		}

		/// <summary>
		/// Records a milestone of the start-up that leads into the scripted battle, for the
		/// tutorial's log.
		/// </summary>
		public static void UpdateScriptedBattleStep(string step)
		{
			_scriptedBattleSteps.Add(step);
			Debug.Log("[Tutorial " + _trackingId + "] " + step);
		}

		public static void StartScriptedBattle()
		{
			if (Instance != null)
			{
				return;
			}
			Instance = new TutorialManager(eTutorial.ScriptedBattle, eStep.Intro);
			UpdateScriptedBattleStep("Scripted battle started");
			MonoBehaviorUtility.StartCR(Instance.ScriptedBattleIntroCR());
		}

		public static void StartFirstChestOpening()
		{
			if (InScriptedBattle && Instance._step == eStep.InBattle)
			{
				// The scripted battle is over but ends only once the main screen is up; its end starts this.
				Instance._firstChestNext = true;
			}
			if (Instance != null || InnerScreenHome.instance == null)
			{
				return;
			}
			CmpChestSlot slot = InnerScreenHome.instance.GetFirstTutorialChestSlot();
			if (slot == null || slot.chest == null)
			{
				return;
			}
			Instance = new TutorialManager(eTutorial.FirstChestOpen, eStep.Intro);
			Instance._firstChest = slot.chest;
			MonoBehaviorUtility.StartCR(Instance.FirstChestIntroCR());
		}

		/// <summary>
		/// Shows each dialog line in turn and waits until the player has dismissed it. With
		/// shieldAfter, the click shield is raised once the last line is gone, for the scripted
		/// step that follows.
		/// </summary>
		public static IEnumerator WaitForDialogCR(List<DialogData> dialogs, bool shieldAfter = true)
		{
			for (int i = 0; i < dialogs.Count; i++)
			{
				DialogData dialog = dialogs[i];
				bool dismissed = false;
				if (dialog.sound != eSoundFXType.None)
				{
					Game.PlayVoice(dialog.sound);
				}
				ArenaStars.QueuePopupDialogue(new PopupDialogueContent
				{
					message = TinyLoc.GetText(dialog.token),
					buttonText = TinyLoc.GetText("ui_common_ok"),
					showButton = true,
					showCloseButton = false,
					canCloseWithEscape = false,
					closeAfterClick = true,
					buttonCallback = () => dismissed = true
				});
				while (!dismissed)
				{
					yield return null;
				}
			}
			if (shieldAfter && ScreenOverlay.instance != null)
			{
				ScreenOverlay.instance.EnableTutorialClickShield(true);
			}
		}

		/// <summary>
		/// Moves the running tutorial on when the game reaches its next point.
		/// </summary>
		public void Tick(float dt)
		{
			switch (_step)
			{
				case eStep.WaitForMainScreen:
					if (ArenaStars.State == ApplicationState.MainScreen && InnerScreenHome.instance != null && !TinyUI.TransitionInProgress())
					{
						_step = eStep.WaitForBattle;
						UpdateScriptedBattleStep("Searching for the scripted battle");
						Game.nextMatchIsPracticeMatch = true;
						Game.nextMatchDeckIndex = -1;
						InnerScreenHome.instance.StartSearching();
					}
					break;
				case eStep.WaitForBattle:
					if (ArenaStars.State == ApplicationState.InBattle)
					{
						_step = eStep.InBattle;
						UpdateScriptedBattleStep("Scripted battle in progress");
					}
					break;
				case eStep.InBattle:
					if (ArenaStars.State == ApplicationState.MainScreen && !TinyUI.TransitionInProgress())
					{
						UpdateScriptedBattleStep("Scripted battle finished");
						Finish();
						ScreenMain.instance.OnNavigationSelection(eMainSelectionType.Home);
						ScreenMain.ShowMainHudElements();
						if (_firstChestNext)
						{
							StartFirstChestOpening();
						}
					}
					break;
				case eStep.WaitForUnlock:
					if (!StillOwnsFirstChest() || _firstChest.CurrentState == ChestState.Unlocked)
					{
						_step = eStep.WaitForOpen;
						MonoBehaviorUtility.StartCR(WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_first_chest_open") }, false));
					}
					break;
				case eStep.WaitForOpen:
					if (!StillOwnsFirstChest())
					{
						_step = eStep.WaitForRewards;
					}
					break;
				case eStep.WaitForRewards:
					if (!TinyUI.IsShowingUI<ScreenChestUnlock>() && !TinyUI.TransitionInProgress())
					{
						Finish();
					}
					break;
			}
		}

		private IEnumerator ScriptedBattleIntroCR()
		{
			yield return WaitForDialogCR(new List<DialogData>
			{
				new DialogData("tutorial_intro_dialog_1"),
				new DialogData("tutorial_intro_dialog_2"),
			}, false);

			_step = eStep.CreatingAccount;
			UpdateScriptedBattleStep("Creating account");
			bool done = false;
			PlayerClientData created = null;
			TinyPlatform.CreatePlayer(new CreatePlayerData
			{
				name = string.Empty,
				settings = ArenaStars.localSettings,
				tutorialId = _trackingId
			}, (pcd, guid, nameError) =>
			{
				created = pcd;
				done = true;
			});
			while (!done)
			{
				yield return null;
			}

			if (created == null)
			{
				// The account could not be made; the player is told and the tutorial ends here.
				UpdateScriptedBattleStep("Account creation failed");
				Finish();
				ArenaStars.QueuePopupDialogue(new PopupDialogueContent
				{
					title = TinyLoc.GetText("ui_common_error"),
					message = TinyLoc.GetText("ui_initial_connection_error_message"),
					buttonText = TinyLoc.GetText("ui_common_ok")
				});
				yield break;
			}

			UsePlayerData(created);
			_step = eStep.WaitForMainScreen;
			ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
		}

		/// <summary>
		/// The new account becomes the player's, as a login would make it. The device keeps its
		/// ping display choice and tips.
		/// </summary>
		private static void UsePlayerData(PlayerClientData pcd)
		{
			TinyApiServer.SetPlayerIdAndToken(pcd.id, pcd.authToken);
			PlayerManager.Initialize(pcd);
			ArenaStarPlayerSettings local = ArenaStars.localSettings;
			if (pcd.settings != null)
			{
				pcd.settings.enableShowPing = local.enableShowPing;
				pcd.settings.tipData = local.tipData;
				ArenaStars.localSettings = pcd.settings;
			}
			ArenaStars.localSettings.ApplySettings();
			ArenaStars.SaveSettingsLocally();
		}

		private IEnumerator FirstChestIntroCR()
		{
			yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_first_chest_unlock") }, false);
			_step = eStep.WaitForUnlock;
		}

		private bool StillOwnsFirstChest()
		{
			var slots = InnerScreenHome.instance != null ? InnerScreenHome.instance.chestSlots : null;
			if (slots == null)
			{
				return false;
			}
			for (int i = 0; i < slots.Count; i++)
			{
				ChestInst chest = slots[i].chest;
				if (chest != null && chest.id == _firstChest.id && chest.chestDefId == FIRST_CHEST_DEF_ID)
				{
					_firstChest = chest;
					return true;
				}
			}
			return false;
		}

		private void Finish()
		{
			_step = eStep.Done;
			if (Instance == this)
			{
				Instance = null;
			}
			if (ScreenOverlay.instance != null)
			{
				ScreenOverlay.instance.EnableTutorialClickShield(false);
			}
		}
	}
}
