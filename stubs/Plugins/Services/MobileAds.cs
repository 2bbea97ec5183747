// Stand-in for the ad network (MobileAds with its platform and network enums, global namespace): a blank rewarded video is always ready and plays to its end, unless the environment variable ADS_NO_VIDEO is set (then none is ready); no interstitial or banner is ready unless a test sets one with MobileAds.SetReady.
using System;
using System.Collections.Generic;

/// <summary>The store platform whose ad networks are used.</summary>
public enum eTinyPlatform
{
	Google,
}

/// <summary>An ad network; Auto lets the mediation pick one.</summary>
public enum eAdNetwork
{
	Auto,
}

public enum BannerPosition
{
	Top,
	Bottom,
}

public class MobileAds
{
	static bool sVideoReady = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ADS_NO_VIDEO")), sInterstitialReady, sBannerReady;

	/// <summary>True while an interstitial is on screen (never long here: nothing is drawn).</summary>
	public static bool showingInterstitial;

	eTinyPlatform? mPlatform;
	List<eAdNetwork> mVideoNetworks = new List<eAdNetwork> { eAdNetwork.Auto };
	List<eAdNetwork> mInterstitialNetworks = new List<eAdNetwork> { eAdNetwork.Auto };
	BannerPosition? mBanner;

	/// <summary>Stand-in only, for tests: which kinds of ad the network has loaded. A shown interstitial is used up; a shown video is followed by the next.</summary>
	public static void SetReady(bool video, bool interstitial, bool banner)
	{
		sVideoReady = video;
		sInterstitialReady = interstitial;
		sBannerReady = banner;
	}

	public void Init(eTinyPlatform platform)
	{
		mPlatform = platform;
	}

	/// <summary>The networks rewarded videos and interstitials are taken from.</summary>
	public void SetNetworks(List<eAdNetwork> videoNetworks, List<eAdNetwork> interstitialNetworks)
	{
		mVideoNetworks = new List<eAdNetwork>(videoNetworks ?? new List<eAdNetwork>());
		mInterstitialNetworks = new List<eAdNetwork>(interstitialNetworks ?? new List<eAdNetwork>());
	}

	public bool IsVideoReady() => mPlatform != null && sVideoReady && mVideoNetworks.Count > 0;

	public bool IsInterstitialReady() => IsInterstitialReady(eAdNetwork.Auto);

	public bool IsInterstitialReady(eAdNetwork network) =>
		mPlatform != null && sInterstitialReady && (network == eAdNetwork.Auto ? mInterstitialNetworks.Count > 0 : mInterstitialNetworks.Contains(network));

	/// <summary>Plays a rewarded video; the callback hears true when one was watched to the end, false when none could be shown.</summary>
	public void ShowVideo(Action<bool> callback, eAdNetwork network)
	{
		bool shown = IsVideoReady() && (network == eAdNetwork.Auto || mVideoNetworks.Contains(network));
		callback?.Invoke(shown);
	}

	/// <summary>Shows an interstitial if one is ready; the callback runs once it is closed, or at once when there was none.</summary>
	public void ShowInterstitial(eAdNetwork network, Action callback)
	{
		if (IsInterstitialReady(network))
		{
			// Nothing is drawn, so the player closes it at once.
			sInterstitialReady = false;
		}
		callback?.Invoke();
	}

	/// <summary>Shows a banner at <paramref name="position"/> when the network has one.</summary>
	public void ShowBanner(BannerPosition position)
	{
		mBanner = mPlatform != null && sBannerReady ? position : null;
	}

	public void HideBanner()
	{
		mBanner = null;
	}

	public bool IsShowingBanner() => mBanner != null;
}
