// Plain stand-in for the mobile ads plug-in: no ad service is reached. It keeps the state that the
// game reads and prints one line of what the service would do.
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
	public int id;

	public void Show()
	{
		Engine.Print("ads: banner " + id + " shown");
	}

	public void Hide()
	{
		Engine.Print("ads: banner " + id + " hidden");
	}
}

public static class GoogleMobileAd
{
	private static string bannerUnitId, interstitialUnitId;
	private static int bannersCreated;

	public static bool IsInited { get; private set; }
	public static bool IsInterstitialReady { get; private set; }

	public static void Init()
	{
		IsInited = true;
	}

	public static void SetBannersUnitID(string android, string ios, string wp8)
	{
		bannerUnitId = android;
	}

	public static void SetInterstisialsUnitID(string android, string ios, string wp8)
	{
		interstitialUnitId = android;
	}

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		var banner = new GoogleMobileAdBanner { id = ++bannersCreated };
		Engine.Print("ads: banner " + banner.id + " of " + bannerUnitId + " created at " + anchor);
		return banner;
	}

	public static void DestroyBanner(int id)
	{
		Engine.Print("ads: banner " + id + " destroyed");
	}

	public static void LoadInterstitialAd()
	{
		IsInterstitialReady = true;
		Engine.Print("ads: interstitial of " + interstitialUnitId + " loaded");
	}

	public static void ShowInterstitialAd()
	{
		IsInterstitialReady = false;
		Engine.Print("ads: interstitial shown");
	}
}
