// Part of the stand-in for Unity's engine: Social and its platform interfaces; the stand-in phone is signed out.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	// The platform when no sign-in service has been activated: nobody signs in, nothing is reported.
	sealed class SignedOutPlatform : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			public string userName => "";
			public string id => "";
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		}
		public ILocalUser localUser { get; } = new User();
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get => active ??= new SignedOutPlatform(); set => active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
	}
}
