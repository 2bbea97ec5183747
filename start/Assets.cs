// The host's asset data: the parts of prefabs that the game finds by name and that no finder
// field tells of (the engine stand-in builds the rest of each placeholder prefab).
using PRIDALIN.ArenaStars;
using Spine.Unity;
using UnityEngine;

namespace ArenaStarsStart {
    public static class Assets {
        public static void Register() {
            Resources.prefabClasses["Team"] = typeof(InnerScreenTeam);
            Resources.prefabClasses["Home"] = typeof(InnerScreenHome);
            Resources.prefabClasses["Store"] = typeof(InnerScreenStore);
            // The inner screens' grid scrolls inside the main screen's scroll view.
            Resources.prefabParts["ScreenMain"] = root => Nest(root, "InnerScreenGrid", "InnerScreens");
            // The store's sections scroll up and down in its content scroll view.
            Resources.prefabParts["Store"] = root => {
                Nest(root, "ContentGrid", "ContentScroll");
                root.transform.Find("ContentScroll").GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
            };
            // A daily deal shows one reward container, and its price only while it is for sale.
            Resources.prefabParts["CmpIAPDailyItem"] = root => {
                foreach (string part in new[] { "Cost", "BGPrice", "CurrencyIcon" }) Nest(root, part, "CostContainer");
                Nest(root, "Icon", "CurrencyContainer");
                Nest(root, "ChestIcon", "ChestContainer");
                Nest(root, "TeamFighterSprite", "CardContainer");
                Nest(root, "TeamFighterBorder", "CardContainer");
                Nest(root, "LockIcon", "LockedContainer");
                Nest(root, "LockedLabel", "LockedContainer");
            };
            // Home's open-all button and cost show with its bar; the play button and its label sit
            // in the play container the search hides.
            Resources.prefabParts["Home"] = root => {
                Nest(root, "PlayButton", "PlayContainer");
                Nest(root, "PlayButtonLabel", "PlayContainer");
                foreach (string part in new[] { "SpeedButton", "SpeedCostLabel" }) Nest(root, part, "SpeedUpButton");
                foreach (string part in new[] { "SpeedUpButton", "SpeedDescriptionLabel", "SpeedButtonOn", "SpeedButtonOnInner" }) Nest(root, part, "SpeedUpContainer");
            };
            // A chest slot's chest parts hide with their containers.
            Resources.prefabParts["CmpChestSlot"] = root => {
                Nest(root, "CostLabel", "CostContainer");
                foreach (string part in new[] { "ChestIcon", "TimeLabel", "CostContainer" }) Nest(root, part, "ChestContainer");
            };
            // The chest info's buy button and its parts hide with the button's container.
            Resources.prefabParts["PopupChestInfo"] = root => {
                foreach (string part in new[] { "BuyButton", "BuyButtonCostContainer", "CurrencyIcon", "CostLabel", "OpenLabel", "BuyButtonOuter", "BuyButtonInner", "OpenNow" }) Nest(root, part, "BuyButtonContainer");
            };
            // A skin tile shows its check mark when owned, its price when not.
            Resources.prefabParts["CmpIAPSkin"] = root => {
                Nest(root, "OwnedCheckmark", "OwnedContainer");
                foreach (string part in new[] { "BGPrice", "CurrencyIcon", "Cost" }) Nest(root, part, "CurrencyContainer");
            };
            // The options popup's Google Play switch shows its On or Off side.
            Resources.prefabParts["PopupOptions"] = root => {
                Nest(root, "GooglePlayButtonOnInner", "GooglePlayButtonOn");
                Nest(root, "GooglePlayButtonOffInner", "GooglePlayButtonOff");
            };
            // The skin popup's Equip and Buy buttons show and hide with their containers.
            Resources.prefabParts["PopupSkinInfo"] = root => {
                foreach (string part in new[] { "EquipButton", "EquipButtonLabelContainer", "EquipButtonLabel", "EquipButtonOuter", "EquipButtonInner" }) Nest(root, part, "EquipButtonContainer");
                foreach (string part in new[] { "BuyButton", "BuyButtonCostContainer", "CurrencyIcon", "CostLabel", "OpenLabel", "BuyButtonOuter", "BuyButtonInner" }) Nest(root, part, "BuyButtonContainer");
            };
            // A roster slot's or portrait's upgrade button shows with its upgrade container.
            Resources.prefabParts["CmpUnitRosterSlot"] = Resources.prefabParts["CmpUnitRosterPortrait"] = root => {
                foreach (string part in new[] { "Arrow", "ArrowInner", "upgradeButton", "upgradeLabel", "UpgradeBlack", "upgradeBacking" }) {
                    if (root.transform.Find(part) != null) Nest(root, part, "upgradeContainer");
                }
            };
            // A dialogue's button label hides with its button.
            Resources.prefabParts["PopupDialogue"] = root => Nest(root, "okButtonLabel", "okButton");
            Resources.prefabParts["ManagementArena"] = root => {
                Child(root, "ArenaContainer");
                Child(root, "CycleGrid").AddComponent<TinyCmpCycleGrid>();
                Child(root, "OldManagementArena");
                GameObject camera = Child(root, "ManagementArenaCamera");
                camera.AddComponent<Camera>();
                camera.AddComponent<CamBoundsFocus>();
            };
            // Each view of the quest card holds the parts named after it.
            Resources.prefabParts["CmpQuest"] = root => {
                foreach (string view in new[] { "NoReward", "InProgress", "QuestPrize", "PrizeCollected" }) {
                    foreach (Transform part in root.transform) {
                        if (part.name.StartsWith(view) && part.name != view + "Container") Nest(root, part.name, view + "Container");
                    }
                }
            };
            // A unit's skeleton is its Visual part's; its shadow is its Shadow part.
            Resources.prefabParts["UnitAvatar"] = Resources.prefabParts["EngineAvatar"] = root => {
                UnitAvatar unit = root.GetComponent<UnitAvatar>();
                unit.spineSkeleton = root.transform.Find("Visual").GetComponent<SkeletonAnimation>();
                unit.shadow = root.transform.Find("Shadow").gameObject;
            };
            // The ground that touches on the arena land on.
            Resources.prefabParts["Arena"] = root => Child(root, "Ground").AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(24f, 0f, 12f)) };
            Resources.prefabParts["SparklesParticles_Sys"] = root => root.AddComponent<ParticleSystemRenderer>().gameObject.AddComponent<ParticleSystem>();
        }

        static void Nest(GameObject root, string child, string parent) {
            root.transform.Find(child).SetParent(root.transform.Find(parent), false);
        }

        static GameObject Child(GameObject parent, string name) {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
