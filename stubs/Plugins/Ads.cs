// Stands in for the ad SDK plugins the game calls: AdGeneration (ADG) banners (the per-placement copies
// ADGUnitySDK_Header, _Footer and _Rect), the i-mobile SDK Unity plugin (IMobileSdkAdsUnityPlugin,
// IMobileIconParams) and the AdStir video-reward plugin (AdstirVideoReward).
// No ad network is reachable here: each call keeps and prints the state it would change, and no ad is ever loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ADG banner placement. Static fields of a generic class exist once per closed type, so each placement
/// class below keeps its own state.
/// </summary>
public class ADGUnitySDK<TPlacement> where TPlacement : ADGUnitySDK<TPlacement>
{
	public static string AndroidLocationID;
	public static string AdType;
	public static string Horizontal;
	public static string Vertical;
	public static int[] Margin;
	public static string MessageObjName;

	public static bool IsInitialized { get; private set; }
	public static bool IsShown { get; private set; }

	public static void initADG()
	{
		IsInitialized = true;
		Print("init location " + AndroidLocationID + ", " + AdType + " " + Horizontal + "/" + Vertical);
	}

	public static void showADG()
	{
		IsShown = true;
		Print("show");
	}

	public static void hideADG()
	{
		IsShown = false;
		Print("hide");
	}

	public static void resumeADG()
	{
		Print("resume");
	}

	public static void finishADG()
	{
		IsInitialized = false;
		IsShown = false;
		Print("finish");
	}

	public static void changeMarginADG(int[] margin)
	{
		Margin = margin;
		Print("margin");
	}

	static void Print(string call)
	{
		string margin = Margin == null ? "none" : string.Join(",", Margin);
		Debug.Log("[" + typeof(TPlacement).Name + "] " + call + " (initialised " + IsInitialized + ", shown " + IsShown + ", margin " + margin + ")");
	}
}

public class ADGUnitySDK_Header : ADGUnitySDK<ADGUnitySDK_Header> { }
public class ADGUnitySDK_Footer : ADGUnitySDK<ADGUnitySDK_Footer> { }
public class ADGUnitySDK_Rect : ADGUnitySDK<ADGUnitySDK_Rect> { }

/// <summary>
/// Layout of an i-mobile icon ad.
/// </summary>
public class IMobileIconParams
{
	public int iconNumber;
	public int iconSize;
	public bool iconTitleEnable;
}

/// <summary>
/// i-mobile plugin: registered spots, the views shown (id, spot, visibility) and how often a full-screen ad was asked for.
/// </summary>
public class IMobileSdkAdsUnityPlugin
{
	public enum AdType { BANNER, BIG_BANNER, MEDIUM_RECTANGLE, ICON }
	public enum AdAlignPosition { LEFT, CENTER, RIGHT }
	public enum AdValignPosition { TOP, MIDDLE, BOTTOM }

	/// <summary>spot id -> "inline" or "full screen"</summary>
	public static readonly Dictionary<string, string> Spots = new Dictionary<string, string>();
	/// <summary>view id -> visible</summary>
	public static readonly Dictionary<int, bool> Views = new Dictionary<int, bool>();
	public static int FullScreenShows { get; private set; }

	public static void registerInline(string publisherId, string mediaId, string spotId)
	{
		Spots[spotId] = "inline";
		Debug.Log("[i-mobile] register inline spot " + spotId + " (publisher " + publisherId + ", media " + mediaId + ")");
	}

	public static void registerFullScreen(string publisherId, string mediaId, string spotId)
	{
		Spots[spotId] = "full screen";
		Debug.Log("[i-mobile] register full-screen spot " + spotId + " (publisher " + publisherId + ", media " + mediaId + ")");
	}

	public static void addObserver(string gameObjectName)
	{
		Debug.Log("[i-mobile] observer " + gameObjectName);
	}

	public static void start(string spotId)
	{
		Debug.Log("[i-mobile] start spot " + spotId + (Spots.ContainsKey(spotId) ? "" : " (not registered)"));
	}

	/// <summary>
	/// Full-screen ad.
	/// </summary>
	public static void show(string spotId)
	{
		FullScreenShows++;
		Debug.Log("[i-mobile] full-screen spot " + spotId + " shown " + FullScreenShows + " time(s)");
	}

	public static int show(string spotId, AdType adType, int left, int top, IMobileIconParams iconParams)
	{
		return AddView(spotId, adType, "at " + left + "," + top, iconParams);
	}

	public static int show(string spotId, AdType adType, AdAlignPosition align, AdValignPosition valign, IMobileIconParams iconParams)
	{
		return AddView(spotId, adType, "at " + align + "/" + valign, iconParams);
	}

	public static void setVisibility(int viewId, bool visible)
	{
		if (!Views.ContainsKey(viewId))
		{
			Debug.Log("[i-mobile] no view " + viewId);
			return;
		}
		Views[viewId] = visible;
		Debug.Log("[i-mobile] view " + viewId + (visible ? " visible" : " hidden"));
	}

	static int AddView(string spotId, AdType adType, string place, IMobileIconParams iconParams)
	{
		int viewId = Views.Count + 1;
		Views[viewId] = true;
		string icons = iconParams == null ? "" : ", " + iconParams.iconNumber + " icons of size " + iconParams.iconSize + (iconParams.iconTitleEnable ? " with titles" : "");
		Debug.Log("[i-mobile] view " + viewId + ": " + adType + " spot " + spotId + " " + place + icons);
		return viewId;
	}
}

/// <summary>
/// AdStir rewarded video. No ad network is here, so Load reports OnFailToLoad for the spot at once.
/// </summary>
public static class AdstirVideoReward
{
	public static Action<int> OnLoad;
	public static Action<int> OnFailToLoad;
	public static Action<int> OnComplete;
	public static Action<int> OnCancel;

	public static void SetMediaUserID(string userId)
	{
		Debug.Log("[AdStir] media user " + userId);
	}

	public static void Init(string mediaId, int[] spots)
	{
		Debug.Log("[AdStir] init media " + mediaId + ", spots " + string.Join(",", spots));
	}

	public static void Load(int spot)
	{
		Debug.Log("[AdStir] load spot " + spot + ": no ad network here, failed");
		if (OnFailToLoad != null)
		{
			OnFailToLoad(spot);
		}
	}

	public static void Show(int spot)
	{
		Debug.Log("[AdStir] show spot " + spot + ": no video is loaded");
	}
}
