/*
 * Forwards session, screen and event tracking to the analytics object held in ga. Start opens a
 * session and Disconnect closes it, so ga must be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Analytics : Singleton<Analytics>
{
	public CGoogleAnalytics ga;

	// Use this for initialization
	void Start ()
	{
		ga.analytics.TrackSession (true);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnDestroy()
	{
	}

	//=====================================================
	//
	// Google Analytics 導入
	//
	//=====================================================

	public void Disconnect ()
	{
		ga.analytics.TrackSession (false);
	}

	public void SendScreen (string screen)
	{
		ga.analytics.TrackAppview (screen);
	}

	/// <summary>
	/// Every parameter has a default, so a caller may pass only a category.
	/// </summary>
	public void SendEvent (string category = "category", string label = "label", string action = "action", int value = 0)
	{
		ga.analytics.TrackEvent (category, label, action, value);
	}
}
