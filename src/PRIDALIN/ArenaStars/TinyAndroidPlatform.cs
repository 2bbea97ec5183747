/*
 * Android implementation of the platform interface, built on Google Play Games sign-in, the game
 * server's android endpoints and a mobile ads wrapper. SocialAuthDone stores the signed-in Google
 * Play id, and account checks, creation and linking send that id. Login and CreatePlayer keep
 * their callback in a field, and the server response handler reads it later. Ads_Init must run
 * before any other Ads_ method, because ADS starts out null.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PRIDALIN.ArenaStars
{
	public class TinyAndroidPlatform : ITinyPlatform
	{
		public const string ANDROID_LEADERBOARD_ID = "";
		public const string ANDROID_APP_PAGE = "market://details?id=com.example.arena";
		public const string ANDROID_MORE_GAMES_PAGE = "https://play.google.com/store/apps/developer?id=Example+Studios";

		Action<PurchaseResult> _purchaseCallback;
		/// <summary>
		/// Empty when not signed in; set by SocialAuthDone.
		/// </summary>
		string _googlePlayerId;
		Action<PlayerClientData,string,string> _createAccountCallback;
		Action<PlayerClientData> _loginCallback;

		public MobileAds ADS = null;

		public eTinyPlatformType GetPlatformType()
		{
			return eTinyPlatformType.Android;
		}

		public string GetPlatformId()
		{
			return _googlePlayerId;
		}

		public void Initialize()
		{
			// Uses a default Play Games configuration, then activates it as the Social API
			// provider.
			var config = new PlayGamesClientConfiguration.Builder().Build();
			
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
		}

		public bool Authenticated()
		{
       	 	return Social.localUser.authenticated;
		}

		/// <summary>
		/// Without a Google Play id, the callback runs at once with null data and an empty guid. An
		/// unsuccessful response produces no callback at all.
		/// </summary>
		public void CheckForAccount(Action<PlayerClientData,string> callback)
		{
			if (string.IsNullOrEmpty(_googlePlayerId))
			{
				callback.SafeInvoke(null,string.Empty);
				return;
			}

			AndroidCheckForAccountRequest request = new AndroidCheckForAccountRequest();
			request.googlePlayId = _googlePlayerId;

			TinyApiServer.SendRequest("android/checkForAccount", request, (string jsonResponse) =>
			{
				AndroidCheckForAccountResponse response = JsonUtility.FromJson<AndroidCheckForAccountResponse>(jsonResponse);

				if (response.success)
				{
					PlayerClientData playerData = response.foundAccount ? response.playerData : null;
					string guid = response.foundAccount ? response.guid : string.Empty;
					callback.SafeInvoke(playerData, guid);
				}
					
			});
		}

		public void CreatePlayer(CreatePlayerData data, Action<PlayerClientData,string,string> callback)
		{
			// Only the latest callback is kept, so overlapping calls all report to the last
			// caller.
			_createAccountCallback = callback;

			AndroidCreateAccountRequest request = new AndroidCreateAccountRequest();
			request.guid = TinyPlatform.GetGuid();
			request.googlePlayId = _googlePlayerId;
			request.name = data.name;
			request.settings = data.settings;
			request.tutorialId = data.tutorialId;
			TinyApiServer.SendRequest("android/createPlayer", request, CreateAccountResponseCallback);
		}

		void CreateAccountResponseCallback(string responseJSON)
		{
			AndroidCreateAccountResponse response = JsonUtility.FromJson<AndroidCreateAccountResponse>(responseJSON);

			// Player data is null when the account exists or the name was rejected; the guid and
			// name error token are still passed on.
			PlayerClientData clientData = response.alreadyExists || !string.IsNullOrEmpty(response.nameErrorToken) ? null : response.playerData;
			if (_createAccountCallback != null)
				_createAccountCallback(clientData, response.guid, response.nameErrorToken);
		}
		
		/// <summary>
		/// Must run after social sign-in so that later requests carry the Google Play id.
		/// </summary>
		public void SocialAuthDone()
		{
			if (Social.localUser.authenticated)
			{
				ILocalUser user = Social.localUser as ILocalUser;

				_googlePlayerId = user.id;
			}
			else
			{
				_googlePlayerId = string.Empty;
			}
		}

		/// <summary>
		/// Signs in socially, then loads the player by device guid alone; the stored callback gets
		/// null when the server reports notFound.
		/// </summary>
		public void Login(Action<PlayerClientData> callback)
		{
			_loginCallback = callback   ;

			TinyPlatform.SocialLogin(AndroidLogin);
		}

		void AndroidLogin()
		{
			AndroidLoadPlayerRequest request = new AndroidLoadPlayerRequest();
			request.guid = TinyPlatform.GetGuid();

			TinyApiServer.SendRequest("android/login", request, OnLoadPlayerCallback);
		}

		void OnLoadPlayerCallback(string jsonData)
		{
			AndroidLoadPlayerResponse response = JsonUtility.FromJson<AndroidLoadPlayerResponse>(jsonData);
			PlayerClientData playerData = response.notFound ? null : response.playerData;

			if (_loginCallback != null)
				_loginCallback(playerData);
		}

		public void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback)
		{
			// The store payload string is parsed into its json and signature parts, which are sent
			// with the current player's id; failure yields a null result.
			AndroidPurchasePayload payload = JsonUtility.FromJson<AndroidPurchasePayload>(purchasePayloadJson);

			AndroidVerifyPurchasePayloadRequest request = new AndroidVerifyPurchasePayloadRequest();
			request.pId = PlayerManager.playerData.id;
			request.json = payload.json;
			request.signature = payload.signature;

			TinyApiServer.SendRequest("android/verifyPurchase", request, (string jsonData) =>
			{
				AndroidVerifyPurchasePayloadResponse response = JsonUtility.FromJson<AndroidVerifyPurchasePayloadResponse>(jsonData);
			
				PurchaseResult purchaseResult = response.success ? response.purchaseResult : null;
				callback.SafeInvoke(purchaseResult);
			});
		}

		public void ShowMoreGames()
		{
			Application.OpenURL(ANDROID_MORE_GAMES_PAGE);
		}
		
		public void Rate()
		{
			Application.OpenURL(ANDROID_APP_PAGE);
		}

		public void OpenGameURL()
		{
			Application.OpenURL(ANDROID_APP_PAGE);
		}
		
		public void ShowLeaderboard()
		{
		}

		public void SubmitAchProgress(AchievementDef def, float normalizedProgress)
		{
			if (!string.IsNullOrEmpty(def.androidId))
			{
				// Normalized progress becomes a percentage, so 0.75 reports 75; the report result
				// is ignored.
				double p = normalizedProgress * 100f;
				Social.ReportProgress(def.androidId, p , success =>
			   {
			   });
			}
		}

		/// <summary>
		/// Runs after social sign-in. An empty id reports (false, false) with no request; otherwise
		/// the server's success and id-in-use flags are returned.
		/// </summary>
		public void LinkSocialAccount(Action<bool,bool> onFinished)
		{
			TinyPlatform.SocialLogin(()=>
            {
				if (string.IsNullOrEmpty(_googlePlayerId))
				{
					onFinished(false,false);
					return;
				}

				AndroidLinkAccountRequest request = new AndroidLinkAccountRequest();
				request.guid = TinyPlatform.GetGuid();
				request.googlePlayId = _googlePlayerId;
				TinyApiServer.SendRequest("android/linkAccount", request, (string jsonResponse) =>
				{
					AndroidLinkAccountResponse response = JsonUtility.FromJson<AndroidLinkAccountResponse>(jsonResponse);
					onFinished(response.success,response.platformIdInUse);
				});
			});
		}

		/// <summary>
		/// When not authenticated, no request is sent and onFinished is never called.
		/// </summary>
		public void UnlinkSocialAccount(Action<bool> onFinished)
		{
			if (Authenticated())
			{
				AndroidUnlinkAccountRequest request = new AndroidUnlinkAccountRequest();
				request.guid = TinyPlatform.GetGuid();
				request.googlePlayId = _googlePlayerId;
				TinyApiServer.SendRequest("android/unlinkAccount", request, (string jsonResponse) =>
				{
					AndroidUnlinkAccountResponse response = JsonUtility.FromJson<AndroidUnlinkAccountResponse>(jsonResponse);
					onFinished(response.success);
				});
			}
		}

		public void ForceLogout()
		{	
			if (Authenticated())
			{
				PlayGamesPlatform.Instance.SignOut();
			}
		}

		#region Ads

		public bool Ads_Supported() { return true; }

		/// <summary>
		/// Creates the ads wrapper that all other Ads_ methods call through.
		/// </summary>
		public void Ads_Init()
		{
			ADS = new MobileAds();
			ADS.Init(eTinyPlatform.Google);
			Debug.Log("[GameServices_Google] Ads_Initialized");
		}

		public void Ads_SetNetworks(List<eAdNetwork> NetworkList, List<eAdNetwork> InterstitalList)
		{
			ADS.SetNetworks(NetworkList, InterstitalList);
		}

		public void Ads_ShowVideo(Action<bool> callback, eAdNetwork Network)
		{
			ADS.ShowVideo(callback, Network);
		}

		public void Ads_ShowInterstitial(eAdNetwork Network, Action callback)
		{
			ADS.ShowInterstitial(Network, callback);
		}

		public bool Ads_IsVideoReady() { return ADS.IsVideoReady(); }

		public bool Ads_IsInterstialReady() { return ADS.IsInterstitialReady(); }
		public bool Ads_IsInterstialReady(eAdNetwork Network) { return ADS.IsInterstitialReady(Network); }

		/// <summary>
		/// Reads a static flag, so it works before Ads_Init.
		/// </summary>
		public bool Ads_IsShowingInterstitial() { return MobileAds.showingInterstitial; }

		public void Ads_ShowBanner(BannerPosition position)
		{
			ADS.ShowBanner(position);
		}

		public void Ads_HideBanner()
		{
			ADS.HideBanner();
		}

		public bool Ads_IsShowingBanner()
		{
			return ADS.IsShowingBanner();
		}

		#endregion
	}
}
