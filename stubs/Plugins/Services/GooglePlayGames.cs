// Stand-in for Google Play Games sign-in (GooglePlayGames, GooglePlayGames.BasicApi): there is no Google account on this machine, so the player stays signed out.
using System;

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

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		/// <summary>The platform; made with the default configuration if InitializeInstance was not called first.</summary>
		public static PlayGamesPlatform Instance => sInstance ??= new PlayGamesPlatform();

		/// <summary>Whether Activate has made Play Games the sign-in platform.</summary>
		public static bool Activated { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Activated = true;
			return Instance;
		}

		/// <summary>Signing in fails here: the callback hears false.</summary>
		public void Authenticate(Action<bool> callback)
		{
			callback?.Invoke(false);
		}

		/// <summary>Nobody is ever signed in, so there is no session to end.</summary>
		public void SignOut()
		{
		}
	}
}
