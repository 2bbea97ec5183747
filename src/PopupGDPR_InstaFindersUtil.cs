/*
 * Holds typed references to the GDPR popup's child components and fills them in Awake from a
 * single lookup table. InstaFinderUtils.Dic builds a dictionary from names to Components for this
 * gameObject. Each Set call copies the entry whose key matches the field's own name into that
 * field. Fields and Set calls come in the same grouped order: BoxCollider2D, the popup type,
 * TinyButton, TinyLabel, Transform, then the UI widget types. Awake is where these fields get
 * their values, so code that reads them must run after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public partial class PopupGDPR : UIBase 
{


  /// <summary>
  /// Each of the six BoxCollider2D objects also has a TinyButton field below under the same object
  /// name: Dim, closeButton, CheckBoxButton, PolicyButton, TermsButton and AcceptButton.
  /// </summary>
  [NonSerialized]public BoxCollider2D Dim_BoxCollider2D ;
  [NonSerialized]public BoxCollider2D closeButton_BoxCollider2D ;
  /// <summary>
  /// CheckBoxButton has a collider, TinyButton, Transform and UISprite. CheckMark is a separate
  /// object with only a Transform and a UISprite.
  /// </summary>
  [NonSerialized]public BoxCollider2D CheckBoxButton_BoxCollider2D ;
  /// <summary>
  /// PolicyButton, TermsButton and AcceptButton share one layout. Each has a collider, TinyButton,
  /// Transform and UISprite on the button itself, plus Outer and Inner objects with a Transform and
  /// UISprite each. Each also has a label object with a Transform, TinyLabel and UILabel. The Terms
  /// label is spelled TermLabel.
  /// </summary>
  [NonSerialized]public BoxCollider2D PolicyButton_BoxCollider2D ;
  [NonSerialized]public BoxCollider2D TermsButton_BoxCollider2D ;
  [NonSerialized]public BoxCollider2D AcceptButton_BoxCollider2D ;

  /// <summary>
  /// This field is typed as PopupGDPR itself. It is read from the dictionary under its own key,
  /// like every other field, rather than taken from this instance.
  /// </summary>
  [NonSerialized]public PopupGDPR PopupGDPR_PopupGDPR ;
  /// <summary>
  /// Dim and closeButton use the same object names and component set as in PopupGameplaySettings,
  /// whose Init sets both buttons' clickCallback.
  /// </summary>
  [NonSerialized]public TinyButton Dim_TinyButton ;
  [NonSerialized]public TinyButton closeButton_TinyButton ;
  [NonSerialized]public TinyButton CheckBoxButton_TinyButton ;
  [NonSerialized]public TinyButton PolicyButton_TinyButton ;
  [NonSerialized]public TinyButton TermsButton_TinyButton ;
  [NonSerialized]public TinyButton AcceptButton_TinyButton ;
  /// <summary>
  /// Each of the six TinyLabel objects also has a UILabel field further down under the same object
  /// name.
  /// </summary>
  [NonSerialized]public TinyLabel TitleLabel_TinyLabel ;
  [NonSerialized]public TinyLabel AgreeLabel_TinyLabel ;
  [NonSerialized]public TinyLabel DescriptionLabel_TinyLabel ;
  [NonSerialized]public TinyLabel PolicyLabel_TinyLabel ;
  [NonSerialized]public TinyLabel TermLabel_TinyLabel ;
  [NonSerialized]public TinyLabel AcceptLabel_TinyLabel ;
  
  /// <summary>
  /// Every object named by any other field in this class also has a Transform field here. Some
  /// objects, such as InfoContainer and TitleContainer, have nothing but a Transform.
  /// </summary>
  [NonSerialized]public Transform PopupGDPR_Transform ;
  [NonSerialized]public Transform Dim_Transform ;
  /// <summary>
  /// GDPRInfoContainer is the only object with a UIWidget field, and that field is declared last.
  /// </summary>
  [NonSerialized]public Transform GDPRInfoContainer_Transform ;
  [NonSerialized]public Transform Backing_Transform ;
  /// <summary>
  /// ContainerBackingInnerLight and ContainerBackingInner, like Backing, each have only a Transform
  /// and a UISprite.
  /// </summary>
  [NonSerialized]public Transform ContainerBackingInnerLight_Transform ;
  [NonSerialized]public Transform ContainerBackingInner_Transform ;
  [NonSerialized]public Transform InfoContainer_Transform ;
  /// <summary>
  /// closeButton has a collider, TinyButton, Transform and UISprite. closeButtonInner and exitIcon
  /// have only a Transform and a UISprite, the same set as in PopupGameplaySettings.
  /// </summary>
  [NonSerialized]public Transform closeButton_Transform ;
  [NonSerialized]public Transform closeButtonInner_Transform ;
  [NonSerialized]public Transform exitIcon_Transform ;
  /// <summary>
  /// Of the title objects, only TitleBacking has a sprite and only TitleLabel has label components.
  /// </summary>
  [NonSerialized]public Transform TitleContainer_Transform ;
  [NonSerialized]public Transform TitleBacking_Transform ;
  [NonSerialized]public Transform TitleLabel_Transform ;
  /// <summary>
  /// WhiteDetailLeft, WhiteDetailRight and the four Star objects each have only a Transform and a
  /// UISprite.
  /// </summary>
  [NonSerialized]public Transform WhiteDetailLeft_Transform ;
  [NonSerialized]public Transform WhiteDetailRight_Transform ;
  [NonSerialized]public Transform StarLeft_Transform ;
  [NonSerialized]public Transform StarLeftTop_Transform ;
  [NonSerialized]public Transform CheckBoxButton_Transform ;
  [NonSerialized]public Transform CheckMark_Transform ;
  [NonSerialized]public Transform StarRight_Transform ;
  [NonSerialized]public Transform StarRightTop_Transform ;
  [NonSerialized]public Transform AgreeLabel_Transform ;
  [NonSerialized]public Transform DescriptionLabel_Transform ;
  [NonSerialized]public Transform PolicyButton_Transform ;
  [NonSerialized]public Transform PolicyButtonOuter_Transform ;
  [NonSerialized]public Transform PolicyButtonInner_Transform ;
  [NonSerialized]public Transform PolicyLabel_Transform ;
  [NonSerialized]public Transform TermsButton_Transform ;
  [NonSerialized]public Transform TermsButtonOuter_Transform ;
  [NonSerialized]public Transform TermsButtonInner_Transform ;
  [NonSerialized]public Transform TermLabel_Transform ;
  [NonSerialized]public Transform AcceptButton_Transform ;
  [NonSerialized]public Transform AcceptButtonOuter_Transform ;
  [NonSerialized]public Transform AcceptButtonInner_Transform ;
  [NonSerialized]public Transform AcceptLabel_Transform ;
  
  /// <summary>
  /// These UILabel fields pair one to one with the TinyLabel fields above, but each is looked up by
  /// its own key.
  /// </summary>
  [NonSerialized]public UILabel TitleLabel_UILabel ;
  [NonSerialized]public UILabel AgreeLabel_UILabel ;
  [NonSerialized]public UILabel DescriptionLabel_UILabel ;
  [NonSerialized]public UILabel PolicyLabel_UILabel ;
  [NonSerialized]public UILabel TermLabel_UILabel ;
  [NonSerialized]public UILabel AcceptLabel_UILabel ;
  [NonSerialized]public UIPanel PopupGDPR_UIPanel ;
  /// <summary>
  /// The sprites use the same object names as the Transforms above. The buttons' sprites come in
  /// base, Outer and Inner sets, and closeButton has a matching closeButtonInner.
  /// </summary>
  [NonSerialized]public UISprite Dim_UISprite ;
  [NonSerialized]public UISprite Backing_UISprite ;
  [NonSerialized]public UISprite ContainerBackingInnerLight_UISprite ;
  [NonSerialized]public UISprite ContainerBackingInner_UISprite ;
  [NonSerialized]public UISprite closeButton_UISprite ;
  [NonSerialized]public UISprite closeButtonInner_UISprite ;
  [NonSerialized]public UISprite exitIcon_UISprite ;
  [NonSerialized]public UISprite TitleBacking_UISprite ;
  [NonSerialized]public UISprite WhiteDetailLeft_UISprite ;
  [NonSerialized]public UISprite WhiteDetailRight_UISprite ;
  [NonSerialized]public UISprite StarLeft_UISprite ;
  [NonSerialized]public UISprite StarLeftTop_UISprite ;
  /// <summary>
  /// CheckBoxButton and CheckMark are separate sprites, so each can be changed without touching the
  /// other.
  /// </summary>
  [NonSerialized]public UISprite CheckBoxButton_UISprite ;
  [NonSerialized]public UISprite CheckMark_UISprite ;
  [NonSerialized]public UISprite StarRight_UISprite ;
  [NonSerialized]public UISprite StarRightTop_UISprite ;
  [NonSerialized]public UISprite PolicyButton_UISprite ;
  [NonSerialized]public UISprite PolicyButtonOuter_UISprite ;
  [NonSerialized]public UISprite PolicyButtonInner_UISprite ;
  [NonSerialized]public UISprite TermsButton_UISprite ;
  [NonSerialized]public UISprite TermsButtonOuter_UISprite ;
  [NonSerialized]public UISprite TermsButtonInner_UISprite ;
  [NonSerialized]public UISprite AcceptButton_UISprite ;
  [NonSerialized]public UISprite AcceptButtonOuter_UISprite ;
  [NonSerialized]public UISprite AcceptButtonInner_UISprite ;
  [NonSerialized]public UIWidget GDPRInfoContainer_UIWidget ;
  /// <summary>
  /// Runs as Unity's Awake message. It builds the dictionary once, and every Set call below reads
  /// from that same instance.
  /// </summary>
  public void Awake()
  {
    // This starts as null and is filled by Dic through the out parameter before any Set call reads
    // it.
    Dictionary<string , Component> compDic = null ;
    InstaFinderUtils.Dic(gameObject , out compDic) ;
  
    // The string argument, not the ref field's name, decides which entry is read. A field can be
    // renamed freely, but its string must keep matching a key in compDic. Every key here is the
    // object name, an underscore, then the component type.
    InstaFinderUtils.Set(ref Dim_BoxCollider2D , "Dim_BoxCollider2D" , compDic) ;
    InstaFinderUtils.Set(ref closeButton_BoxCollider2D , "closeButton_BoxCollider2D" , compDic) ;
    InstaFinderUtils.Set(ref CheckBoxButton_BoxCollider2D , "CheckBoxButton_BoxCollider2D" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButton_BoxCollider2D , "PolicyButton_BoxCollider2D" , compDic) ;
    InstaFinderUtils.Set(ref TermsButton_BoxCollider2D , "TermsButton_BoxCollider2D" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButton_BoxCollider2D , "AcceptButton_BoxCollider2D" , compDic) ;
  
    InstaFinderUtils.Set(ref PopupGDPR_PopupGDPR , "PopupGDPR_PopupGDPR" , compDic) ;
    InstaFinderUtils.Set(ref Dim_TinyButton , "Dim_TinyButton" , compDic) ;
    InstaFinderUtils.Set(ref closeButton_TinyButton , "closeButton_TinyButton" , compDic) ;
    InstaFinderUtils.Set(ref CheckBoxButton_TinyButton , "CheckBoxButton_TinyButton" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButton_TinyButton , "PolicyButton_TinyButton" , compDic) ;
    InstaFinderUtils.Set(ref TermsButton_TinyButton , "TermsButton_TinyButton" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButton_TinyButton , "AcceptButton_TinyButton" , compDic) ;
    // The label lookups use the object names TitleLabel, AgreeLabel, DescriptionLabel,
    // PolicyLabel, TermLabel and AcceptLabel, and the same six names come back for the UILabel
    // keys.
    InstaFinderUtils.Set(ref TitleLabel_TinyLabel , "TitleLabel_TinyLabel" , compDic) ;
    InstaFinderUtils.Set(ref AgreeLabel_TinyLabel , "AgreeLabel_TinyLabel" , compDic) ;
    InstaFinderUtils.Set(ref DescriptionLabel_TinyLabel , "DescriptionLabel_TinyLabel" , compDic) ;
    InstaFinderUtils.Set(ref PolicyLabel_TinyLabel , "PolicyLabel_TinyLabel" , compDic) ;
    InstaFinderUtils.Set(ref TermLabel_TinyLabel , "TermLabel_TinyLabel" , compDic) ;
    InstaFinderUtils.Set(ref AcceptLabel_TinyLabel , "AcceptLabel_TinyLabel" , compDic) ;
    
    // The Transform keys follow, one per object, in the same order as the Transform field
    // declarations.
    InstaFinderUtils.Set(ref PopupGDPR_Transform , "PopupGDPR_Transform" , compDic) ;
    InstaFinderUtils.Set(ref Dim_Transform , "Dim_Transform" , compDic) ;
    InstaFinderUtils.Set(ref GDPRInfoContainer_Transform , "GDPRInfoContainer_Transform" , compDic) ;
    InstaFinderUtils.Set(ref Backing_Transform , "Backing_Transform" , compDic) ;
    InstaFinderUtils.Set(ref ContainerBackingInnerLight_Transform , "ContainerBackingInnerLight_Transform" , compDic) ;
    InstaFinderUtils.Set(ref ContainerBackingInner_Transform , "ContainerBackingInner_Transform" , compDic) ;
    InstaFinderUtils.Set(ref InfoContainer_Transform , "InfoContainer_Transform" , compDic) ;
    InstaFinderUtils.Set(ref closeButton_Transform , "closeButton_Transform" , compDic) ;
    InstaFinderUtils.Set(ref closeButtonInner_Transform , "closeButtonInner_Transform" , compDic) ;
    InstaFinderUtils.Set(ref exitIcon_Transform , "exitIcon_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TitleContainer_Transform , "TitleContainer_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TitleBacking_Transform , "TitleBacking_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TitleLabel_Transform , "TitleLabel_Transform" , compDic) ;
    InstaFinderUtils.Set(ref WhiteDetailLeft_Transform , "WhiteDetailLeft_Transform" , compDic) ;
    InstaFinderUtils.Set(ref WhiteDetailRight_Transform , "WhiteDetailRight_Transform" , compDic) ;
    InstaFinderUtils.Set(ref StarLeft_Transform , "StarLeft_Transform" , compDic) ;
    InstaFinderUtils.Set(ref StarLeftTop_Transform , "StarLeftTop_Transform" , compDic) ;
    InstaFinderUtils.Set(ref CheckBoxButton_Transform , "CheckBoxButton_Transform" , compDic) ;
    InstaFinderUtils.Set(ref CheckMark_Transform , "CheckMark_Transform" , compDic) ;
    InstaFinderUtils.Set(ref StarRight_Transform , "StarRight_Transform" , compDic) ;
    InstaFinderUtils.Set(ref StarRightTop_Transform , "StarRightTop_Transform" , compDic) ;
    InstaFinderUtils.Set(ref AgreeLabel_Transform , "AgreeLabel_Transform" , compDic) ;
    InstaFinderUtils.Set(ref DescriptionLabel_Transform , "DescriptionLabel_Transform" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButton_Transform , "PolicyButton_Transform" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButtonOuter_Transform , "PolicyButtonOuter_Transform" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButtonInner_Transform , "PolicyButtonInner_Transform" , compDic) ;
    InstaFinderUtils.Set(ref PolicyLabel_Transform , "PolicyLabel_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TermsButton_Transform , "TermsButton_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TermsButtonOuter_Transform , "TermsButtonOuter_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TermsButtonInner_Transform , "TermsButtonInner_Transform" , compDic) ;
    InstaFinderUtils.Set(ref TermLabel_Transform , "TermLabel_Transform" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButton_Transform , "AcceptButton_Transform" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButtonOuter_Transform , "AcceptButtonOuter_Transform" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButtonInner_Transform , "AcceptButtonInner_Transform" , compDic) ;
    InstaFinderUtils.Set(ref AcceptLabel_Transform , "AcceptLabel_Transform" , compDic) ;
    
    // The widget types come last and mirror the declaration order.
    InstaFinderUtils.Set(ref TitleLabel_UILabel , "TitleLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref AgreeLabel_UILabel , "AgreeLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref DescriptionLabel_UILabel , "DescriptionLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref PolicyLabel_UILabel , "PolicyLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref TermLabel_UILabel , "TermLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref AcceptLabel_UILabel , "AcceptLabel_UILabel" , compDic) ;
    InstaFinderUtils.Set(ref PopupGDPR_UIPanel , "PopupGDPR_UIPanel" , compDic) ;
    InstaFinderUtils.Set(ref Dim_UISprite , "Dim_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref Backing_UISprite , "Backing_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref ContainerBackingInnerLight_UISprite , "ContainerBackingInnerLight_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref ContainerBackingInner_UISprite , "ContainerBackingInner_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref closeButton_UISprite , "closeButton_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref closeButtonInner_UISprite , "closeButtonInner_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref exitIcon_UISprite , "exitIcon_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref TitleBacking_UISprite , "TitleBacking_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref WhiteDetailLeft_UISprite , "WhiteDetailLeft_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref WhiteDetailRight_UISprite , "WhiteDetailRight_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref StarLeft_UISprite , "StarLeft_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref StarLeftTop_UISprite , "StarLeftTop_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref CheckBoxButton_UISprite , "CheckBoxButton_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref CheckMark_UISprite , "CheckMark_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref StarRight_UISprite , "StarRight_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref StarRightTop_UISprite , "StarRightTop_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButton_UISprite , "PolicyButton_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButtonOuter_UISprite , "PolicyButtonOuter_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref PolicyButtonInner_UISprite , "PolicyButtonInner_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref TermsButton_UISprite , "TermsButton_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref TermsButtonOuter_UISprite , "TermsButtonOuter_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref TermsButtonInner_UISprite , "TermsButtonInner_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButton_UISprite , "AcceptButton_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButtonOuter_UISprite , "AcceptButtonOuter_UISprite" , compDic) ;
    InstaFinderUtils.Set(ref AcceptButtonInner_UISprite , "AcceptButtonInner_UISprite" , compDic) ;
    // This is the last lookup. After it, every field declared above has had exactly one Set call.
    InstaFinderUtils.Set(ref GDPRInfoContainer_UIWidget , "GDPRInfoContainer_UIWidget" , compDic) ;

  }
}
