/*
 * Each lifecycle override here only calls its UIBase version, and each transition coroutine yields
 * null once and then ends.
 */
using System.Collections;
using System.Collections.Generic;



public partial class PopupGDPR : UIBase 
{



  public override void Init()
  {
    base.Init();
  }


  public override void Tick(float dt)
  {
    base.Tick(dt);
  }


  public override void Cleanup()
  {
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
}
