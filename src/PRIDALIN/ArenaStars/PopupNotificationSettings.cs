/*
 * Builds and runs a popup listing four notification-category toggle rows, with a dimmed backdrop
 * and a close button. Awake must run before Init, because Init uses the cached grid, its transform
 * and the dim button. Init spawns the rows into the option grid and wires both the dim and close
 * buttons to Close. The first Tick afterwards runs a one-time pass over the row transforms. The
 * transition coroutines fade the dim sprite and the main panel, and closing queues a PopupOptions
 * popup.
 */
namespace PRIDALIN.ArenaStars {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PopupNotificationSettings : UIBase {

        /// <summary>
        /// Set by Init and cleared by the first Tick that follows, so the per-row
        /// GoodOldDoubleToggle pass runs once per Init, one frame after the rows are spawned rather
        /// than during Init.
        /// </summary>
        private bool needsThatDoubleToggleMagic;

        /// <summary>
        /// These references are excluded from Unity serialization and from the inspector, so they
        /// are null until Awake fills them from the component cache.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D Dim_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D closeButton_BoxCollider2D;
        [NonSerialized]
        public PopupNotificationSettings PopupNotificationSettings_PopupNotificationSettings;
        [NonSerialized]
        public TinyButton Dim_TinyButton;
        [NonSerialized]
        public TinyButton closeButton_TinyButton;
        [NonSerialized]
        public TinyLabel InfoLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel titleLabel_TinyLabel;
        [NonSerialized]
        public Transform PopupNotificationSettings_Transform;
        [NonSerialized]
        public Transform Dim_Transform;
        [NonSerialized]
        public Transform Window_Transform;
        [NonSerialized]
        public Transform SettingsContainer_Transform;
        [NonSerialized]
        public Transform closeButton_Transform;
        [NonSerialized]
        public Transform closeButtonInner_Transform;
        [NonSerialized]
        public Transform exitIcon_Transform;
        [NonSerialized]
        public Transform InfoLabel_Transform;
        [NonSerialized]
        public Transform OptionContainer_Transform;
        [NonSerialized]
        public Transform OptionGrid_Transform;
        [NonSerialized]
        public Transform windowContainer_Transform;
        [NonSerialized]
        public Transform blackBacking_Transform;
        [NonSerialized]
        public Transform lightOutline_Transform;
        [NonSerialized]
        public Transform lightBacking_Transform;
        [NonSerialized]
        public Transform fillBacking_Transform;
        [NonSerialized]
        public Transform TitleContainer_Transform;
        [NonSerialized]
        public Transform upperBlackBacking_Transform;
        [NonSerialized]
        public Transform titleLabel_Transform;
        [NonSerialized]
        public UIGrid OptionGrid_UIGrid;
        [NonSerialized]
        public UILabel InfoLabel_UILabel;
        [NonSerialized]
        public UILabel titleLabel_UILabel;
        [NonSerialized]
        public UIPanel PopupNotificationSettings_UIPanel;
        [NonSerialized]
        public UIPanel OptionContainer_UIPanel;
        [NonSerialized]
        public UIScrollView OptionContainer_UIScrollView;
        [NonSerialized]
        public UISprite Dim_UISprite;
        [NonSerialized]
        public UISprite closeButton_UISprite;
        [NonSerialized]
        public UISprite closeButtonInner_UISprite;
        [NonSerialized]
        public UISprite exitIcon_UISprite;
        [NonSerialized]
        public UISprite blackBacking_UISprite;
        [NonSerialized]
        public UISprite lightBacking_UISprite;
        [NonSerialized]
        public UISprite fillBacking_UISprite;
        [NonSerialized]
        public UISprite upperBlackBacking_UISprite;

