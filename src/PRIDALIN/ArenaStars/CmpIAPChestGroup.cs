/*
 * Builds the store section that lists every in-app chest offer in a grid under a title bar. Spawn
 * creates the title bar and moves the grid down once per pooled instance. Init removes the
 * previous tiles, spawns one cmpIAPChest per chest definition in sortOrder, and repositions the
 * grid. Destroy returns the group to the pool.
 */
namespace PRIDALIN.ArenaStars
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class CmpIAPChestGroup : TinyCmp
    {
        private const string CMP_NAME = "CmpIAPChestGroup";
        
        static private GameObject prefab;
        
        [System.NonSerialized] public bool instafound;
        [System.NonSerialized] public Transform CmpIAPChestGroup_Transform;
        [System.NonSerialized] public Transform Grid_Transform;
        [System.NonSerialized] public UIGrid Grid_UIGrid;
        
        private void Instafind()
        {
            var g = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out g);
            
            instafound = true;
            InstaFinderUtils.Set(ref CmpIAPChestGroup_Transform      , "CmpIAPChestGroup_Transform"       , g);
            InstaFinderUtils.Set(ref Grid_Transform                  , "Grid_Transform"                   , g);
            InstaFinderUtils.Set(ref Grid_UIGrid                     , "Grid_UIGrid"                      , g);

            var widgs = CmpIAPChestGroup_Transform.GetComponentsInChildren<UIWidget>();
            widgs.Foreach(w => _initialDepths.Add(w, w.depth));
        }
        
        public static CmpIAPChestGroup Spawn(Transform parent)
        {
            var cmp = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpIAPChestGroup;
            if (!cmp.instafound)
            {
                cmp.Instafind();
                // The title bar is a child of this group and gets its text through a localization
                // key; the grid is lowered to local y -350 to leave room for it.
                cmp.topper = CmpIAPTopper.Spawn(cmp.transform, () => TinyLoc.GetText("ui_store_tab_chests"));

                cmp.Grid_Transform.SetLocalY(-350f);
            }
            return cmp;
        }

        public CmpIAPTopper topper;
        
        List<cmpIAPChest> _chestComponents = new List<cmpIAPChest>();

        /// <summary>
        /// Can be called again. The old tiles are cleaned up first, so repeated calls do not pile
        /// up duplicate tiles.
        /// </summary>
        public void Init()
        {
            TinyCmp.CleanupTinyCmpList(_chestComponents);
                
            // OrderBy is stable, so definitions with equal sortOrder keep the order they have in
            // the shop file.
            var orderedDefs = DefManager.shopDefsFile.chests.ToList().OrderBy(c => c.sortOrder).ToList();
            for (int i = 0; i < orderedDefs.Count; i++)
            {
                var def = orderedDefs[i];

                var cmp = cmpIAPChest.Spawn(Grid_Transform);
                cmp.SetContent(def);
                
                _chestComponents.Add(cmp);
            }

            // Runs after all tiles are added so the grid lays them out in a single pass.
            Grid_UIGrid.Reposition();
        }

        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
