/*
 * Holds typed references to the settings popup's child components and fills them in Awake from a
 * single lookup table. InstaFinderUtils.Dic builds a dictionary from names to Components for this
 * gameObject. Each Set call then copies the entry whose key matches the field's name into that
 * field. Init, in the other part of this class, reads OptionGrid_Transform, OptionGrid_UIGrid,
 * Dim_TinyButton and closeButton_TinyButton. Awake is where those get their values, so it has to
 * run before Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace PRIDALIN.ArenaStars
{
  public partial class PopupGameplaySettings : UIBase 
  {


    /// <summary>
    /// [NonSerialized] keeps Unity from saving these fields or showing them in the Inspector. Their
    /// values come only from the lookups in Awake at runtime, not from anything stored with the
    /// object.
    /// </summary>
    [NonSerialized]public BoxCollider2D Dim_BoxCollider2D ;
    [NonSerialized]public BoxCollider2D closeButton_BoxCollider2D ;

    /// <summary>
    /// This field is typed as PopupGameplaySettings itself. It is read from the dictionary under
    /// its own key, like every other field here, rather than taken from this instance.
    /// </summary>
    [NonSerialized]public PopupGameplaySettings PopupGameplaySettings_PopupGameplaySettings ;
    /// <summary>
    /// Init sets the clickCallback of both this button and closeButton_TinyButton to SaveAndClose.
    /// Clicking either one therefore saves dirty settings and closes the popup.
    /// </summary>
    [NonSerialized]public TinyButton Dim_TinyButton ;
    [NonSerialized]public TinyButton closeButton_TinyButton ;
    /// <summary>
    /// titleLabel has this TinyLabel field and, further down, a UILabel field, each looked up by
    /// its own key.
    /// </summary>
    [NonSerialized]public TinyLabel titleLabel_TinyLabel ;
    
    [NonSerialized]public Transform PopupGameplaySettings_Transform ;
    [NonSerialized]public Transform Dim_Transform ;
    [NonSerialized]public Transform Window_Transform ;
    [NonSerialized]public Transform SettingsContainer_Transform ;
    [NonSerialized]public Transform closeButton_Transform ;
    [NonSerialized]public Transform closeButtonInner_Transform ;
    [NonSerialized]public Transform exitIcon_Transform ;
    [NonSerialized]public Transform OptionContainer_Transform ;
    /// <summary>
    /// Init passes this Transform to CmpSetting.Spawn for every settings row.
    /// </summary>
    [NonSerialized]public Transform OptionGrid_Transform ;
    [NonSerialized]public Transform windowContainer_Transform ;
    [NonSerialized]public Transform blackBacking_Transform ;
    [NonSerialized]public Transform lightOutline_Transform ;
    [NonSerialized]public Transform lightBacking_Transform ;
    [NonSerialized]public Transform fillBacking_Transform ;
    [NonSerialized]public Transform TitleContainer_Transform ;
    [NonSerialized]public Transform upperBlackBacking_Transform ;
    [NonSerialized]public Transform titleLabel_Transform ;
    
    /// <summary>
    /// Init calls Reposition on this grid once, after all rows have been spawned.
    /// </summary>
    [NonSerialized]public UIGrid OptionGrid_UIGrid ;
    [NonSerialized]public UILabel titleLabel_UILabel ;
    [NonSerialized]public UIPanel PopupGameplaySettings_UIPanel ;
    [NonSerialized]public UIPanel OptionContainer_UIPanel ;
    /// <summary>
    /// OptionContainer has a Transform, UIPanel and UIScrollView. OptionGrid, which takes the
    /// spawned rows, has only a Transform and this grid's UIGrid.
    /// </summary>
    [NonSerialized]public UIScrollView OptionContainer_UIScrollView ;
    [NonSerialized]public UISprite Dim_UISprite ;
    [NonSerialized]public UISprite closeButton_UISprite ;
    [NonSerialized]public UISprite closeButtonInner_UISprite ;
    [NonSerialized]public UISprite exitIcon_UISprite ;
    [NonSerialized]public UISprite blackBacking_UISprite ;
    [NonSerialized]public UISprite lightBacking_UISprite ;
    [NonSerialized]public UISprite fillBacking_UISprite ;
    [NonSerialized]public UISprite upperBlackBacking_UISprite ;
    /// <summary>
    /// Runs as Unity's Awake message. It builds the dictionary once, and every Set call below reads
    /// from that same instance.
    /// </summary>
    public void Awake()
    {
      // This starts as null and is filled by Dic through the out parameter before any Set call
      // reads it.
      Dictionary<string , Component> compDic = null ;
      InstaFinderUtils.Dic(gameObject , out compDic) ;
    
      // The string argument, not the ref field's name, decides which entry is read. A field can be
      // renamed freely, but its string must keep matching a key in compDic. Each key here is
      // spelled as the object name, an underscore, then the component type.
      InstaFinderUtils.Set(ref Dim_BoxCollider2D , "Dim_BoxCollider2D" , compDic) ;
      InstaFinderUtils.Set(ref closeButton_BoxCollider2D , "closeButton_BoxCollider2D" , compDic) ;
    
      InstaFinderUtils.Set(ref PopupGameplaySettings_PopupGameplaySettings , "PopupGameplaySettings_PopupGameplaySettings" , compDic) ;
      InstaFinderUtils.Set(ref Dim_TinyButton , "Dim_TinyButton" , compDic) ;
      InstaFinderUtils.Set(ref closeButton_TinyButton , "closeButton_TinyButton" , compDic) ;
      InstaFinderUtils.Set(ref titleLabel_TinyLabel , "titleLabel_TinyLabel" , compDic) ;
      
      InstaFinderUtils.Set(ref PopupGameplaySettings_Transform , "PopupGameplaySettings_Transform" , compDic) ;
      InstaFinderUtils.Set(ref Dim_Transform , "Dim_Transform" , compDic) ;
      InstaFinderUtils.Set(ref Window_Transform , "Window_Transform" , compDic) ;
      InstaFinderUtils.Set(ref SettingsContainer_Transform , "SettingsContainer_Transform" , compDic) ;
      InstaFinderUtils.Set(ref closeButton_Transform , "closeButton_Transform" , compDic) ;
      InstaFinderUtils.Set(ref closeButtonInner_Transform , "closeButtonInner_Transform" , compDic) ;
      InstaFinderUtils.Set(ref exitIcon_Transform , "exitIcon_Transform" , compDic) ;
      InstaFinderUtils.Set(ref OptionContainer_Transform , "OptionContainer_Transform" , compDic) ;
      InstaFinderUtils.Set(ref OptionGrid_Transform , "OptionGrid_Transform" , compDic) ;
      InstaFinderUtils.Set(ref windowContainer_Transform , "windowContainer_Transform" , compDic) ;
      InstaFinderUtils.Set(ref blackBacking_Transform , "blackBacking_Transform" , compDic) ;
      InstaFinderUtils.Set(ref lightOutline_Transform , "lightOutline_Transform" , compDic) ;
      InstaFinderUtils.Set(ref lightBacking_Transform , "lightBacking_Transform" , compDic) ;
      InstaFinderUtils.Set(ref fillBacking_Transform , "fillBacking_Transform" , compDic) ;
      InstaFinderUtils.Set(ref TitleContainer_Transform , "TitleContainer_Transform" , compDic) ;
      InstaFinderUtils.Set(ref upperBlackBacking_Transform , "upperBlackBacking_Transform" , compDic) ;
      InstaFinderUtils.Set(ref titleLabel_Transform , "titleLabel_Transform" , compDic) ;
      
      // The widget lookups come last, in the same order as their field declarations.
      InstaFinderUtils.Set(ref OptionGrid_UIGrid , "OptionGrid_UIGrid" , compDic) ;
      InstaFinderUtils.Set(ref titleLabel_UILabel , "titleLabel_UILabel" , compDic) ;
      InstaFinderUtils.Set(ref PopupGameplaySettings_UIPanel , "PopupGameplaySettings_UIPanel" , compDic) ;
      InstaFinderUtils.Set(ref OptionContainer_UIPanel , "OptionContainer_UIPanel" , compDic) ;
      InstaFinderUtils.Set(ref OptionContainer_UIScrollView , "OptionContainer_UIScrollView" , compDic) ;
      InstaFinderUtils.Set(ref Dim_UISprite , "Dim_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref closeButton_UISprite , "closeButton_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref closeButtonInner_UISprite , "closeButtonInner_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref exitIcon_UISprite , "exitIcon_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref blackBacking_UISprite , "blackBacking_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref lightBacking_UISprite , "lightBacking_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref fillBacking_UISprite , "fillBacking_UISprite" , compDic) ;
      InstaFinderUtils.Set(ref upperBlackBacking_UISprite , "upperBlackBacking_UISprite" , compDic) ;
  
    }
  }
}
