/*
 * Screen class on UIBase whose lifecycle overrides only forward to the base implementations,
 * adding no behaviour of their own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.ArenaStars;

public class ScreenEvents : UIBase
{

    #region proto

    public void Awake() {
	
    }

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
        base.Cleanup();
    }

    public override void SetContent(object content = null)
    {
        base.SetContent(content);
    }

    #endregion

    #region TRANSITIONS

    /// <summary>
    /// Yielding null once suspends this coroutine for one frame, after which it ends with nothing
    /// else done.
    /// </summary>
    public override IEnumerator TransInCR()
    {
        yield return null;
    }

    /// <summary>
    /// Like the transition in, this ends after a single frame.
    /// </summary>
    public override IEnumerator TransOutCR()
    {
        yield return null;
    }

    #endregion

}
