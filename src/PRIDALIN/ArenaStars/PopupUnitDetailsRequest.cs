/*
 * Plain data holder grouping a card, its definition, a scene prop, level-up callbacks and an
 * upgrade-button flag.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    public class PopupUnitDetailsRequest
    {
        public SceneProp sceneProp;
        public CardInst card;
        public CardDef cardDef;
        public Action onLevelUpCallback;
        public Action onLevelUpStart;
        public bool hideUpgradeButton;
    }
}
