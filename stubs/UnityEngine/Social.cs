// Part of the stand-in for Unity's engine: Social, the front of the active social platform (signed out until a platform such as Play Games is made active).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		/// <summary>With no platform made active, nobody can sign in and nothing is reported.</summary>
		sealed class SignedOut : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser => this;
			public bool authenticated => false;
			public string id => "";
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		}

		public static ISocialPlatform Active { get; set; } = new SignedOut();

		public static ILocalUser localUser => Active.localUser;

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
	}
}
