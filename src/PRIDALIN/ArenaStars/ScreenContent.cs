/*
 * Plain data holders: a serializable record pairs reward data with a chest definition id, and a
 * content class groups an array of those records with a main-selection tab value and a completion
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIDALIN.ArenaStars {
    /// <summary>
    /// Serializable lets Unity's serializer store these public fields.
    /// </summary>
    [Serializable]
    public class OpenChestData {
        public RewardData   rewardData;
        public int          chestDefId;

        public OpenChestData(RewardData rd, int defId) {
            rewardData  = rd;
            chestDefId  = defId;
        }
    }

    public class ScreenChestUnlockContent {
        public OpenChestData[]              data;
        public eMainSelectionType   mainScreenTab;
        public Action               completeCallback;
    }  
}