        /// <summary>
        /// Builds one name-keyed component dictionary from this game object, then fills each
        /// reference by its matching string key, so every field name must stay in step with its key
        /// string.
        /// </summary>
        public void Awake() {
            Dictionary<string, Component> cache;
            InstaFinderUtils.Dic(this.gameObject, out cache);
            InstaFinderUtils.Set(ref this.Dim_BoxCollider2D, "Dim_BoxCollider2D", cache);
            InstaFinderUtils.Set(ref this.closeButton_BoxCollider2D, "closeButton_BoxCollider2D", cache);
            InstaFinderUtils.Set(ref this.PopupNotificationSettings_PopupNotificationSettings, "PopupNotificationSettings_PopupNotificationSettings", cache);
            InstaFinderUtils.Set(ref this.Dim_TinyButton, "Dim_TinyButton", cache);
            InstaFinderUtils.Set(ref this.closeButton_TinyButton, "closeButton_TinyButton", cache);
            InstaFinderUtils.Set(ref this.InfoLabel_TinyLabel, "InfoLabel_TinyLabel", cache);
            InstaFinderUtils.Set(ref this.titleLabel_TinyLabel, "titleLabel_TinyLabel", cache);
            InstaFinderUtils.Set(ref this.PopupNotificationSettings_Transform, "PopupNotificationSettings_Transform", cache);
            InstaFinderUtils.Set(ref this.Dim_Transform, "Dim_Transform", cache);
            InstaFinderUtils.Set(ref this.Window_Transform, "Window_Transform", cache);
            InstaFinderUtils.Set(ref this.SettingsContainer_Transform, "SettingsContainer_Transform", cache);
            InstaFinderUtils.Set(ref this.closeButton_Transform, "closeButton_Transform", cache);
            InstaFinderUtils.Set(ref this.closeButtonInner_Transform, "closeButtonInner_Transform", cache);
            InstaFinderUtils.Set(ref this.exitIcon_Transform, "exitIcon_Transform", cache);
            InstaFinderUtils.Set(ref this.InfoLabel_Transform, "InfoLabel_Transform", cache);
            InstaFinderUtils.Set(ref this.OptionContainer_Transform, "OptionContainer_Transform", cache);
            InstaFinderUtils.Set(ref this.OptionGrid_Transform, "OptionGrid_Transform", cache);
            InstaFinderUtils.Set(ref this.windowContainer_Transform, "windowContainer_Transform", cache);
            InstaFinderUtils.Set(ref this.blackBacking_Transform, "blackBacking_Transform", cache);
            InstaFinderUtils.Set(ref this.lightOutline_Transform, "lightOutline_Transform", cache);
            InstaFinderUtils.Set(ref this.lightBacking_Transform, "lightBacking_Transform", cache);
            InstaFinderUtils.Set(ref this.fillBacking_Transform, "fillBacking_Transform", cache);
            InstaFinderUtils.Set(ref this.TitleContainer_Transform, "TitleContainer_Transform", cache);
            InstaFinderUtils.Set(ref this.upperBlackBacking_Transform, "upperBlackBacking_Transform", cache);
            InstaFinderUtils.Set(ref this.titleLabel_Transform, "titleLabel_Transform", cache);
            InstaFinderUtils.Set(ref this.OptionGrid_UIGrid, "OptionGrid_UIGrid", cache);
            InstaFinderUtils.Set(ref this.InfoLabel_UILabel, "InfoLabel_UILabel", cache);
            InstaFinderUtils.Set(ref this.titleLabel_UILabel, "titleLabel_UILabel", cache);
            InstaFinderUtils.Set(ref this.PopupNotificationSettings_UIPanel, "PopupNotificationSettings_UIPanel", cache);
            InstaFinderUtils.Set(ref this.OptionContainer_UIPanel, "OptionContainer_UIPanel", cache);
            InstaFinderUtils.Set(ref this.OptionContainer_UIScrollView, "OptionContainer_UIScrollView", cache);
            InstaFinderUtils.Set(ref this.Dim_UISprite, "Dim_UISprite", cache);
            InstaFinderUtils.Set(ref this.closeButton_UISprite, "closeButton_UISprite", cache);
            InstaFinderUtils.Set(ref this.closeButtonInner_UISprite, "closeButtonInner_UISprite", cache);
            InstaFinderUtils.Set(ref this.exitIcon_UISprite, "exitIcon_UISprite", cache);
            InstaFinderUtils.Set(ref this.blackBacking_UISprite, "blackBacking_UISprite", cache);
            InstaFinderUtils.Set(ref this.lightBacking_UISprite, "lightBacking_UISprite", cache);
            InstaFinderUtils.Set(ref this.fillBacking_UISprite, "fillBacking_UISprite", cache);
            InstaFinderUtils.Set(ref this.upperBlackBacking_UISprite, "upperBlackBacking_UISprite", cache);
        }

