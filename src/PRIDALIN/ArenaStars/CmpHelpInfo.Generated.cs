/*
 * Builds the help panel from a shared prefab and links its Discord, Reddit and mail buttons to
 * handlers on PopupHelp. The flow is that Spawn creates or fetches the object and runs Instafind
 * once. Instafind fills every public reference from a name-keyed component dictionary and records
 * widget depths. SetContent is then needed to give the buttons their click callbacks, because
 * Instafind does not set them. Destroy hands the object back to pooling under the same name that
 * Spawn uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace PRIDALIN.ArenaStars {
    public class CmpHelpInfo : TinyCmp {
        const string CMP_NAME = "CmpHelpInfo";
        static GameObject prefab;
        [NonSerialized] public bool instafound = false;
        /// <summary>
        /// Colliders for the three buttons, set once by Instafind; none are changed in this class.
        /// </summary>
        [NonSerialized] public BoxCollider2D DiscordButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D RedditButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D MailButton_BoxCollider2D;
        /// <summary>
        /// These hold the click callbacks that SetContent assigns; until it runs, the buttons have
        /// no callbacks set by this class.
        /// </summary>
        [NonSerialized] public TinyButton DiscordButton_TinyButton;
        [NonSerialized] public TinyButton RedditButton_TinyButton;
        [NonSerialized] public TinyButton MailButton_TinyButton;
        /// <summary>
        /// Label components for the three button captions, the title and the help text, found by
        /// name the same way as the fields above.
        /// </summary>
        [NonSerialized] public TinyLabel DiscordButtonLabel_TinyLabel;
        [NonSerialized] public TinyLabel RedditButtonLabel_TinyLabel;
        [NonSerialized] public TinyLabel MailButtonLabel_TinyLabel;
        [NonSerialized] public TinyLabel TitleLabel_TinyLabel;
        [NonSerialized] public TinyLabel HelpLabel_TinyLabel;
        /// <summary>
        /// The root transform is the one Instafind searches for UIWidgets to record their depths.
        /// The other transforms mirror the panel's hierarchy and are only cached here.
        /// </summary>
        [NonSerialized] public Transform CmpHelpInfo_Transform;
        [NonSerialized] public Transform HelpBacking_Transform;
        [NonSerialized] public Transform DiscordButtonContainer_Transform;
        [NonSerialized] public Transform DiscordButtonLabel_Transform;
        [NonSerialized] public Transform DiscordIcon_Transform;
        [NonSerialized] public Transform DiscordButton_Transform;
        [NonSerialized] public Transform DiscordButtonOn_Transform;
        [NonSerialized] public Transform DiscordButtonOnInner_Transform;
        [NonSerialized] public Transform RedditButtonContainer_Transform;
        [NonSerialized] public Transform RedditButtonLabel_Transform;
        [NonSerialized] public Transform RedditIcon_Transform;
        [NonSerialized] public Transform RedditButton_Transform;
        [NonSerialized] public Transform RedditButtonOn_Transform;
        [NonSerialized] public Transform RedditButtonOnInner_Transform;
        [NonSerialized] public Transform MailButtonContainer_Transform;
        [NonSerialized] public Transform MailButtonSizeContainer_Transform;
        [NonSerialized] public Transform MailIcon_Transform;
        [NonSerialized] public Transform MailButtonLabel_Transform;
        [NonSerialized] public Transform MailButtonOn_Transform;
        [NonSerialized] public Transform MailButtonOnInner_Transform;
        [NonSerialized] public Transform MailButton_Transform;
        [NonSerialized] public Transform TitleLabel_Transform;
        [NonSerialized] public Transform HelpLabel_Transform;
        /// <summary>
        /// NGUI labels sit beside the TinyLabel wrappers of the same objects, under keys that
        /// differ only in their type suffix.
        /// </summary>
        [NonSerialized] public UILabel DiscordButtonLabel_UILabel;
        [NonSerialized] public UILabel RedditButtonLabel_UILabel;
        [NonSerialized] public UILabel MailButtonLabel_UILabel;
        [NonSerialized] public UILabel TitleLabel_UILabel;
        [NonSerialized] public UILabel HelpLabel_UILabel;
        /// <summary>
        /// Sprites for the backing, icons and button states. The mail container has a sprite, while
        /// the Discord and Reddit containers do not.
        /// </summary>
        [NonSerialized] public UISprite HelpBacking_UISprite;
        [NonSerialized] public UISprite DiscordIcon_UISprite;
        [NonSerialized] public UISprite DiscordButton_UISprite;
        [NonSerialized] public UISprite DiscordButtonOn_UISprite;
        [NonSerialized] public UISprite DiscordButtonOnInner_UISprite;
        [NonSerialized] public UISprite RedditIcon_UISprite;
        [NonSerialized] public UISprite RedditButton_UISprite;
        [NonSerialized] public UISprite RedditButtonOn_UISprite;
        [NonSerialized] public UISprite RedditButtonOnInner_UISprite;
        [NonSerialized] public UISprite MailButtonContainer_UISprite;
        [NonSerialized] public UISprite MailIcon_UISprite;
        [NonSerialized] public UISprite MailButtonOn_UISprite;
        [NonSerialized] public UISprite MailButtonOnInner_UISprite;
        [NonSerialized] public UISprite MailButton_UISprite;
        /// <summary>
        /// Builds the dictionary from this gameObject once, then fills each field from the key that
        /// spells its own name.
        /// </summary>
        void Instafind () {
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            // Set before the lookups, so Spawn's guard skips this method for this object from now
            // on.
            instafound = true;
            InstaFinderUtils.Set(ref DiscordButton_BoxCollider2D, "DiscordButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref RedditButton_BoxCollider2D, "RedditButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref MailButton_BoxCollider2D, "MailButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref DiscordButton_TinyButton, "DiscordButton_TinyButton", dic);
            InstaFinderUtils.Set(ref RedditButton_TinyButton, "RedditButton_TinyButton", dic);
            InstaFinderUtils.Set(ref MailButton_TinyButton, "MailButton_TinyButton", dic);
            InstaFinderUtils.Set(ref DiscordButtonLabel_TinyLabel, "DiscordButtonLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref RedditButtonLabel_TinyLabel, "RedditButtonLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref MailButtonLabel_TinyLabel, "MailButtonLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref HelpLabel_TinyLabel, "HelpLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref CmpHelpInfo_Transform, "CmpHelpInfo_Transform", dic);
            InstaFinderUtils.Set(ref HelpBacking_Transform, "HelpBacking_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButtonContainer_Transform, "DiscordButtonContainer_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButtonLabel_Transform, "DiscordButtonLabel_Transform", dic);
            InstaFinderUtils.Set(ref DiscordIcon_Transform, "DiscordIcon_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButton_Transform, "DiscordButton_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButtonOn_Transform, "DiscordButtonOn_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButtonOnInner_Transform, "DiscordButtonOnInner_Transform", dic);
            InstaFinderUtils.Set(ref RedditButtonContainer_Transform, "RedditButtonContainer_Transform", dic);
            InstaFinderUtils.Set(ref RedditButtonLabel_Transform, "RedditButtonLabel_Transform", dic);
            InstaFinderUtils.Set(ref RedditIcon_Transform, "RedditIcon_Transform", dic);
            InstaFinderUtils.Set(ref RedditButton_Transform, "RedditButton_Transform", dic);
            InstaFinderUtils.Set(ref RedditButtonOn_Transform, "RedditButtonOn_Transform", dic);
            InstaFinderUtils.Set(ref RedditButtonOnInner_Transform, "RedditButtonOnInner_Transform", dic);
            InstaFinderUtils.Set(ref MailButtonContainer_Transform, "MailButtonContainer_Transform", dic);
            InstaFinderUtils.Set(ref MailButtonSizeContainer_Transform, "MailButtonSizeContainer_Transform", dic);
            InstaFinderUtils.Set(ref MailIcon_Transform, "MailIcon_Transform", dic);
            InstaFinderUtils.Set(ref MailButtonLabel_Transform, "MailButtonLabel_Transform", dic);
            InstaFinderUtils.Set(ref MailButtonOn_Transform, "MailButtonOn_Transform", dic);
            InstaFinderUtils.Set(ref MailButtonOnInner_Transform, "MailButtonOnInner_Transform", dic);
            InstaFinderUtils.Set(ref MailButton_Transform, "MailButton_Transform", dic);
            InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", dic);
            InstaFinderUtils.Set(ref HelpLabel_Transform, "HelpLabel_Transform", dic);
            InstaFinderUtils.Set(ref DiscordButtonLabel_UILabel, "DiscordButtonLabel_UILabel", dic);
            InstaFinderUtils.Set(ref RedditButtonLabel_UILabel, "RedditButtonLabel_UILabel", dic);
            InstaFinderUtils.Set(ref MailButtonLabel_UILabel, "MailButtonLabel_UILabel", dic);
            InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
            InstaFinderUtils.Set(ref HelpLabel_UILabel, "HelpLabel_UILabel", dic);
            InstaFinderUtils.Set(ref HelpBacking_UISprite, "HelpBacking_UISprite", dic);
            InstaFinderUtils.Set(ref DiscordIcon_UISprite, "DiscordIcon_UISprite", dic);
            InstaFinderUtils.Set(ref DiscordButton_UISprite, "DiscordButton_UISprite", dic);
            InstaFinderUtils.Set(ref DiscordButtonOn_UISprite, "DiscordButtonOn_UISprite", dic);
            InstaFinderUtils.Set(ref DiscordButtonOnInner_UISprite, "DiscordButtonOnInner_UISprite", dic);
            InstaFinderUtils.Set(ref RedditIcon_UISprite, "RedditIcon_UISprite", dic);
            InstaFinderUtils.Set(ref RedditButton_UISprite, "RedditButton_UISprite", dic);
            InstaFinderUtils.Set(ref RedditButtonOn_UISprite, "RedditButtonOn_UISprite", dic);
            InstaFinderUtils.Set(ref RedditButtonOnInner_UISprite, "RedditButtonOnInner_UISprite", dic);
            InstaFinderUtils.Set(ref MailButtonContainer_UISprite, "MailButtonContainer_UISprite", dic);
            InstaFinderUtils.Set(ref MailIcon_UISprite, "MailIcon_UISprite", dic);
            InstaFinderUtils.Set(ref MailButtonOn_UISprite, "MailButtonOn_UISprite", dic);
            InstaFinderUtils.Set(ref MailButtonOnInner_UISprite, "MailButtonOnInner_UISprite", dic);
            InstaFinderUtils.Set(ref MailButton_UISprite, "MailButton_UISprite", dic);
            // Captures each UIWidget's depth under the root at setup time into the inherited
            // _initialDepths, keyed by the widget.
            UIWidget[] widgets = CmpHelpInfo_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach((w)=>{ _initialDepths.Add(w, w.depth); });
        }

        /// <summary>
        /// Like every component of this kind, it passes the static prefab by ref and runs Instafind
        /// only when instafound is still false. Callers should follow it with SetContent, because
        /// the button callbacks are not assigned here.
        /// </summary>
        public static CmpHelpInfo Spawn (Transform parent) {
            CmpHelpInfo cmp = TinyCmp.ObjFromPrefab<CmpHelpInfo>(ref prefab, CMP_NAME, parent) as CmpHelpInfo;
            if (!cmp.instafound) cmp.Instafind ();
            return cmp; 
        }

        /// <summary>
        /// Only the three button callbacks are assigned; the labels and sprites are left as the
        /// prefab holds them. Calling this again just reassigns the same handlers.
        /// </summary>
        public void SetContent() {
            
			// Each button is linked to a matching PopupHelp handler with no arguments, so the
			// panel itself keeps no state about which link was used.
			this.MailButton_TinyButton.clickCallback = PopupHelp.SupportEmail;
			this.RedditButton_TinyButton.clickCallback = PopupHelp.ClickedReddit;
			this.DiscordButton_TinyButton.clickCallback = PopupHelp.ClickedDiscord;	
		}
		
        

        /// <summary>
        /// The base cleanup runs before despawning, and the CMP_NAME passed here matches the one
        /// Spawn uses for ObjFromPrefab.
        /// </summary>
        public override void Destroy () {
            base.Destroy ();
            TinyObjectPooling.Despawn (this, CMP_NAME);
        }
    }    
}
