// Stand-in for the phone's notification tray (the system's notification service, global namespace): it prints each notification scheduled and the cancelling of all of them; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationTray
{
	static readonly Dictionary<int, DateTime> sScheduled = new Dictionary<int, DateTime>();

	/// <summary>Schedules the notification to show at the fire time; one of the same id replaces it.</summary>
	public static void Schedule(int id, DateTime fireTime, string title, string body)
	{
		sScheduled[id] = fireTime;
		Debug.Log("[NotificationTray] scheduled " + id + " in " + Math.Round((fireTime - DateTime.UtcNow).TotalSeconds) + " s: \"" + title + "\" \"" + body + "\"");
	}

	/// <summary>Cancels every notification scheduled.</summary>
	public static void CancelAll()
	{
		Debug.Log("[NotificationTray] cancelled all " + sScheduled.Count);
		sScheduled.Clear();
	}
}
