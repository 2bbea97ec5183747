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
		Social.localUser.Authenticate(success =>
		{
			platform.SocialAuthDone();
			onDone.SafeInvoke();
		});
	}

	public static void CheckForAccount(Action<PlayerClientData, string> callback)
	{
		platform.CheckForAccount(callback);
	}

	/// <summary>
	/// Creates the player's account on the server; once it exists the device's save file holds
	/// its guid, linked when the account was made for a signed-in platform id.
	/// </summary>
	public static void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback)
	{
		platform.CreatePlayer(data, (playerData, guid, nameErrorToken) =>
		{
			if (playerData != null)
			{
				CreateNewSaveFile(string.IsNullOrEmpty(guid) ? GetGuid() : guid, !string.IsNullOrEmpty(GetPlatformId()));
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
/// The editor's platform, off an Android build: the player is known by the device guid alone
/// (editor/* requests) and Play Games is not started, so nobody signs in; the rest is Android's.
/// </summary>
public class TinyEditorPlatform : TinyAndroidPlatform, ITinyPlatform
{
	public new eTinyPlatformType GetPlatformType()
	{
		return eTinyPlatformType.Editor;
	}

	public new void Initialize()
	{
	}

	public new void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback)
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

	public new void Login(Action<PlayerClientData> callback)
	{
		EditorLoadPlayerRequest request = new EditorLoadPlayerRequest();
		request.guid = TinyPlatform.GetGuid();
		TinyApiServer.SendRequest("editor/login", request, (string json) =>
		{
			EditorLoadPlayerResponse response = JsonUtility.FromJson<EditorLoadPlayerResponse>(json);
			callback.SafeInvoke(response.notFound ? null : response.playerData);
		});
	}
}
