// Stand-in for Google Play Games sign-in (GooglePlayGames, GooglePlayGames.BasicApi): the phone is signed out unless UNITY_GOOGLE_ACCOUNT names its Google account; achievement progress is printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	/// <summary>What the game asks of Play Games when it starts (here: nothing beyond the defaults).</summary>
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		/// <summary>The phone's Google account; its name is the player id Play Games gives.</summary>
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string id { get; set; } = "";

			/// <summary>Signs in the account UNITY_GOOGLE_ACCOUNT names; with none set the sign-in fails.</summary>
			public void Authenticate(Action<bool> callback)
			{
				string account = Environment.GetEnvironmentVariable("UNITY_GOOGLE_ACCOUNT");
				authenticated = !string.IsNullOrEmpty(account);
				id = authenticated ? account : "";
				callback?.Invoke(authenticated);
			}
		}

		static PlayGamesPlatform sInstance;

		readonly LocalUser _user = new LocalUser();

		/// <summary>The platform; made with the default configuration if InitializeInstance was not called first.</summary>
		public static PlayGamesPlatform Instance => sInstance ??= new PlayGamesPlatform();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform();
		}

		/// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => _user;

		/// <summary>Progress reaches the signed-in account only; it is printed as it is sent.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (_user.authenticated)
			{
				Debug.Log("[Play Games] " + _user.id + " achievement " + achievementID + " progress " + progress);
			}
			callback?.Invoke(_user.authenticated);
		}

		public void SignOut()
		{
			_user.authenticated = false;
			_user.id = "";
		}
	}
}
