/*
 * Clickable page-number button used by CmpPageDisplay. On an instance's first Spawn, Instafind
 * fills its fields, the button click is wired to Clicked, the child widgets are cached, and the
 * instance is added once to the static currentPageNumbers list. SetContent gives it a one-based
 * number and a callback, and a click passes the number minus one, so the owner receives a
 * zero-based index. SetSelected only toggles the selector object.
 */
using TinyCore;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class CmpPageNumber : TinyCmp
    {
        const string CMP_NAME = "CmpPageNumber";
        static GameObject prefab;

        #region Components
        [NonSerialized]
        public bool instafound;
        
        [NonSerialized]
        public BoxCollider2D buttonBacking_BoxCollider2D;
        
        [NonSerialized]
        public TinyButton buttonBacking_TinyButton;
        
        [NonSerialized]
        public TinyLabel pageNumber_TinyLabel;
        
        [NonSerialized]
        public Transform CmpPageNumber_Transform;
        
        [NonSerialized]
        public Transform buttonBacking_Transform;
        
        [NonSerialized]
        public Transform border_Transform;
        
        [NonSerialized]
        public Transform pageNumber_Transform;
        
        [NonSerialized]
        public Transform selector_Transform;
        
        [NonSerialized]
        public Transform selectedButtonBacking_Transform;
        
        [NonSerialized]
        public Transform selectedBorder_Transform;
        
        [NonSerialized]
        public global::UILabel pageNumber_UILabel;
        
        [NonSerialized]
        public global::UISprite buttonBacking_UISprite;
        
        [NonSerialized]
        public global::UISprite border_UISprite;
        
        [NonSerialized]
        public global::UISprite selector_UISprite;
        
        [NonSerialized]
        public global::UISprite selectedButtonBacking_UISprite;
        
        [NonSerialized]
        public global::UISprite selectedBorder_UISprite;
        
        void Instafind()
        {
            System.Collections.Generic.Dictionary<string, UnityEngine.Component> instafinder = new System.Collections.Generic.Dictionary<string, UnityEngine.Component>();
            InstaFinderUtils.Dic(gameObject, out instafinder);

            instafound = true;
            
            InstaFinderUtils.Set(ref buttonBacking_BoxCollider2D, "buttonBacking_BoxCollider2D", instafinder);
            InstaFinderUtils.Set(ref buttonBacking_TinyButton, "buttonBacking_TinyButton", instafinder);
            InstaFinderUtils.Set(ref pageNumber_TinyLabel, "pageNumber_TinyLabel", instafinder);
            InstaFinderUtils.Set(ref CmpPageNumber_Transform, "CmpPageNumber_Transform", instafinder);
            InstaFinderUtils.Set(ref buttonBacking_Transform, "buttonBacking_Transform", instafinder);
            InstaFinderUtils.Set(ref border_Transform, "border_Transform", instafinder);
            InstaFinderUtils.Set(ref pageNumber_Transform, "pageNumber_Transform", instafinder);
            InstaFinderUtils.Set(ref selector_Transform, "selector_Transform", instafinder);
            InstaFinderUtils.Set(ref selectedButtonBacking_Transform, "selectedButtonBacking_Transform", instafinder);
            InstaFinderUtils.Set(ref selectedBorder_Transform, "selectedBorder_Transform", instafinder);
            InstaFinderUtils.Set(ref pageNumber_UILabel, "pageNumber_UILabel", instafinder);
            InstaFinderUtils.Set(ref buttonBacking_UISprite, "buttonBacking_UISprite", instafinder);
            InstaFinderUtils.Set(ref border_UISprite, "border_UISprite", instafinder);
            InstaFinderUtils.Set(ref selector_UISprite, "selector_UISprite", instafinder);
            InstaFinderUtils.Set(ref selectedButtonBacking_UISprite, "selectedButtonBacking_UISprite", instafinder);
            InstaFinderUtils.Set(ref selectedBorder_UISprite, "selectedBorder_UISprite", instafinder);
        }
        #endregion

        #region TinyCmp Code
        
        /// <summary>
        /// Shared by every instance; Spawn adds each instance at most once, during its first
        /// lookup.
        /// </summary>
        public static List<CmpPageNumber> currentPageNumbers = new List<CmpPageNumber>();

        public static CmpPageNumber Spawn(UnityEngine.Transform parent)
        {
            CmpPageNumber cmp = TinyCmp.ObjFromPrefab<CmpPageNumber>(ref prefab, CMP_NAME, parent) as CmpPageNumber;
            
            // Everything in this block runs once per instance, so the click wiring, widget cache
            // and list entry are kept when the same instance is returned again.
            if(!cmp.instafound)
            {
                cmp.Instafind();

                cmp.buttonBacking_TinyButton.clickCallback = cmp.Clicked;
                // Cached for CmpPageDisplay.Tick, which updates visibility on these widgets;
                // GetComponentsInChildren also includes a UIWidget on this object itself.
                cmp.widgets = cmp.transform.GetComponentsInChildren<UIWidget>();
                // The Contains check keeps the same instance from being listed twice.
                if(!currentPageNumbers.Contains(cmp))
                {
                    currentPageNumbers.Add(cmp);
                }
            }
            
            return cmp;
        }
        
        /// <summary>
        /// pageNumber is one-based and shown as it is; onSelected replaces any earlier callback.
        /// </summary>
        public void SetContent(int pageNumber, Action<int> onSelected)
        {
            pageNumber_UILabel.text = pageNumber.ToString();
            this.pageNumber = pageNumber;
            this.onSelected = onSelected;
        }

        public void SetSelected(bool selected)
        {
            selector_Transform.SetActive(selected);
        }

        /// <summary>
        /// Example: the button labelled 3 calls onSelected with 2.
        /// </summary>
        public void Clicked()
        {
            onSelected.SafeInvoke(pageNumber - 1);
        }

        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CmpPageNumber.CMP_NAME);
        }

        /// <summary>
        /// Set by SetContent; Clicked reads both, so SetContent has to run before the first click.
        /// </summary>
        public int pageNumber;
        public Action<int> onSelected;
        public UIWidget[] widgets;

        #endregion
    }
}
