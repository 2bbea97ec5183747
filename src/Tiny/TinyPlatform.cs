using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// What a device platform does for the game: its sign-in and accounts, purchases, store pages,
/// achievements and ads.
/// </summary>
public interface ITinyPlatform
{
	eTinyPlatformType GetPlatformType();
	string GetPlatformId();
	void Initialize();
	bool Authenticated();
	void SocialAuthDone();
	void CheckForAccount(Action<PlayerClientData, string> callback);
	void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback);
	void Login(Action<PlayerClientData> callback);
	void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback);
	void ShowMoreGames();
	void Rate();
	void OpenGameURL();
	void ShowLeaderboard();
	void SubmitAchProgress(AchievementDef def, float normalizedProgress);
	void LinkSocialAccount(Action<bool, bool> onFinished);
	void UnlinkSocialAccount(Action<bool> onFinished);
	void ForceLogout();
	bool Ads_Supported();
	void Ads_Init();
	void Ads_SetNetworks(List<eAdNetwork> NetworkList, List<eAdNetwork> InterstitalList);
	void Ads_ShowVideo(Action<bool> callback, eAdNetwork Network);
	void Ads_ShowInterstitial(eAdNetwork Network, Action callback);
	bool Ads_IsVideoReady();
	bool Ads_IsInterstialReady();
	bool Ads_IsInterstialReady(eAdNetwork Network);
	bool Ads_IsShowingInterstitial();
	void Ads_ShowBanner(BannerPosition position);
	void Ads_HideBanner();
	bool Ads_IsShowingBanner();
}

/// <summary>
/// The device's save file: the guid the player's account is known by, and whether it is linked to
/// a platform account.
/// </summary>
[Serializable]
public class TinyPlatformSaveData
{
	public string guid;
	public bool linked;
}

/// <summary>
/// The running platform (Android on an Android build, the editor platform elsewhere) and the
/// device's save file.
/// </summary>
public static class TinyPlatform
{
	public static ITinyPlatform platform;
	public static TinyPlatformSaveData saveData;

	static string _newGuid;

	static string SaveFilePath
	{
		get { return Application.persistentDataPath + "/platform.dat"; }
	}

	/// <summary>
	/// Picks the platform and reads the save file (null when this device has none yet).
	/// </summary>
	public static void Initialize()
	{
#if UNITY_ANDROID
		platform = new TinyAndroidPlatform();
#else
		platform = new TinyEditorPlatform();
#endif
		saveData = TinyUtils.LoadDataFile<TinyPlatformSaveData>(SaveFilePath);
		platform.Initialize();
		platform.Ads_Init();
	}

	public static eTinyPlatformType GetPlatformType()
	{
		return platform != null ? platform.GetPlatformType() : eTinyPlatformType.Unknown;
	}

	public static string GetPlatformId()
	{
		return platform != null ? platform.GetPlatformId() : string.Empty;
	}

	/// <summary>
	/// The save file's guid; before there is a save file, a new guid kept for this run.
	/// </summary>
	public static string GetGuid()
	{
		if (saveData != null && !string.IsNullOrEmpty(saveData.guid))
		{
			return saveData.guid;
		}
		if (_newGuid == null)
		{
			_newGuid = Guid.NewGuid().ToString("N");
		}
		return _newGuid;
	}

	public static void CreateNewSaveFile(string guid, bool linked)
	{
		saveData = new TinyPlatformSaveData { guid = guid, linked = linked };
		SaveDataFileToDisk();
	}

	public static void SaveDataFileToDisk()
	{
		if (saveData != null)
		{
			TinyUtils.SaveDataFile(SaveFilePath, saveData);
		}
	}

	/// <summary>
	/// Signs in to the platform's social service, then calls back whatever the outcome; the
	/// platform id is empty when not signed in.
	/// </summary>
	public static void SocialLogin(Action onDone)
	{
		platform.SocialAuthDone();
		onDone.SafeInvoke();
	}

	public static void CheckForAccount(Action<PlayerClientData, string> callback)
	{
		platform.CheckForAccount(callback);
	}

	/// <summary>
	/// Creates the player's account on the server; once it exists the device's save file holds
	/// its guid.
	/// </summary>
	public static void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback)
	{
		platform.CreatePlayer(data, (playerData, guid, nameErrorToken) =>
		{
			if (playerData != null)
			{
				CreateNewSaveFile(string.IsNullOrEmpty(guid) ? GetGuid() : guid, false);
			}
			callback.SafeInvoke(playerData, guid, nameErrorToken);
		});
	}

	public static void Login(Action<PlayerClientData> callback)
	{
		platform.Login(callback);
	}

	public static void LinkSocial(Action<bool, bool> onFinished)
	{
		platform.LinkSocialAccount(onFinished);
	}

	public static void UnLinkSocial(Action<bool> onFinished)
	{
		platform.UnlinkSocialAccount(onFinished);
	}

	public static void SubmitAchProgress(AchievementDef def, float normalizedProgress)
	{
		if (platform != null)
		{
			platform.SubmitAchProgress(def, normalizedProgress);
		}
	}

	public static void ForceLogout()
	{
		platform.ForceLogout();
	}

	/// <summary>
	/// Makes the folder downloaded asset bundles are kept in.
	/// </summary>
	public static void InitBundleCache()
	{
		Directory.CreateDirectory(TinyRes.BundleCachePath);
	}
}

