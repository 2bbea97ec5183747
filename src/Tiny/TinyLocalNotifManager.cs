using System;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;

/// <summary>
/// What the game tells the notification manager: how many notifications may wait at once,
/// whether the player allows them (all, or one kind), and which to schedule when the app goes to
/// the background.
/// </summary>
public interface ITinyLocalNotifHandler
{
	int GetMaxActiveNotification();
	bool AreNotificationsAllowed();
	bool IsSpecificNotificationAllowed(int id);
	void SetClosingNotifications();
}

/// <summary>
/// Local notifications. They are scheduled while the app goes to the background and all cancelled
/// when it comes back (Init), so only the ones for the time away ever fire. At most the handler's
/// maximum wait at once, the soonest kept; one of an id replaces the earlier one.
/// </summary>
public static class TinyLocalNotifManager
{
	public class LocalNotif
	{
		public int id;
		public DateTime fireTime;
		public string title;
		public string body;
	}

	static ITinyLocalNotifHandler _handler;
	static int _defaultMax;
	static readonly List<LocalNotif> _pending = new List<LocalNotif>();

	public static List<LocalNotif> pending
	{
		get { return _pending; }
	}

	public static void Init(ITinyLocalNotifHandler handler, int defaultMaxActive)
	{
		_handler = handler;
		_defaultMax = defaultMaxActive;
		_pending.Clear();
		NotificationTray.CancelAll();
	}

	/// <summary>
	/// Replaces what is scheduled with what the game schedules for its time in the background,
	/// and hands that to the phone's notification tray.
	/// </summary>
	public static void SetClosingNotifications()
	{
		_pending.Clear();
		if (_handler != null)
		{
			_handler.SetClosingNotifications();
		}
		foreach (LocalNotif notif in _pending)
		{
			NotificationTray.Schedule(notif.id, notif.fireTime, notif.title, notif.body);
		}
	}

	/// <summary>
	/// Schedules the notification of the id (its texts from its def, tokens filled in) to fire
	/// after the seconds, unless the player turned it off.
	/// </summary>
	public static void QueueLocalNotification(int id, int secondsFromNow, TinyLocSubStringToken[] tokens = null)
	{
		TinyLocalNotifDef def = TinyDefinition.LookupDefinition<TinyLocalNotifDef>(id);
		string title = def != null ? TinyLoc.GetText(def.titleToken, tokens) : string.Empty;
		string body = def != null ? TinyLoc.GetText(def.bodyToken, tokens) : string.Empty;
		Queue(id, secondsFromNow, title, body);
	}

	static void Queue(int id, int secondsFromNow, string title, string body)
	{
		if (secondsFromNow <= 0 || _handler == null)
		{
			return;
		}
		if (!_handler.AreNotificationsAllowed() || !_handler.IsSpecificNotificationAllowed(id))
		{
			return;
		}
		_pending.RemoveAll(n => n.id == id);
		_pending.Add(new LocalNotif { id = id, fireTime = DateTime.UtcNow.AddSeconds(secondsFromNow), title = title, body = body });
		_pending.Sort((a, b) => a.fireTime.CompareTo(b.fireTime));
		int max = _handler.GetMaxActiveNotification();
		if (max <= 0)
		{
			max = _defaultMax;
		}
		if (_pending.Count > max)
		{
			_pending.RemoveRange(max, _pending.Count - max);
		}
	}

	/// <summary>
	/// Schedules the news item's notification, under an id of its own past the personal ones.
	/// </summary>
	public static void QueueNewsNotification(PersistentNewsNotif newsNotif)
	{
		if (newsNotif == null)
		{
			return;
		}
		NewsDef def = newsNotif.Def;
		if (def == null)
		{
			return;
		}
		Queue((int)eTinyLocalNotifType.NewsNotif + newsNotif.newsDefId, newsNotif.SecondsRemaining(), def.Title, def.Body);
	}
}
