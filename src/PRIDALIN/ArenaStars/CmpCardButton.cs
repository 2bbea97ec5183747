using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A card button in battle. A troop card is summoned at once when tapped; a spell card is
	/// armed by the tap and cast where the player next taps the arena, or disarmed by a second tap.
	/// The dim covers the part of the card the player cannot pay for yet, or all of it while it
	/// cannot be used, and the ready animation plays once it can be played.
	/// </summary>
	public class CmpCardButton : TinyCmp
	{
		private const string CMP_NAME = "CmpCardButton";
		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Sprite_BoxCollider2D;
		[NonSerialized] public MeshRenderer ReadyAnim_MeshRenderer;
		[NonSerialized] public Spine.Unity.SkeletonAnimation ReadyAnim_SkeletonAnimation;
		[NonSerialized] public TinyButton Sprite_TinyButton;
		[NonSerialized] public Transform CmpCardButton_Transform;
		[NonSerialized] public Transform Sprite_Transform;
		[NonSerialized] public Transform Selected_Transform;
		[NonSerialized] public Transform ManaContainer_Transform;
		[NonSerialized] public UILabel ManaCost_UILabel;
		[NonSerialized] public UISprite Sprite_UISprite;
		[NonSerialized] public UISprite SpriteDim_UISprite;
		[NonSerialized] public UIWidget ManaContainer_UIWidget;
		[NonSerialized] public UIWidget CmpCardButton_UIWidget;

		public TinySprite[] iconEffects;

		private PrincessPlayerData _playerData;
		private ArenaStarCardButtonData _buttonData;
		private CardDef _cardDef;
		private int _index;
		private bool _armed;
		private bool _wasReady;

		private void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref Sprite_BoxCollider2D, "Sprite_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref ReadyAnim_MeshRenderer, "ReadyAnim_MeshRenderer", dic);
			InstaFinderUtils.Set(ref ReadyAnim_SkeletonAnimation, "ReadyAnim_SkeletonAnimation", dic);
			InstaFinderUtils.Set(ref Sprite_TinyButton, "Sprite_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpCardButton_Transform, "CmpCardButton_Transform", dic);
			InstaFinderUtils.Set(ref Sprite_Transform, "Sprite_Transform", dic);
			InstaFinderUtils.Set(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set(ref ManaContainer_Transform, "ManaContainer_Transform", dic);
			InstaFinderUtils.Set(ref ManaCost_UILabel, "ManaCost_UILabel", dic);
			InstaFinderUtils.Set(ref Sprite_UISprite, "Sprite_UISprite", dic);
			InstaFinderUtils.Set(ref SpriteDim_UISprite, "SpriteDim_UISprite", dic);
			InstaFinderUtils.Set(ref ManaContainer_UIWidget, "ManaContainer_UIWidget", dic);
			InstaFinderUtils.Set(ref CmpCardButton_UIWidget, "CmpCardButton_UIWidget", dic);
		}

		public static CmpCardButton Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpCardButton>(ref prefab, CMP_NAME, parent) as CmpCardButton;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.iconEffects = TinySprite.Init(new UIWidget[] { cmp.Sprite_UISprite });
			}
			return cmp;
		}

		/// <summary>
		/// index is the button's slot, the one sent to the server when the card is played.
		/// </summary>
		public void SetContent(PrincessPlayerData playerData, ArenaStarCardButtonData buttonData, int index)
		{
			_playerData = playerData;
			_buttonData = buttonData;
			_index = index;
			_armed = false;
			_wasReady = false;
			ShowCard();

			Sprite_TinyButton.clickCallback = Clicked;
			Sprite_BoxCollider2D.enabled = true;
			Selected_Transform.SetActive(false);
			ReadyAnim_MeshRenderer.enabled = false;
			SpriteDim_UISprite.fillAmount = 1f;
		}

		/// <summary>
		/// Shows the card the slot holds now; a played card is replaced by the next one.
		/// </summary>
		private void ShowCard()
		{
			_cardDef = TinyDefinition.LookupDefinition<CardDef>(_buttonData.cardDefId);
			Sprite_UISprite.spriteName = _cardDef != null ? _cardDef.IconName : string.Empty;
			ManaCost_UILabel.text = _cardDef != null ? _cardDef.manaCost.ToString() : string.Empty;
		}

		public void Tick(float dt)
		{
			// While the collider is off (our engine is down) the screen owns the dim and the ready
			// animation.
			if (_buttonData == null || !Sprite_BoxCollider2D.enabled)
			{
				return;
			}

			if (_cardDef == null || _cardDef.id != _buttonData.cardDefId)
			{
				ShowCard();
			}

			float dim = DimAmount();
			SpriteDim_UISprite.fillAmount = dim;
			SpriteDim_UISprite.color = Colors.cooldownGray;

			bool ready = dim <= 0f;
			ReadyAnim_MeshRenderer.enabled = ready;
			if (ready && !_wasReady)
			{
				ReadyAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
				iconEffects.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
			}
			_wasReady = ready;

			// A card that can no longer be paid for is disarmed.
			if (_armed && !ready)
			{
				CancelTargettedSpell();
			}
		}

		/// <summary>
		/// 1 while the card cannot be used; otherwise the share of its cost still missing, e.g.
		/// 3 of 4 mana leaves 0.25.
		/// </summary>
		private float DimAmount()
		{
			if (!_buttonData.canUse || _buttonData.cooldown > 0f || _cardDef == null)
			{
				return 1f;
			}
			if (_cardDef.manaCost <= 0)
			{
				return 0f;
			}
			return Mathf.Clamp01(1f - _playerData.Mana / _cardDef.manaCost);
		}

		private void Clicked()
		{
			if (Game.instance == null || _buttonData == null)
			{
				return;
			}

			if (DimAmount() > 0f)
			{
				Game.PlaySound(eSoundFXType.UI_Click_Negative);
				return;
			}

			if (_cardDef.cardType == eCardType.Spell)
			{
				if (_armed)
				{
					CancelTargettedSpell();
					return;
				}
				// Only one spell is armed at a time.
				if (Game.instance.usingTargettedSpellButtonIndex != -1)
				{
					Game.instance.CancelTargettedSpell();
				}
				_armed = true;
				Game.instance.usingTargettedSpellButtonIndex = _index;
				Selected_Transform.SetActive(true);
				TinyCR.Pop(CmpCardButton_Transform, 0.1f, 0.1f);
				Game.PlaySound(eSoundFXType.UI_Ability_Button);
				return;
			}

			if (Game.instance.usingTargettedSpellButtonIndex != -1)
			{
				Game.instance.CancelTargettedSpell();
			}
			Game.PlaySound(eSoundFXType.UI_Ability_Button);
			Game.instance.SendSummonData(_buttonData.slotIndex);
			ReadyAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
		}

		/// <summary>
		/// Casts the armed spell at the arena point and disarms the button.
		/// </summary>
		public void SendCastSpell(Vector3 position)
		{
			if (!_armed)
			{
				return;
			}
			Game.instance.SendSpellData(_buttonData.slotIndex, position);
			ReadyAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
			CancelTargettedSpell();
		}

		public void CancelTargettedSpell()
		{
			if (!_armed)
			{
				return;
			}
			_armed = false;
			Selected_Transform.SetActive(false);
			if (Game.instance != null && Game.instance.usingTargettedSpellButtonIndex == _index)
			{
				Game.instance.usingTargettedSpellButtonIndex = -1;
			}
		}

		/// <summary>
		/// The server has summoned this card's fighter.
		/// </summary>
		public void HandleSummonTeamFighterResponse(SummonTeamFighterResponse msg)
		{
			TinyCR.Pop(CmpCardButton_Transform, 0.1f, 0.15f);
			iconEffects.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
			_wasReady = false;
		}

		public void Cleanup()
		{
			CancelTargettedSpell();
			ReadyAnim_SkeletonAnimation.ClearState();
		}

		public override void Destroy()
		{
			Cleanup();
			_playerData = null;
			_buttonData = null;
			_cardDef = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
