/*
 * Row of numbered page buttons. SetContent hands any existing CmpPageNumber entries to cleanup,
 * spawns one per page, selects the default and lays out the grid. A click on a number comes back
 * through SelectionChanged as a zero-based index, which highlights only that entry and passes the
 * index to the caller's callback. Tick forces any page-number widget that is not visible to update
 * its visibility.
 */
using System.Collections.Generic;
using System;
using TinyCore;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class CmpPageDisplay : TinyCmp
    {
        const string CMP_NAME = "CmpPageDisplay";
        static GameObject prefab;

        #region Components
        [NonSerialized]
        public bool instafound;
        
        [NonSerialized]
        public Transform CmpPageDisplay_Transform;
        
        [NonSerialized]
        public Transform pageNumberGrid_Transform;
        
        [NonSerialized]
        public global::UIGrid pageNumberGrid_UIGrid;

        /// <summary>
        /// Besides the field lookup, this creates the page list that SetContent relies on, so an
        /// instance has to come from Spawn before SetContent is called.
        /// </summary>
        void Instafind()
        {
            System.Collections.Generic.Dictionary<string, UnityEngine.Component> instafinder = new System.Collections.Generic.Dictionary<string, UnityEngine.Component>();
            InstaFinderUtils.Dic(gameObject, out instafinder);

            instafound = true;
            
            InstaFinderUtils.Set(ref CmpPageDisplay_Transform, "CmpPageDisplay_Transform", instafinder);
            InstaFinderUtils.Set(ref pageNumberGrid_Transform, "pageNumberGrid_Transform", instafinder);
            InstaFinderUtils.Set(ref pageNumberGrid_UIGrid, "pageNumberGrid_UIGrid", instafinder);
            _pageNumbers = new List<CmpPageNumber>();
        }
        #endregion

        #region TinyCmp Code
        public static CmpPageDisplay Spawn(UnityEngine.Transform parent)
        {
            CmpPageDisplay cmp = TinyCmp.ObjFromPrefab<CmpPageDisplay>(ref prefab, CMP_NAME, parent) as CmpPageDisplay;
            if(!cmp.instafound)
            {
                cmp.Instafind();   
            }
            return cmp;
        }

        Action<int> _onPageChange;
        public List<CmpPageNumber> _pageNumbers;
        int _selection;

        /// <summary>
        /// Example: pages 3 gives labels 1 to 3, and clicking label 2 calls SelectionChanged(1).
        /// With pages 0 nothing is spawned, but pageChanged is still invoked with defaultSelection.
        /// </summary>
        public void SetContent(int pages, Action<int> pageChanged, int defaultSelection)
        {
            // Earlier entries go to CleanupTinyCmpList before the list drops its references to
            // them.
            TinyCmp.CleanupTinyCmpList(_pageNumbers);
            _pageNumbers.Clear();
            _onPageChange = pageChanged;

            for(int i = 0; i < pages; ++i)
            {
                var pageNumberCmp = CmpPageNumber.Spawn(pageNumberGrid_UIGrid.transform);
                pageNumberCmp.SetContent(i + 1, SelectionChanged);
                pageNumberCmp.transform.GoodOldDoubleToggle();
                _pageNumbers.Add(pageNumberCmp);
            }

            _selection = 0;
            SelectionChanged(defaultSelection);

            // Called after all entries exist so the grid positions the whole set at once.
            pageNumberGrid_UIGrid.Reposition();
        }

        public void Tick() 
        {
            for(int i = 0; i < _pageNumbers.Count; ++i)
            {
                var pageNumberCmp = _pageNumbers[i];
                pageNumberCmp.widgets
                    .RunFuncOnAll((x) => 
                        {
                            if(!x.isVisible)
                            {
                                x.UpdateVisibility(true, true);
                            }
                        });
            }   
        }

        /// <summary>
        /// An index outside 0 to pages-1 selects no entry but is still passed on; pageChanged must
        /// not be null, because it is invoked directly.
        /// </summary>
        public void SelectionChanged(int selected)
        {
            for(int i = 0; i < _pageNumbers.Count; ++i)
            {
                _pageNumbers[i].SetSelected(i == selected);
            }

            _onPageChange(selected);
        }

        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CmpPageDisplay.CMP_NAME);
            TinyCmp.CleanupTinyCmpList(_pageNumbers);
        }

        #endregion
    }
}
