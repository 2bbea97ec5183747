/*
 * Builds the gameplay settings popup and saves its changes when closed. Init makes one CmpSetting
 * row for each SettingsDef in DefManager.globalGameDefs.settings, ordered by sortOrder. A click on
 * the dim or close button runs SaveAndClose, which sends only the dirty rows to PlayerDataMediator
 * in one call and then closes. OnClosed then queues PopupOptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace PRIDALIN.ArenaStars
{
  public partial class PopupGameplaySettings : UIBase 
  {


    List<CmpSetting> _settingCmps = new List<CmpSetting>();


    public override void Init()
    {
      base.Init();

      // Cleanup calls this same helper on the list, and it runs here again before any new rows are
      // spawned.
      TinyCmp.CleanupTinyCmpList(_settingCmps);

      // The def list is copied before sorting, so the shared DefManager list keeps its own order.
      var orderedList = new List<SettingsDef>(DefManager.globalGameDefs.settings);

      // For example, sortOrder 3 against 1 gives 2, so the def with 1 comes first. List.Sort is
      // unstable, so defs with equal sortOrder may come out in either order.
      orderedList.Sort( (a,b) => a.sortOrder - b.sortOrder ); //Sorting by Asending order based on the sortOrder in the SettingsDef

      for( int i = 0; i < orderedList.Count; ++i )
      {
        var setting = CmpSetting.Spawn(OptionGrid_Transform);
        setting.SetContent(orderedList[i]);
        _settingCmps.Add(setting);
      }

      OptionGrid_UIGrid.Reposition();

      Dim_TinyButton.clickCallback = SaveAndClose;
      closeButton_TinyButton.clickCallback = SaveAndClose;

    }


    public void SaveAndClose()
    {
      var settingList = new List<SettingsInst>();
      for(int i = 0; i < _settingCmps.Count; ++i)
      {
        if( _settingCmps[i].isDirty )
        {
          settingList.Add(_settingCmps[i].GetSettingInstance());
        }
      }

      // When no row changed, PlayerDataMediator is not called at all.
      if( settingList.Count > 0 )
      {
        PlayerDataMediator.SetSettingValue( settingList );
      }

      Close(); 
    }

    public override void Tick(float dt)
    {
      base.Tick(dt);
    }


    public override void Cleanup()
    {
      TinyCmp.CleanupTinyCmpList(_settingCmps);
      base.Cleanup ();
    }


    public override void SetContent(object content = null)
    {
      base.SetContent (content);
    }


    public override IEnumerator TransInCR()
    {
      yield return null;
    }


    public override IEnumerator TransOutCR()
    {
      yield return null;
    }

    public override void OnClosed()
    {
      TinyUI.Queue<PopupOptions>(true);
    }

  }
}
