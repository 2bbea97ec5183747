/*
 * Drives one princess slot button in a deck picker. Spawn builds the instance from its prefab,
 * wires component references once, wraps every child widget in a TinySprite and starts the button
 * deselected. SetContent then fills the slot from a team entry, or shows a mystery icon and "?"
 * when no princess resolves. It also points both the portrait and the select button at Clicked,
 * which hands the button itself to the caller's onClick. SetSelection toggles the outline,
 * highlight flash, greyscale and an optional voice line, and Destroy returns the instance to the
 * pool under the name Spawn uses.
 */
using PRIDALIN.ArenaStars.GameFramework;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    public partial class CmpDeckButton : TinyCmp
    {
        #region Instafind

        /// <summary>
        /// Set by Instafind and checked in Spawn, so the component lookup and depth capture run
        /// only for an instance that has not run them yet.
        /// </summary>
        [NonSerialized]
        public bool instafound = false;
        [NonSerialized] public BoxCollider2D PrincessSprite_BoxCollider2D;
        [NonSerialized] public BoxCollider2D SelectButton_BoxCollider2D;
        [NonSerialized] public TinyButton PrincessSprite_TinyButton;
        [NonSerialized] public TinyButton SelectButton_TinyButton;
        [NonSerialized] public TinyLabel SelectButtonlabel_TinyLabel;
        [NonSerialized] public Transform CmpDeckButton_Transform;
        [NonSerialized] public Transform sizingContainer_Transform;
        [NonSerialized] public Transform innerContainer_Transform;
        [NonSerialized] public Transform PrincessBorder_Transform;
        [NonSerialized] public Transform PrincessSprite_Transform;
        [NonSerialized] public Transform selectedOutline_Transform;
        [NonSerialized] public Transform SelectButton_Transform;
        [NonSerialized] public Transform SelectButtonInner_Transform;
        [NonSerialized] public Transform SelectBlack_Transform;
        [NonSerialized] public Transform SelectButtonlabel_Transform;
        [NonSerialized] public UILabel SelectButtonlabel_UILabel;
        [NonSerialized] public UISprite PrincessBorder_UISprite;
        [NonSerialized] public UISprite PrincessSprite_UISprite;
        [NonSerialized] public UISprite selectedOutline_UISprite;
        [NonSerialized] public UISprite SelectButton_UISprite;
        [NonSerialized] public UISprite SelectButtonInner_UISprite;
        [NonSerialized] public UISprite SelectBlack_UISprite;
        [NonSerialized] public UIWidget CmpDeckButton_UIWidget;
        /// <summary>
        /// Gets a name-to-component map for this GameObject and assigns each field from its key,
        /// then records the starting depth of every UIWidget under the root transform in
        /// _initialDepths.
        /// </summary>
        private void Instafind()
        {
            var components = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out components);
            instafound = true;
            InstaFinderUtils.Set(ref PrincessSprite_BoxCollider2D, "PrincessSprite_BoxCollider2D", components);
            InstaFinderUtils.Set(ref SelectButton_BoxCollider2D, "SelectButton_BoxCollider2D", components);
            InstaFinderUtils.Set(ref PrincessSprite_TinyButton, "PrincessSprite_TinyButton", components);
            InstaFinderUtils.Set(ref SelectButton_TinyButton, "SelectButton_TinyButton", components);
            InstaFinderUtils.Set(ref SelectButtonlabel_TinyLabel, "SelectButtonlabel_TinyLabel", components);
            InstaFinderUtils.Set(ref CmpDeckButton_Transform, "CmpDeckButton_Transform", components);
            InstaFinderUtils.Set(ref sizingContainer_Transform, "sizingContainer_Transform", components);
            InstaFinderUtils.Set(ref innerContainer_Transform, "innerContainer_Transform", components);
            InstaFinderUtils.Set(ref PrincessBorder_Transform, "PrincessBorder_Transform", components);
            InstaFinderUtils.Set(ref PrincessSprite_Transform, "PrincessSprite_Transform", components);
            InstaFinderUtils.Set(ref selectedOutline_Transform, "selectedOutline_Transform", components);
            InstaFinderUtils.Set(ref SelectButton_Transform, "SelectButton_Transform", components);
            InstaFinderUtils.Set(ref SelectButtonInner_Transform, "SelectButtonInner_Transform", components);
            InstaFinderUtils.Set(ref SelectBlack_Transform, "SelectBlack_Transform", components);
            InstaFinderUtils.Set(ref SelectButtonlabel_Transform, "SelectButtonlabel_Transform", components);
            InstaFinderUtils.Set(ref SelectButtonlabel_UILabel, "SelectButtonlabel_UILabel", components);
            InstaFinderUtils.Set(ref PrincessBorder_UISprite, "PrincessBorder_UISprite", components);
            InstaFinderUtils.Set(ref PrincessSprite_UISprite, "PrincessSprite_UISprite", components);
            InstaFinderUtils.Set(ref selectedOutline_UISprite, "selectedOutline_UISprite", components);
            InstaFinderUtils.Set(ref SelectButton_UISprite, "SelectButton_UISprite", components);
            InstaFinderUtils.Set(ref SelectButtonInner_UISprite, "SelectButtonInner_UISprite", components);
            InstaFinderUtils.Set(ref SelectBlack_UISprite, "SelectBlack_UISprite", components);
            InstaFinderUtils.Set(ref CmpDeckButton_UIWidget, "CmpDeckButton_UIWidget", components);

            // Relies on CmpDeckButton_Transform having been assigned by the lookups above.
            var originalWidget = CmpDeckButton_Transform.GetComponentsInChildren<UIWidget>();
            originalWidget.Foreach((w) => _initialDepths.Add(w, w.depth));
        }

        #endregion

        private const string CMP_NAME = "CmpDeckButton";
        private static GameObject prefab;

        public static CmpDeckButton Spawn(Transform parent)
        {
            CmpDeckButton spawned = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpDeckButton;

            if (!spawned.instafound)
            {
                spawned.Instafind();
            }

            // ts covers every UIWidget under the button, so the highlight and clearing in
            // SetSelection reach the whole button, not just the portrait.
            spawned.ts = TinySprite.Init(spawned.transform.GetComponentsInChildren<UIWidget>());
            // spriteTs becomes the entry whose transform is named "PrincessSprite"; if several
            // match the last one wins, and if none match spriteTs keeps its previous value.
            for (var i = 0; i < spawned.ts.Length; i++)
            {
                if (spawned.ts[i].transform.name == "PrincessSprite")
                {
                    spawned.spriteTs = spawned.ts[i];
                }
            }

            // Starting deselected clears highlights and greys the portrait, and playSound stays
            // false so spawning makes no sound.
            spawned.SetSelection(false);
            return spawned;
        }

        public System.Action<CmpDeckButton> onClick;
        public TinySprite spr;
        public PrincessDef pDef;
        public bool selected;
        /// <summary>
        /// Slot position passed to SetContent and shown one-based on the label.
        /// </summary>
        public int index;
        public TinySprite[] ts;
        public TinySprite spriteTs;

        /// <summary>
        /// Either lookup can fail: a null teamInst or an unknown card id leaves cardDef null, which
        /// gives the "Icon_Mystery" sprite, while a card whose typeDefId has no PrincessDef keeps
        /// the card icon but still labels the slot "?". With a princess and index 2, the label
        /// reads "3".
        /// </summary>
        public void SetContent(TeamInst teamInst, Action<CmpDeckButton> onClick, int index)
        {
            this.index = index;
            var cardDef = teamInst != null ? TinyDefinition.LookupDefinition<CardDef>(teamInst.princessCardDefId) : null;
            pDef = cardDef != null ? TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId) : null;
            var hasPrincess = pDef != null;
            PrincessSprite_UISprite.spriteName = cardDef != null ? cardDef.IconName : "Icon_Mystery";
            // Storing the handler here means each SetContent call replaces the previous callback,
            // and both hit areas route through Clicked.
            this.onClick = onClick;
            PrincessSprite_TinyButton.clickCallback = Clicked;
            SelectButton_TinyButton.clickCallback = Clicked;
            SelectButtonlabel_UILabel.text = hasPrincess ? (index +1).ToString() : "?";
        }

        /// <summary>
        /// Passes this button, so one handler shared by several slots can tell which was pressed,
        /// for instance through index or pDef.
        /// </summary>
        public void Clicked()
        {
            onClick.SafeInvoke(this);
        }

        /// <summary>
        /// ts must already be set, which Spawn does, because the selected branch walks it without a
        /// null check.
        /// </summary>
        public void SetSelection(bool selected, bool playSound = false)
        {
            this.selected = selected;
            selectedOutline_Transform.SetActive(selected);
            if (selected)
            {
                if (spr != null)
                {
                    spr.UseGreyScale(false);
                }
                transform.Pop(0.2f, 0.2f);
                // Each sprite's current highlight is cleared before the full-flash highlight is
                // applied.
                for (int i = 0; i < ts.Length; i++)
                {
                    ts[i].ClearHighlight();
                    ts[i].Highlight(GameDefinition.fullFlashHighlight, null, 0f);
                }

                // The voice line plays only for a resolved princess and only when the caller asks
                // for it, since playSound defaults to false.
                if (pDef != null && playSound)
                {
                    pDef.PlayVoice(PrincessVoiceType.Equiped);
                }
            }
            else
            {
                if (ts != null)
                {
                    for (int i = 0; i < ts.Length; i++)
                    {
                        ts[i].ClearHighlight();
                    }
                }

                if (spriteTs != null)
                {
                    // Deselection greys only the portrait sprite, not the other sprites in ts.
                    spriteTs.UseGreyScale(true);
                }
            }
        }

        public override void Destroy()
        {
            // Despawns under CMP_NAME, the same key Spawn passes to ObjFromPrefab.
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
