using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// The screen and popup stack. Each UI is a prefab named after its class (under ScreensPath),
/// instantiated once under the UI root and reused. Show puts a UI on top of the stack (closing the
/// others first when asked), Queue shows it once no popup is up and no transition runs, and
/// closing takes it off the stack and hands the focus back to the UI below it.
/// </summary>
public static class TinyUI
{
	public const string ScreensPath = "UI";
	public const string InnerScreensPath = "UI/InnerScreens";

	class QueuedUI
	{
		public UIBase ui;
		public bool transition;
		public object request;
	}

	static TinyUISettings _settings;
	static Transform _root;
	static readonly List<UIBase> _stack = new List<UIBase>();
	static readonly List<UIBase> _overlays = new List<UIBase>();
	static readonly List<QueuedUI> _queue = new List<QueuedUI>();
	static readonly Dictionary<Type, UIBase> _instances = new Dictionary<Type, UIBase>();
	static readonly List<UIBase> _ticking = new List<UIBase>();
	static int _lastScreenWidth;
	static int _lastScreenHeight;
	static int _lastUiPressFrame = -10;

	public static Camera uiCamera;
	public static Transform uiOverlayT;
	public static Vector2 cachedSize;

	/// <summary>
	/// Raised after the device's screen size changed, before the shown UIs hear of it.
	/// </summary>
	public static event Action OnScreenResize;

	public static TinyUISettings CurrentSettings
	{
		get
		{
			if (_settings == null)
			{
				_settings = new TinyUISettings();
			}
			return _settings;
		}
	}

	public static TinyUICurves curves
	{
		get { return CurrentSettings.curves; }
	}

	public static Camera camera
	{
		get { return uiCamera; }
	}

	public static Transform root
	{
		get { return _root; }
	}

	/// <summary>
	/// Builds the UI root (scaled so one unit is one design pixel), its camera and the overlay
	/// layer. Calling it again starts over with an empty stack.
	/// </summary>
	public static void Init(TinyUISettings settings)
	{
		_settings = settings ?? new TinyUISettings();
		_stack.Clear();
		_overlays.Clear();
		_queue.Clear();
		_instances.Clear();

		GameObject rootObj = new GameObject("UIRoot");
		UnityEngine.Object.DontDestroyOnLoad(rootObj);
		_root = rootObj.transform;
		float scale = 2f / _settings.designHeight;
		_root.localScale = new Vector3(scale, scale, scale);

		GameObject camObj = new GameObject("UICamera");
		camObj.transform.SetParent(_root, false);
		uiCamera = camObj.AddComponent<Camera>();
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1f;

		GameObject overlayObj = new GameObject("Overlay");
		overlayObj.transform.SetParent(_root, false);
		uiOverlayT = overlayObj.transform;

		cachedSize = new Vector2(_settings.designWidth, _settings.designHeight);
		_lastScreenWidth = Screen.width;
		_lastScreenHeight = Screen.height;
	}

	static void EnsureInit()
	{
		if (_root == null)
		{
			Init(CurrentSettings);
		}
	}

	/// <summary>
	/// The UI instance of the class, loaded from its prefab the first time.
	/// </summary>
	static T GetInstance<T>() where T : UIBase
	{
		EnsureInit();
		UIBase ui;
		if (_instances.TryGetValue(typeof(T), out ui) && ui != null)
		{
			return (T)ui;
		}
		string name = typeof(T).Name;
		GameObject prefab = TinyRes.LoadRes<GameObject>(ScreensPath + "/" + name);
		if (prefab == null)
		{
			Debug.LogError("[TinyUI] No prefab for " + name);
			return null;
		}
		GameObject obj = UnityEngine.Object.Instantiate(prefab, _root);
		obj.name = name;
		obj.SetActive(false);
		T inst = obj.GetComponent<T>();
		if (inst == null)
		{
			Debug.LogError("[TinyUI] Prefab " + name + " holds no " + name);
			UnityEngine.Object.Destroy(obj);
			return null;
		}
		_instances[typeof(T)] = inst;
		return inst;
	}

	/// <summary>
	/// Shows the UI on top of the stack. With closeOthers the UIs under it are closed first (a
	/// new screen); otherwise it opens over them and takes the focus.
	/// </summary>
	public static T Show<T>(bool closeOthers = false, bool transition = true, object request = null) where T : UIBase
	{
		T ui = GetInstance<T>();
		if (ui == null)
		{
			return null;
		}
		RemoveFromQueue(ui);
		if (closeOthers)
		{
			for (int i = _stack.Count - 1; i >= 0; i--)
			{
				if (_stack[i] != ui)
				{
					Close(_stack[i]);
				}
			}
		}
		Open(ui, transition, request);
		return ui;
	}

