/*
 * Failure panel: opening it shows a banner moved to position 750 plus an interstitial. Both exits
 * hide the banner; OnClose then restarts the ball and OnRetry resets the stage through
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Failed : MonoBehaviour
{
	public Button Hint;
	// Use this for initialization
	private void Start ()
	{
		// Hints are not offered on bonus stages.
		if (Singleton<GameManager>.Instance.IsBonusStage)
		{
			Hint.interactable = false;
		}
	}
	
	// Update is called once per frame
	private void Update () {
	
	}

	public void OnOpen()
	{
		gameObject.SetActive(true);
		Advertising.ShowAdGenRect();
		Advertising.ChangePosAdGenRect(750);
		Advertising.ShowIMobileInst();
	}

	public void OnClose()
	{
		Advertising.HideAdGenRect();
		Singleton<GameManager>.Instance.RestartBall();
		gameObject.SetActive(false);
	}

	public void OnRetry()
	{
		Advertising.HideAdGenRect();
		Singleton<GameManager>.Instance.Reset();
		gameObject.SetActive(false);
	}
}
