// Part of the stand-in for Unity's engine: Social; the stand-in phone is signed out.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		sealed class SignedOutUser : ILocalUser
		{
			public bool authenticated => false;
			public string id => "";
		}

		public static ILocalUser localUser { get; } = new SignedOutUser();

		// Nobody is signed in: nothing is reported.
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
	}
}
