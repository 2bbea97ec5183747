/*
 * Shows an emote icon that tracks a unit avatar for a fixed time. SetContent picks the icon from
 * the emote definition, remembers the avatar to follow, places the emote and activates it. Tick
 * then moves it with the avatar each frame until the display length from the emote data file has
 * passed, after which the GameObject is deactivated rather than destroyed. Destroy returns it to
 * the pool.
 */
using PRIDALIN.ArenaStars.GameFramework;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    public partial class CmpEmote : TinyCmp
    {
        #region Instafind

        [NonSerialized]
        public bool instafound = false;
        [NonSerialized] public Animator EmojiNeutral_Animator;
        [NonSerialized] public Transform CmpEmote_Transform;
        [NonSerialized] public Transform EmojiNeutral_Transform;
        [NonSerialized] public Transform PrimaryEmojiFrame_Transform;
        [NonSerialized] public Transform Sprite_Transform;
        [NonSerialized] public Transform ThinkBubbles_Transform;
        [NonSerialized] public Transform Think1_Transform;
        [NonSerialized] public Transform Bubble1_Transform;
        [NonSerialized] public Transform Think2_Transform;
        [NonSerialized] public Transform Bubble2_Transform;
        [NonSerialized] public UISprite Sprite_UISprite;
        [NonSerialized] public UISprite Bubble1_UISprite;
        [NonSerialized] public UISprite Bubble2_UISprite;
        private void Instafind()
        {
            var components = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out components);
            instafound = true;
            InstaFinderUtils.Set(ref EmojiNeutral_Animator, "EmojiNeutral_Animator", components);
            InstaFinderUtils.Set(ref CmpEmote_Transform, "CmpEmote_Transform", components);
            InstaFinderUtils.Set(ref EmojiNeutral_Transform, "EmojiNeutral_Transform", components);
            InstaFinderUtils.Set(ref PrimaryEmojiFrame_Transform, "PrimaryEmojiFrame_Transform", components);
            InstaFinderUtils.Set(ref Sprite_Transform, "Sprite_Transform", components);
            InstaFinderUtils.Set(ref ThinkBubbles_Transform, "ThinkBubbles_Transform", components);
            InstaFinderUtils.Set(ref Think1_Transform, "Think1_Transform", components);
            InstaFinderUtils.Set(ref Bubble1_Transform, "Bubble1_Transform", components);
            InstaFinderUtils.Set(ref Think2_Transform, "Think2_Transform", components);
            InstaFinderUtils.Set(ref Bubble2_Transform, "Bubble2_Transform", components);
            InstaFinderUtils.Set(ref Sprite_UISprite, "Sprite_UISprite", components);
            InstaFinderUtils.Set(ref Bubble1_UISprite, "Bubble1_UISprite", components);
            InstaFinderUtils.Set(ref Bubble2_UISprite, "Bubble2_UISprite", components);

            var originalWidget = CmpEmote_Transform.GetComponentsInChildren<UIWidget>();
            originalWidget.Foreach((w) => _initialDepths.Add(w, w.depth));
        }

        #endregion

        private const string CMP_NAME = "CmpEmote";
        private static GameObject prefab;
        private int _emoteId;
        private UnitAvatar _followAvatar;
        /// <summary>
        /// Seconds elapsed since SetContent, compared against _displayLength in Tick.
        /// </summary>
        private float _curDisplayTime;
        private float _displayLength;
        private static Vector2 _displayOffset = new Vector2(-0.0f, 0.32f);

        public static CmpEmote Spawn(Transform parent)
        {
            CmpEmote spawned = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpEmote;

            if (!spawned.instafound)
            {
                spawned.Instafind();
            }

            return spawned;
        }

        /// <summary>
        /// Resets the timer, so calling it while an emote is showing restarts its display time.
        /// emoteId must resolve to an EmoteDef, because IconName is read from the lookup result
        /// without a null check.
        /// </summary>
        public void SetContent(int emoteId, int teamId, UnitAvatar princessAvatar)
        {
            var emoteDef = TinyDefinition.LookupDefinition<EmoteDef>(emoteId);
            Sprite_UISprite.spriteName = emoteDef.IconName;
            _emoteId = emoteId;
            _followAvatar = princessAvatar;
            // Positions the emote before activating it, so it is already over the avatar when it
            // turns on.
            SetFollowPos();
            _curDisplayTime = 0;
            _displayLength = DefManager.emoteDataFile.emoteDisplayLength;
            gameObject.SetActive(true);
        }

        public void Tick(float dt)
        {
            _curDisplayTime += dt;
            // With a display length of 2 seconds and dt of 0.5, the fourth tick reaches 2.0 and
            // hides the emote; later ticks keep it hidden and stop moving it.
            if (_curDisplayTime >= _displayLength)
            {
                gameObject.SetActive(false);
            }
            else
            {
                SetFollowPos();
            }
        }

        /// <summary>
        /// Converts the avatar's world position to UI space and shifts it by the avatar's
        /// HpBarOffset; with no avatar, the emote keeps its current position.
        /// </summary>
        private void SetFollowPos()
        {
            if (_followAvatar != null)
            {
                var uiPos = TinyUI.WorldToUI(_followAvatar.Position);
                CmpEmote_Transform.position = uiPos.AddOffset(_followAvatar.HpBarOffset.x, _followAvatar.HpBarOffset.y, 0);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // Returned to the pool under CMP_NAME, the key Spawn passes to ObjFromPrefab.
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
