/*
 * Page-indicator dot that tints its icon sprite with one of two colours stored on the instance.
 * Spawn sets both colours on every call and resets the dot to not selected, so an instance that
 * comes back from Spawn starts fresh. Instafind runs once per instance, fills the fields and
 * records each child widget's depth.
 */
using System.Collections.Generic;
using TinyCore;
using UnityEngine;
using System;
using PRIDALIN.ArenaStars;

namespace PRIDALIN.ArenaStars
{
    public class CmpPageDot : TinyCmp
    {
        const string CMP_NAME = "CmpPageDot";
        static GameObject prefab;

        #region Components
        [NonSerialized]
        public bool instafound;
        
        [NonSerialized]
        public Transform CmpPageDot_Transform;
        
        [NonSerialized]
        public Transform pageIcon_Transform;
        
        [NonSerialized]
        public global::UISprite pageIcon_UISprite;
        
        [NonSerialized]
        public global::UIWidget CmpPageDot_UIWidget;
        
        void Instafind()
        {
            System.Collections.Generic.Dictionary<string, UnityEngine.Component> instafinder = new System.Collections.Generic.Dictionary<string, UnityEngine.Component>();
            InstaFinderUtils.Dic(gameObject, out instafinder);

            instafound = true;
            
            InstaFinderUtils.Set(ref CmpPageDot_Transform, "CmpPageDot_Transform", instafinder);
            InstaFinderUtils.Set(ref pageIcon_Transform, "pageIcon_Transform", instafinder);
            InstaFinderUtils.Set(ref pageIcon_UISprite, "pageIcon_UISprite", instafinder);
            InstaFinderUtils.Set(ref CmpPageDot_UIWidget, "CmpPageDot_UIWidget", instafinder);
            UIWidget[] uiWidgets = CmpPageDot_Transform.GetComponentsInChildren<UIWidget>();
            uiWidgets.Foreach((UIWidget w) =>
                {
                    _initialDepths.Add(w, w.depth);
                });

        }
        #endregion

        #region TinyCmp Code
        /// <summary>
        /// Colours are applied after the lookup because SetSelected writes to pageIcon_UISprite,
        /// which Instafind fills.
        /// </summary>
        public static CmpPageDot Spawn(UnityEngine.Transform parent, Color selected, Color notSelected)
        {
            CmpPageDot cmp = TinyCmp.ObjFromPrefab<CmpPageDot>(ref prefab, CMP_NAME, parent) as CmpPageDot;
            
            if(!cmp.instafound)
            {
                cmp.Instafind();   
            }

            cmp.selected = selected;
            cmp.notSelected = notSelected;
            cmp.SetSelected(false);
            
            return cmp;
        }

        /// <summary>
        /// Stores the state and applies the matching colour; a later change to selected or
        /// notSelected has no effect until this is called again.
        /// </summary>
        public void SetSelected(bool status)
        {
            isSelected = status;
            pageIcon_UISprite.color = isSelected ? selected : notSelected;
        }
        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CmpPageDot.CMP_NAME);
        }

        /// <summary>
        /// Set by Spawn, but public, so callers can also change them directly.
        /// </summary>
        public Color selected;
        public Color notSelected;
        public bool isSelected;

        #endregion
    }
}