        #region UIBase
        /// <summary>
        /// Spawns the option rows and wires the close handlers. It relies on Awake having already
        /// filled OptionGrid_Transform, OptionGrid_UIGrid, Dim_TinyButton and
        /// closeButton_TinyButton.
        /// </summary>
        public override void Init() {
            base.Init();

            // Any rows left in the list from an earlier Init go through the same list cleanup that
            // Cleanup uses before new rows are spawned.
            TinyCmp.CleanupTinyCmpList(_toggleEntries);
            // The loop runs for iTag 1, 2, 3 and 4, so exactly four rows are made. For example,
            // iTag = 3 becomes (eTinyLocalNotifCategoryType)3. Enum value 0 and any value of 5 or
            // more never get a row.
            for (int iTag = 1; iTag < 5; ++iTag) {
                CmpToggleEntry entry = CmpToggleEntry.Spawn(this.OptionGrid_Transform);
                entry.SetContent((eTinyLocalNotifCategoryType)iTag);
                _toggleEntries.Add(entry);
            }
            // The grid is repositioned once, after all four rows exist, so it lays them out
            // together.
            this.OptionGrid_UIGrid.Reposition();

            this.Dim_TinyButton.clickCallback = this.Close;
            this.closeButton_TinyButton.clickCallback = this.Close;
            // The toggle pass is deferred to Tick instead of running here, right after spawning.
            this.needsThatDoubleToggleMagic = true;
        }

        /// <summary>
        /// Runs the pending per-row pass before the base Tick, then clears the flag so later frames
        /// skip the loop.
        /// </summary>
        public override void Tick(float dt) {
            if (this.needsThatDoubleToggleMagic) {
                for (int iToggle = 0; iToggle < _toggleEntries.Count; ++iToggle) {
                    // Each row is reached through its cached CmpToggleEntry_Transform, so every
                    // spawned entry must have that reference set.
                    _toggleEntries[iToggle].CmpToggleEntry_Transform.GoodOldDoubleToggle();
                }
                this.needsThatDoubleToggleMagic = false;
            }
            base.Tick(dt);
        }

        /// <summary>
        /// Releases the spawned rows before the base cleanup runs.
        /// </summary>
        public override void Cleanup() {
            TinyCmp.CleanupTinyCmpList(_toggleEntries);

            base.Cleanup();
        }

        /// <summary>
        /// Passes content straight to the base class; this popup keeps no content of its own.
        /// </summary>
        public override void SetContent(object content = null) {
            base.SetContent(content);
        }

        /// <summary>
        /// The dim fade is started as a separate coroutine, so it runs alongside the panel fade.
        /// Only the panel fade is awaited. The dim fades toward 0.75 and the panel toward 1.0, so
        /// the backdrop stays partly see-through.
        /// </summary>
        public override IEnumerator TransInCR() {
            base.StartCoroutine(FadeInCR(this.Dim_UISprite, 0.75f));
            yield return FadeInCR(this.PopupNotificationSettings_UIPanel, 1.0f);

            // Rewires the dim button after fade-in, because TransOutCR clears this callback.
            // Without this, the backdrop would not close the popup after it is shown again.
            this.Dim_TinyButton.clickCallback = this.Close;
        }

        /// <summary>
        /// The dim callback is cleared first, so a backdrop tap during the fade-out cannot call
        /// Close a second time. As with fade-in, only the panel fade is awaited while the dim fades
        /// alongside it.
        /// </summary>
        public override IEnumerator TransOutCR() {
            this.Dim_TinyButton.clickCallback = null;

            base.StartCoroutine(FadeOutCR(this.Dim_UISprite, 0.0f));
            yield return FadeOutCR(this.PopupNotificationSettings_UIPanel, 0.0f);
        }

        /// <summary>
        /// Once this popup has closed, a PopupOptions popup is queued through TinyUI.
        /// </summary>
        public override void OnClosed() {
            TinyUI.Queue<PopupOptions>();
        }
        #endregion

        /// <summary>
        /// Created with the instance, so the list already exists when Init first uses it. It holds
        /// the spawned rows that Init fills and that Cleanup and the first Tick walk over.
        /// </summary>
        private List<CmpToggleEntry> _toggleEntries = new List<CmpToggleEntry>();
    }
}
