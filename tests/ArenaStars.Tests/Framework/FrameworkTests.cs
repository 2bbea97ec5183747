/*
 * Exercises the UI framework under the game screens, using small screen, popup and pooled
 * component classes declared here. TinyUI shows, queues and closes them while the tests step
 * PlayerLoop frames. InstaFinderUtils wires fields from a component dictionary, TinyLoc supplies
 * texts, and TinyApiServer sends requests to a local HttpListener. All tests sit in the
 * "PlayerLoop" collection and most begin with PlayerLoop.Reset, because the frame loop and the UI
 * stack are shared statics.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A screen whose Awake wires play_TinyButton from its object's component dictionary, using the
/// ObjectName_TypeName key that the finder test shows.
/// </summary>
public class ScreenFwA : UIBase
{
	[NonSerialized] public TinyButton play_TinyButton;

	void Awake()
	{
		Dictionary<string, Component> dic;
		gameObject.Dic(out dic);
		InstaFinderUtils.Set(ref play_TinyButton, "play_TinyButton", dic);
	}
}
public class ScreenFwB : UIBase { }
/// <summary>
/// Counts OnClosed calls in a static, so a test can see that closing the popup reached it; the test
/// resets the count first.
/// </summary>
public class PopupFwA : UIBase
{
	public static int closed;
	public override void OnClosed() { closed++; }
}
public class PopupFwB : UIBase { }

/// <summary>
/// A pooled component: Spawn builds it from a prefab cached in the static field. Destroy hands it
/// back to the pool under the same name, so the next Spawn can reuse it.
/// </summary>
public class CmpFwItem : TinyCmp
{
	const string CMP_NAME = "CmpFwItem";
	static GameObject prefab;

	public static CmpFwItem Spawn(Transform parent)
	{
		return ObjFromPrefab<CmpFwItem>(ref prefab, CMP_NAME, parent);
	}

	public override void Destroy()
	{
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
}

namespace ArenaStars.Tests.Framework
{
	[Collection("PlayerLoop")]
	public class FrameworkTests
	{
		/// <summary>
		/// Each frame runs PlayerLoop once and then ticks TinyUI by that frame's delta time. The
		/// tests step three frames after each UI change so it can settle.
		/// </summary>
		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				PlayerLoop.Frame();
				TinyUI.Tick(Time.deltaTime);
			}
		}

		// Show puts a UI on top, a popup takes the focus (and the touches) from the screen under it,
		// a queued popup waits for the popup on top to close, and a screen shown with closeOthers
		// closes them all.
		[Fact]
		public void ScreenStackShowsQueuesAndCloses()
		{
			PlayerLoop.Reset();
			TinyUI.Init(new TinyUISettings());
			PopupFwA.closed = 0;
			// The third argument becomes the screen's content.
			ScreenFwA screen = TinyUI.Show<ScreenFwA>(true, true, "start");
			Frames(3);
			Assert.True(TinyUI.IsTopUI<ScreenFwA>());
			Assert.Equal("start", screen.content);
			Assert.Equal(UIBase.State.Active, screen.state);

			int clicks = 0;
			screen.play_TinyButton.clickCallback = () => clicks++;
			PopupFwA popup = TinyUI.Show<PopupFwA>();
			// PopupFwB is queued rather than shown, so it waits until PopupFwA closes.
			TinyUI.Queue<PopupFwB>(true, 5);
			Frames(3);
			Assert.True(TinyUI.IsShowingPopup());
			Assert.False(screen.hasFocus);
			Assert.False(TinyUI.IsShowingUI<PopupFwB>());
			// The popup holds the focus, so a tap on the screen's button below it never reaches
			// the callback.
			UICamera.Tap(screen.play_TinyButton.gameObject);
			Assert.Equal(0, clicks);

			popup.Close();
			Frames(3);
			Assert.Equal(1, PopupFwA.closed);
			Assert.False(popup.gameObject.activeSelf);
			Assert.True(TinyUI.IsTopUI<PopupFwB>());
			// Closing the queued popup as well returns focus to the screen, and the next tap
			// counts.
			TinyUI.Show<PopupFwB>().Close();
			Frames(3);
			Assert.True(screen.hasFocus);
			UICamera.Tap(screen.play_TinyButton.gameObject);
			Assert.Equal(1, clicks);

			TinyUI.Show<ScreenFwB>(true);
			Frames(3);
			Assert.True(TinyUI.IsTopUI<ScreenFwB>());
			Assert.False(TinyUI.IsShowingUI<ScreenFwA>());
			Assert.False(TinyUI.IsShowingPopup());
			Assert.False(TinyUI.TransitionInProgress());
		}

		// Every component under an object is found as ObjectName_TypeName (base types too), the
		// root by its name without "(Clone)"; a key the object lacks leaves the field alone.
		[Fact]
		public void FinderKeysNameObjectAndType()
		{
			PlayerLoop.Reset();
			var root = new GameObject("CmpFwRoot(Clone)");
			var child = new GameObject("title");
			child.transform.SetParent(root.transform, false);
			UILabel label = child.AddComponent<UILabel>();
			child.SetActive(false);

			Dictionary<string, Component> dic;
			// Dic keys every component under the root, including those on the inactive child.
			root.Dic(out dic);
			Assert.Same(root.transform, dic["CmpFwRoot_Transform"]);
			Assert.Same(label, dic["title_UILabel"]);
			Assert.Same(label, dic["title_UIWidget"]);

			UISprite sprite = null;
			UILabel found = null;
			InstaFinderUtils.Set(ref found, "title_UILabel", dic);
			InstaFinderUtils.Set(ref sprite, "title_UISprite", dic);
			Assert.Same(label, found);
			Assert.Null(sprite);
		}

		// Tokens are filled in, a missing key shows as #key#, and a language with no texts of its
		// own falls back to English.
		[Fact]
		public void TextSubstitutionAndMissingKey()
		{
			TinyLoc.LoadLanguage(eTinyLocLanguage.English, false);
			Assert.Equal("Level 7", TinyLoc.GetText("generic_level", new TinyLocSubStringToken("{LEVEL}", "7")));
			Assert.Equal("#no_such_key#", TinyLoc.GetText("no_such_key"));

			// currentLanguage reports French while the text still comes from English.
			TinyLoc.LoadLanguage(eTinyLocLanguage.French, false);
			Assert.Equal(eTinyLocLanguage.French, TinyLoc.currentLanguage);
			Assert.Equal("OK", TinyLoc.GetText("ui_common_ok"));
			// The language is set back to English because TinyLoc's state outlives this test.
			TinyLoc.LoadLanguage(eTinyLocLanguage.English, false);
		}

		// Components returned to the pool by CleanupTinyCmpList come back on the next spawn.
		[Fact]
		public void PooledComponentsAreReusedAfterCleanup()
		{
			PlayerLoop.Reset();
			var parent = new GameObject("list").transform;
			var list = new List<CmpFwItem> { CmpFwItem.Spawn(parent), CmpFwItem.Spawn(parent) };
			Assert.NotSame(list[0], list[1]);
			var first = new List<CmpFwItem>(list);

			// Cleanup empties the list and leaves the old objects inactive in the pool.
			TinyCmp.CleanupTinyCmpList(list);
			Assert.Empty(list);
			Assert.False(first[0].gameObject.activeSelf);

			// The next spawn takes one of the pooled objects, active again and attached to the
			// given parent.
			CmpFwItem again = CmpFwItem.Spawn(parent);
			Assert.Contains(again, first);
			Assert.True(again.gameObject.activeSelf);
			Assert.Same(parent, again.transform.parent);
		}

		/// <summary>
		/// A no-op set of callbacks, since Initialize requires one.
		/// </summary>
		class Callbacks : ITinyApiServerCallbacks
		{
			public void VersionMismatchCallback(string version) { }
			public void ServerErrorCallback(SpecialCaseServerResponse specialResponse) { }
			public void InvalidSessionCallback() { }
			public void HighLoadCallback() { }
			public void InMaintenanceModeCallback() { }
			public void SetMaintenanceModeTime(int t) { }
			public void SetNewVersionTime(int t) { }
			public void Banned(int playerId) { }
		}

		// Requests go one at a time with rising ids; a request the server refuses calls its error
		// callback.
		[Fact]
		public void ApiRequestsGoOneAtATime()
		{
			PlayerLoop.Reset();
			// Derived from the process id, giving a port from 20000 to 39999; for example, process
			// id 12345 gives port 32345.
			int port = 20000 + Environment.ProcessId % 20000;
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			var ids = new List<int>();
			int inFlight = 0, maxInFlight = 0;
			// Serves requests one after another, recording each requestId and answering success
			// with a serverTime of 100.
			var serve = new Thread(() =>
			{
				try
				{
					while (listener.IsListening)
					{
						HttpListenerContext ctx = listener.GetContext();
						int now = Interlocked.Increment(ref inFlight);
						maxInFlight = Math.Max(maxInFlight, now);
						string body = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd();
						var req = JsonUtility.FromJson<BaseServerRequest>(body);
						// Locked because the test thread reads the list while this thread adds to
						// it.
						lock (ids) ids.Add(req.requestId);
						Thread.Sleep(50);
						byte[] answer = Encoding.UTF8.GetBytes("{\"success\":true,\"serverTime\":100}");
						// Decremented before the answer goes out, so a request sent after the
						// client reads this answer never finds the count still raised.
						Interlocked.Decrement(ref inFlight);
						ctx.Response.OutputStream.Write(answer, 0, answer.Length);
						ctx.Response.Close();
					}
				}
				catch (HttpListenerException) { }
				catch (ObjectDisposedException) { }
			});
			// As a background thread, it does not keep the test process alive.
			serve.IsBackground = true;
			serve.Start();
			try
			{
				TinyApiServer.Initialize("http://127.0.0.1:" + port, "1.0", new Callbacks());
				int done = 0;
				TinyApiServer.SendRequest("game/one", new BaseServerRequest(), json => done++);
				TinyApiServer.SendRequest("game/two", new BaseServerRequest(), json => done++);
				// RunUntil steps frames until both callbacks have run or ten seconds pass.
				Assert.True(PlayerLoop.RunUntil(() => done == 2, 10f));
				Assert.Equal(2, ids.Count);
				Assert.True(ids[0] < ids[1]);
				Assert.Equal(1, maxInFlight);

				// Re-initialized against port 1 on the loopback, where the connection is expected
				// to be refused, so the error callback receives a message.
				TinyApiServer.Initialize("http://127.0.0.1:1", "1.0", new Callbacks());
				string error = null;
				TinyApiServer.SendRequest("game/refused", new BaseServerRequest(), json => { }, e => error = e);
				Assert.True(PlayerLoop.RunUntil(() => error != null, 10f));
			}
			finally
			{
				// Stopping the listener in finally ends the serving thread even when an assert
				// fails.
				listener.Stop();
			}
		}
	}
}
