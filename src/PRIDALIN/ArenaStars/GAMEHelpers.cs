using System;
using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Helpers shared by the screens, components and the match: coroutines, shakes, floating
	/// damage and heal numbers, the overlay mask and the common popups.
	/// </summary>
	public static class GAME
	{
		const float SMALL_SHAKE_SCALE = 0.5f;

		#region Coroutines
		/// <summary>
		/// Runs the routine on the shared runner, so it keeps going whatever object started it.
		/// </summary>
		public static Coroutine RunCR(IEnumerator routine)
		{
			return MonoBehaviorUtility.StartCR(routine);
		}

		/// <summary>
		/// Stops the routine if it is running and clears the caller's handle.
		/// </summary>
		public static void StopCR(ref Coroutine routine)
		{
			if (routine != null)
			{
				MonoBehaviorUtility.StopCR(routine);
				routine = null;
			}
		}
		#endregion

		#region Shakes
		/// <summary>
		/// Shakes the transform's local position and z rotation for the params' time. The strength
		/// is scaled by amount and follows the params' curve (or falls off linearly). With
		/// restoreStart the transform gets back the position and rotation it had when the shake
		/// began.
		/// </summary>
		public static Coroutine Shake(Transform t, ShakeParams shake, float amount = 1f, bool restoreStart = true, Action onFinished = null)
		{
			if (t == null || shake == null || amount <= 0f)
			{
				onFinished.SafeInvoke();
				return null;
			}
			return RunCR(ShakeCR(t, shake, amount, restoreStart, onFinished));
		}

		static IEnumerator ShakeCR(Transform t, ShakeParams shake, float amount, bool restoreStart, Action onFinished)
		{
			Vector3 startPos = t.localPosition;
			Quaternion startRot = t.localRotation;
			float elapsed = 0f;
			while (elapsed < shake.time && t != null)
			{
				float p = Mathf.Clamp01(elapsed / shake.time);
				float strength = ShakeStrength(shake, p) * amount;
				Vector2 offset = UnityEngine.Random.insideUnitCircle * shake.magnitude * strength;
				t.localPosition = startPos + new Vector3(offset.x, offset.y, 0f);
				t.localRotation = startRot * Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-1f, 1f) * shake.rotation * strength);
				yield return null;
				elapsed += Time.unscaledDeltaTime;
			}

			if (t != null)
			{
				if (restoreStart)
				{
					t.localPosition = startPos;
					t.localRotation = startRot;
				}
				else
				{
					// Strength has fallen to nothing, so the last offset is dropped.
					t.localPosition = startPos;
				}
			}
			onFinished.SafeInvoke();
		}

		/// <summary>
		/// Strength at progress p (0..1): the curve's value when it has keys, else 1 - p.
		/// </summary>
		static float ShakeStrength(ShakeParams shake, float p)
		{
			if (shake.curve != null && shake.curve.length > 0)
			{
				return shake.curve.Evaluate(p);
			}
			return 1f - p;
		}

		static Transform BattleCameraTransform
		{
			get
			{
				Camera cam = ArenaStars.instance != null ? ArenaStars.instance.battleCamera : null;
				return cam != null ? cam.transform : null;
			}
		}

		public static void SmallCamShake()
		{
			Shake(BattleCameraTransform, ArenaStars.GameDefinition.mediumCamShake, SMALL_SHAKE_SCALE);
		}

		public static void MedCamShake()
		{
			Shake(BattleCameraTransform, ArenaStars.GameDefinition.mediumCamShake);
		}

		public static void LargeCamShake()
		{
			Shake(BattleCameraTransform, ArenaStars.GameDefinition.largeCamShake);
		}

		/// <summary>
		/// A princess knocked out shakes the battle camera hardest.
		/// </summary>
		public static void KOShake()
		{
			LargeCamShake();
		}

		/// <summary>
		/// Shakes the camera that shows the main-screen display (chests, units), the main camera
		/// outside battle.
		/// </summary>
		public static void DisplayCamShake(ShakeParams shake)
		{
			Camera cam = Camera.main;
			if (cam != null)
			{
				Shake(cam.transform, shake);
			}
		}
		#endregion

		#region Floating numbers
		/// <summary>
		/// team is 1 for our side and 2 for theirs. The outline takes the given color.
		/// </summary>
		public static CmpDamage DamageNumber(int amount, Color outline, Transform target, int team)
		{
			return CmpDamage.Spawn(TinyUI.uiOverlayT, target, null, amount, outline, team, "-");
		}

		public static CmpDamage HealNumber(int amount, Color outline, Transform target, int team)
		{
			return CmpDamage.Spawn(TinyUI.uiOverlayT, target, null, amount, outline, team, "+");
		}
		#endregion

		#region Spine
		/// <summary>
		/// Plays the sound an animation event names: its int is an eSoundFXType, or its string is
		/// the name of one.
		/// </summary>
		public static void HandleAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
		{
			ProcessedSpineEventData data = ProcessedSpineEventData.FromEvent(e);
			if (data.sound != eSoundFXType.None)
			{
				Game.PlaySound(data.sound);
			}
		}
		#endregion

		#region Overlay and popups
		public static void ShowOverlayBits(OverlayElementType mask)
		{
			ScreenOverlay.instance.ShowElements(mask);
		}

		/// <summary>
		/// Shows the mask plus the back button, titled, which calls onBack when tapped.
		/// </summary>
		public static void ShowOverlayBitsAndBack(OverlayElementType mask, string title, Action onBack)
		{
			ScreenOverlay.instance.ShowElements(mask | OverlayElementType.BackButton);
			ScreenOverlay.instance.SetBackButton(title, onBack);
		}

		/// <summary>
		/// Null button texts keep the popup's own yes and no labels.
		/// </summary>
		public static void ShowYesNo(Action yes, Action no, string title, string yesText, string noText, string message)
		{
			ArenaStars.QueuePopupConfirm(new YesNoContent
			{
				yesCallback = yes,
				noCallback = no,
				title = title,
				yes = yesText,
				no = noText,
				message = message
			});
		}

		/// <summary>
		/// With offerStore the player may go to the store's currency tab; without it the message
		/// only tells that the gems are missing.
		/// </summary>
		public static void ShowNotEnoughHardCurrency(bool offerStore = false)
		{
			ShowNotEnough("ui_not_enough_hard_currency_title", "ui_not_enough_hard_currency_message", offerStore);
		}

		public static void ShowNotEnoughSoftCurrency(bool offerStore = false)
		{
			ShowNotEnough("ui_not_enough_soft_currency_title", "ui_not_enough_soft_currency_message", offerStore);
		}

		/// <summary>
		/// Shown at once, over the popup whose buy button asked: a queued one would wait for it to close.
		/// </summary>
		static void ShowNotEnough(string titleToken, string messageToken, bool offerStore)
		{
			Game.PlaySound(eSoundFXType.UI_Click_Negative);
			if (offerStore)
			{
				TinyUI.Show<PopupConfirmChoice>(false, true, new YesNoContent
				{
					yesCallback = GoToStore,
					title = TinyLoc.GetText(titleToken),
					yes = TinyLoc.GetText("ui_go_to_store"),
					message = TinyLoc.GetText(messageToken)
				});
			}
			else
			{
				TinyUI.Show<PopupDialogue>(false, true, new PopupDialogueContent
				{
					title = TinyLoc.GetText(titleToken),
					message = TinyLoc.GetText(messageToken),
					buttonText = TinyLoc.GetText("ui_common_ok")
				});
			}
		}

		static void GoToStore()
		{
			if (ScreenMain.instance != null)
			{
				ScreenMain.instance.CenterTo(eMainSelectionType.Store);
			}
		}
		#endregion
	}
}
