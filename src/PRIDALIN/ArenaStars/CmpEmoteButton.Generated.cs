/*
 * Spawns a pooled emote button from a shared prefab, caches its child components once, and sends
 * the chosen emote when clicked. Spawn runs Instafind on first use, which also wires the click to
 * EmoteClick. SetContent must come before a click so _emoteId and the icon match. EmoteClick then
 * applies a cooldown shared by every emote button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace PRIDALIN.ArenaStars {
    public class CmpEmoteButton : TinyCmp {
        const string CMP_NAME = "CmpEmoteButton";
        static GameObject prefab;
        [NonSerialized] public bool instafound = false;
        [NonSerialized] public BoxCollider2D Sprite_BoxCollider2D;
        [NonSerialized] public TinyButton Sprite_TinyButton;
        [NonSerialized] public Transform CmpEmoteButton_Transform;
        [NonSerialized] public Transform Sprite_Transform;
        [NonSerialized] public UISprite Sprite_UISprite;
        void Instafind () {
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            instafound = true;
            InstaFinderUtils.Set(ref Sprite_BoxCollider2D, "Sprite_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref Sprite_TinyButton, "Sprite_TinyButton", dic);
            InstaFinderUtils.Set(ref CmpEmoteButton_Transform, "CmpEmoteButton_Transform", dic);
            InstaFinderUtils.Set(ref Sprite_Transform, "Sprite_Transform", dic);
            InstaFinderUtils.Set(ref Sprite_UISprite, "Sprite_UISprite", dic);
            UIWidget[] widgets = CmpEmoteButton_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach((w)=>{ _initialDepths.Add(w, w.depth); });
            Sprite_TinyButton.clickCallback = EmoteClick;
        }

        /// <summary>
        /// The static prefab is passed by ref so ObjFromPrefab can fill the field all instances
        /// share. The instafound check keeps an object that was already set up from having its
        /// widgets added to _initialDepths a second time.
        /// </summary>
        public static CmpEmoteButton Spawn (Transform parent) {
            CmpEmoteButton cmp = TinyCmp.ObjFromPrefab<CmpEmoteButton>(ref prefab, CMP_NAME, parent) as CmpEmoteButton;
            if (!cmp.instafound) cmp.Instafind ();
            return cmp; 
        }

        /// <summary>
        /// Stores the id after setting the icon, so EmoteClick sends the emote that is shown.
        /// </summary>
        public void SetContent(int emoteId) {
			EmoteDef def = TinyDefinition.LookupDefinition<EmoteDef>(emoteId);
			Sprite_UISprite.spriteName = def.IconName;
			_emoteId = emoteId;
		}

		private int _emoteId;


		/// <summary>
		/// Passing false clears the callback, so clicks do nothing until this is called with true
		/// again.
		/// </summary>
		public void SetButtonFunctionality(bool enabled){
			Sprite_TinyButton.clickCallback = enabled ? EmoteClick : (System.Action) null;
		}

		/// <summary>
		/// Static, so one send starts the cooldown for every emote button, not just the clicked
		/// one.
		/// </summary>
		public static float lastEmote = 0;

		public void EmoteClick(){
			// Cooldown in seconds of game time: with a display length of 3 and a last
			// send at 10, clicks before 13 are ignored and the menu stays open.
			if(Time.time - lastEmote >= DefManager.emoteDataFile.emoteDisplayLength){
				lastEmote = Time.time;
				Game.instance.SendEmoteData(this._emoteId);
				ScreenOverlay.instance.CloseEmoteMenu();
			}
		}
        

        public override void Destroy () {
            base.Destroy ();
            TinyObjectPooling.Despawn (this, CMP_NAME);
        }
    }    
}
