// Stand-in for NGUI's UICamera: delivers the stand-in device's taps to the touched object as NGUI's camera would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>A finger goes down on <paramref name="go"/> and comes up again: OnPress(true), OnPress(false), then OnClick, each sent to that object's components.</summary>
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go != null && go.activeInHierarchy)
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