	/// <summary>
	/// Shows the UI once no popup is showing and no transition runs, after those queued before it.
	/// </summary>
	public static T Queue<T>(bool transition = true, object request = null) where T : UIBase
	{
		T ui = GetInstance<T>();
		if (ui == null)
		{
			return null;
		}
		RemoveFromQueue(ui);
		_queue.Add(new QueuedUI { ui = ui, transition = transition, request = request });
		ShowQueued();
		return ui;
	}

	/// <summary>
	/// Adds a UI that stays above the stack for the whole run (the HUD); it is ticked every frame
	/// and never takes part in focus or escape handling.
	/// </summary>
	public static T AddOverlayUI<T>() where T : UIBase
	{
		T ui = GetInstance<T>();
		if (ui == null)
		{
			return null;
		}
		if (!_overlays.Contains(ui))
		{
			_overlays.Add(ui);
			ui.transform.SetParent(uiOverlayT, false);
			ui.gameObject.SetActive(true);
			ui.SetContent(null);
			ui.Init();
			ui.state = DisplayState.Focused;
		}
		return ui;
	}

	static void RemoveFromQueue(UIBase ui)
	{
		_queue.RemoveAll(q => q.ui == ui);
	}

	static void Open(UIBase ui, bool transition, object request)
	{
		UIBase below = Top();
		if (_stack.Contains(ui))
		{
			// Shown again while up (or on its way out): it moves to the top and starts over.
			_stack.Remove(ui);
			below = Top();
		}
		if (below != null && below != ui)
		{
			below.SetFocus(false);
		}
		_stack.Add(ui);
		ui.transform.SetAsLastSibling();
		ui.gameObject.SetActive(true);
		ui.hasFocus = false;
		ui.state = DisplayState.TransitioningIn;
		ui.SetContent(request);
		ui.Init();
		ui.SetFocus(true);
		MonoBehaviorUtility.StartCR(TransInCR(ui, transition));
	}

	static IEnumerator TransInCR(UIBase ui, bool transition)
	{
		if (transition)
		{
			yield return ui.TransInCR();
		}
		if (ui.state == DisplayState.TransitioningIn)
		{
			ui.state = ui.hasFocus ? DisplayState.Focused : DisplayState.Unfocused;
		}
	}

	/// <summary>
	/// Takes the UI out: it transitions out, is cleaned up and hidden, and the UI below gets the
	/// focus back. Closing a UI that is not shown, or already closing, does nothing.
	/// </summary>
	public static void Close(UIBase ui)
	{
		if (ui == null || !_stack.Contains(ui) || ui.state == DisplayState.TransitioningOut || ui.state == DisplayState.Hidden)
		{
			return;
		}
		ui.SetFocus(false);
		ui.state = DisplayState.TransitioningOut;
		MonoBehaviorUtility.StartCR(TransOutCR(ui));
	}

	static IEnumerator TransOutCR(UIBase ui)
	{
		yield return ui.TransOutCR();
		if (ui.state != DisplayState.TransitioningOut)
		{
			// Shown again while transitioning out.
			yield break;
		}
		ui.state = DisplayState.Hidden;
		ui.Cleanup();
		_stack.Remove(ui);
		ui.gameObject.SetActive(false);
		UIBase top = Top();
		if (top != null && top.state != DisplayState.TransitioningOut)
		{
			top.SetFocus(true);
		}
		ui.OnClosed();
	}

	static UIBase Top()
	{
		return _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
	}

	static void ShowQueued()
	{
		while (_queue.Count > 0 && !IsShowingPopup() && !TransitionInProgress())
		{
			QueuedUI next = _queue[0];
			_queue.RemoveAt(0);
			Open(next.ui, next.transition, next.request);
		}
	}

	public static bool IsOverlay(UIBase ui)
	{
		return _overlays.Contains(ui);
	}