/// <summary>
/// The platform off Android: no social sign-in (the player is known by the device guid alone),
/// purchases verified as Google Play receipts, ads through the ad network.
/// </summary>
public class TinyEditorPlatform : ITinyPlatform
{
	public MobileAds ADS = null;

	Action<PlayerClientData> _loginCallback;

	public eTinyPlatformType GetPlatformType()
	{
		return eTinyPlatformType.Editor;
	}

	public string GetPlatformId()
	{
		return string.Empty;
	}

	public void Initialize()
	{
	}

	public bool Authenticated()
	{
		return false;
	}

	public void SocialAuthDone()
	{
	}

	/// <summary>
	/// Without a platform id there is no account to find.
	/// </summary>
	public void CheckForAccount(Action<PlayerClientData, string> callback)
	{
		callback.SafeInvoke(null, string.Empty);
	}

	public void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback)
	{
		EditorCreateAccountRequest request = new EditorCreateAccountRequest();
		request.guid = TinyPlatform.GetGuid();
		request.name = data.name;
		request.settings = data.settings;
		request.tutorialId = data.tutorialId;
		TinyApiServer.SendRequest("editor/createPlayer", request, (string json) =>
		{
			AndroidCreateAccountResponse response = JsonUtility.FromJson<AndroidCreateAccountResponse>(json);
			PlayerClientData clientData = response.alreadyExists || !string.IsNullOrEmpty(response.nameErrorToken) ? null : response.playerData;
			callback.SafeInvoke(clientData, response.guid, response.nameErrorToken);
		});
	}

	public void Login(Action<PlayerClientData> callback)
	{
		_loginCallback = callback;
		EditorLoadPlayerRequest request = new EditorLoadPlayerRequest();
		request.guid = TinyPlatform.GetGuid();
		TinyApiServer.SendRequest("editor/login", request, (string json) =>
		{
			EditorLoadPlayerResponse response = JsonUtility.FromJson<EditorLoadPlayerResponse>(json);
			_loginCallback.SafeInvoke(response.notFound ? null : response.playerData);
		});
	}

	public void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback)
	{
		AndroidPurchasePayload payload = JsonUtility.FromJson<AndroidPurchasePayload>(purchasePayloadJson);
		AndroidVerifyPurchasePayloadRequest request = new AndroidVerifyPurchasePayloadRequest();
		request.pId = PlayerManager.playerData.id;
		request.json = payload.json;
		request.signature = payload.signature;
		TinyApiServer.SendRequest("android/verifyPurchase", request, (string json) =>
		{
			AndroidVerifyPurchasePayloadResponse response = JsonUtility.FromJson<AndroidVerifyPurchasePayloadResponse>(json);
			callback.SafeInvoke(response.success ? response.purchaseResult : null);
		}, (string error) => callback.SafeInvoke(null));
	}

	public void ShowMoreGames()
	{
		Application.OpenURL(TinyAndroidPlatform.ANDROID_MORE_GAMES_PAGE);
	}

	public void Rate()
	{
		Application.OpenURL(TinyAndroidPlatform.ANDROID_APP_PAGE);
	}

	public void OpenGameURL()
	{
		Application.OpenURL(TinyAndroidPlatform.ANDROID_APP_PAGE);
	}

	public void ShowLeaderboard()
	{
	}

	/// <summary>
	/// There is no achievement service here.
	/// </summary>
	public void SubmitAchProgress(AchievementDef def, float normalizedProgress)
	{
	}

	/// <summary>
	/// Linking needs a signed-in platform account, which this platform never has.
	/// </summary>
	public void LinkSocialAccount(Action<bool, bool> onFinished)
	{
		onFinished.SafeInvoke(false, false);
	}

	public void UnlinkSocialAccount(Action<bool> onFinished)
	{
		onFinished.SafeInvoke(false);
	}

	public void ForceLogout()
	{
	}

	public bool Ads_Supported() { return true; }

	public void Ads_Init()
	{
		ADS = new MobileAds();
		ADS.Init(eTinyPlatform.Google);
	}

	public void Ads_SetNetworks(List<eAdNetwork> NetworkList, List<eAdNetwork> InterstitalList) { ADS.SetNetworks(NetworkList, InterstitalList); }

	public void Ads_ShowVideo(Action<bool> callback, eAdNetwork Network) { ADS.ShowVideo(callback, Network); }

	public void Ads_ShowInterstitial(eAdNetwork Network, Action callback) { ADS.ShowInterstitial(Network, callback); }

	public bool Ads_IsVideoReady() { return ADS.IsVideoReady(); }

	public bool Ads_IsInterstialReady() { return ADS.IsInterstitialReady(); }

	public bool Ads_IsInterstialReady(eAdNetwork Network) { return ADS.IsInterstitialReady(Network); }

	public bool Ads_IsShowingInterstitial() { return MobileAds.showingInterstitial; }

	public void Ads_ShowBanner(BannerPosition position) { ADS.ShowBanner(position); }

	public void Ads_HideBanner() { ADS.HideBanner(); }

	public bool Ads_IsShowingBanner() { return ADS.IsShowingBanner(); }
}
