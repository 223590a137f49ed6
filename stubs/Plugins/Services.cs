// Stands in for the Facebook SDK for Unity (old FB.* facade: FB, FBResult and its delegates) and for the
// GoogleAnalyticsForApps measurement-protocol helper script.
// No network here: Facebook sign-in is refused and feed posts are only recorded; analytics hits go to a log file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	/// <summary>
	/// Every Feed call, its ten text arguments in order (toId, link, linkName, linkCaption, linkDescription,
	/// picture, mediaSource, actionName, actionLink, reference).
	/// </summary>
	public static readonly List<string[]> Feeds = new List<string[]>();

	/// <summary>
	/// Nobody can sign in here, so this stays false.
	/// </summary>
	public static bool IsLoggedIn { get { return false; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		Debug.Log("[Facebook] init");
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Debug.Log("[Facebook] login (" + scope + "): sign-in is not available here");
		if (callback != null)
		{
			callback(new FBResult(null, "Facebook sign-in is not available here"));
		}
	}

	public static void Logout()
	{
		Debug.Log("[Facebook] logout");
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		FacebookDelegate callback = null)
	{
		Feeds.Add(new string[] { toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, actionName, actionLink, reference });
		Debug.Log("[Facebook] feed recorded, not posted: " + linkName + " " + link + " \"" + linkDescription + "\"");
		if (callback != null)
		{
			callback(new FBResult(null, "Facebook is not available here: the post was recorded, not sent"));
		}
	}
}

/// <summary>
/// Appends each session, screen view and event as one line to analytics.log in Application.persistentDataPath.
/// </summary>
public class GoogleAnalyticsForApps
{
	readonly string _Header;

	public GoogleAnalyticsForApps(string profileId, string appname, string version, MonoBehaviour mb)
	{
		_Header = profileId + "\t" + appname + "\t" + version;
	}

	public void TrackSession(bool start)
	{
		Append("session\t" + (start ? "start" : "end"));
	}

	public void TrackAppview(string screen)
	{
		Append("screen\t" + screen);
	}

	public void TrackEvent(string category, string label, string action, int value)
	{
		Append("event\t" + category + "\t" + label + "\t" + action + "\t" + value);
	}

	void Append(string hit)
	{
		string line = DateTime.UtcNow.ToString("o") + "\t" + _Header + "\t" + hit;
		File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"), line + Environment.NewLine);
		Debug.Log("[Analytics] " + hit);
	}
}
