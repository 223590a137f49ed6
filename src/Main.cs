/*
 * Keeps one persistent object that initialises the reward-ad plugins, install tracking and FB once
 * per process. The first instance runs Init and survives scene loads, and later copies destroy
 * themselves. FB logs out when the surviving object is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
	static bool _IsInit = false;

	void Awake ()
	{
		if (!_IsInit) {
			Init ();
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void Init ()
	{
		_IsInit = true;

		Plugins.SetupCAReward();
		Plugins.SetupPartyTrack(Define.PARTY_TRACK_ID, Define.PARTY_TRACK_KEY);
		FB.Init(delegate() {
		}, delegate(bool isGameShown) {
		}, null);
		AdstirVideoReward.SetMediaUserID ("player@mail.example");
		AdstirVideoReward.Init ( Define.ADSTIR_MEDIA_ID, new int[]{Define.ADSTIR_SPOT});
	}
    
	public void OnDestroy()
	{
		FB.Logout ();
	}
}