	public static bool IsShowingUI<T>() where T : UIBase
	{
		for (int i = 0; i < _stack.Count; i++)
		{
			if (_stack[i] is T && _stack[i].state != DisplayState.Hidden)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsTopUI<T>() where T : UIBase
	{
		return Top() is T;
	}

	public static bool IsShowingPopup()
	{
		for (int i = 0; i < _stack.Count; i++)
		{
			if (_stack[i].IsPopup)
			{
				return true;
			}
		}
		return false;
	}

	public static bool TransitionInProgress()
	{
		for (int i = 0; i < _stack.Count; i++)
		{
			if (_stack[i].state == DisplayState.TransitioningIn || _stack[i].state == DisplayState.TransitioningOut)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ticks the overlays and every UI on the stack, shows what is queued when it can, closes the
	/// top UI on Escape when it allows that, and passes on a change of screen size.
	/// </summary>
	public static void Tick(float dt)
	{
		if (_root == null)
		{
			return;
		}
		if (Screen.width != _lastScreenWidth || Screen.height != _lastScreenHeight)
		{
			_lastScreenWidth = Screen.width;
			_lastScreenHeight = Screen.height;
			if (OnScreenResize != null)
			{
				OnScreenResize();
			}
			_ticking.Clear();
			_ticking.AddRange(_overlays);
			_ticking.AddRange(_stack);
			_ticking.RunFuncOnAll(ui => ui.OnScreenSizeChange());
		}

		_ticking.Clear();
		_ticking.AddRange(_overlays);
		_ticking.AddRange(_stack);
		for (int i = 0; i < _ticking.Count; i++)
		{
			UIBase ui = _ticking[i];
			if (ui != null && ui.state != DisplayState.Hidden)
			{
				ui.Tick(dt);
			}
		}

		UIBase top = Top();
		if (top != null && top.state == DisplayState.Focused && Input.GetKeyDown(KeyCode.Escape) && top.CanCloseWithEscape())
		{
			top.Close();
		}

		ShowQueued();
	}

	/// <summary>
	/// Redraws the labels that take their text from a localizer and tells every shown UI that the
	/// language changed.
	/// </summary>
	public static void LocalizationChanged(eTinyLocLanguage language)
	{
		if (_root != null)
		{
			UILabel[] labels = _root.GetComponentsInChildren<UILabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				if (labels[i].localizer != null)
				{
					labels[i].localizer = labels[i].localizer;
				}
			}
		}
		_ticking.Clear();
		_ticking.AddRange(_overlays);
		_ticking.AddRange(_stack);
		_ticking.RunFuncOnAll(ui => ui.LocalizationChanged(language));
	}

	#region Touches

	/// <summary>
	/// Called by the UI's buttons when a touch lands on them.
	/// </summary>
	public static void RegisterUiPress()
	{
		_lastUiPressFrame = Time.frameCount;
	}

	/// <summary>
	/// True when the current touch landed on a UI element (this frame or the one before), so the
	/// world below it should ignore it.
	/// </summary>
	public static bool DidClickUiElement()
	{
		return Time.frameCount - _lastUiPressFrame <= 1;
	}

	#endregion

	#region Positions

	/// <summary>
	/// The UI's size in UI units on this device.
	/// </summary>
	public static Vector2 ScreenSize
	{
		get { return new Vector2(CurrentSettings.Width, CurrentSettings.Height); }
	}

	public static Vector3 LocalMidRight()
	{
		return new Vector3(ScreenSize.x * 0.5f, 0f, 0f);
	}

	public static Vector3 LocalMidLeft()
	{
		return new Vector3(-ScreenSize.x * 0.5f, 0f, 0f);
	}

	public static Vector3 LocalMidBot()
	{
		return new Vector3(0f, -ScreenSize.y * 0.5f, 0f);
	}

	public static Vector3 MidRightWorld()
	{
		EnsureInit();
		return _root.TransformPoint(LocalMidRight());
	}

	/// <summary>
	/// Where a point of the 3D world shows on the UI, in the UI's world space.
	/// </summary>
	public static Vector3 WorldToUI(Vector3 worldPos)
	{
		EnsureInit();
		Camera worldCam = Camera.main;
		if (worldCam == null)
		{
			return worldPos;
		}
		Vector3 viewport = worldCam.WorldToViewportPoint(worldPos);
		Vector3 ui = uiCamera.ViewportToWorldPoint(viewport);
		ui.z = 0f;
		return ui;
	}

	/// <summary>
	/// Stretches the widget over the whole screen.
	/// </summary>
	public static void SetMaxDimensions(UIWidget widget)
	{
		if (widget == null)
		{
			return;
		}
		Vector2 size = ScreenSize;
		widget.SetDimensions(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
	}

	#endregion
}
