/*
 * Registers an IMobile inline ad spot, starts it and shows an icon ad at the bottom left on Start;
 * the private handlers only log the event values they receive.
 */
using UnityEngine;

public class test : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Registration, observer and start come before show, and all of them use the same spot ID.
        IMobileSdkAdsUnityPlugin.registerInline(Define.IMOBILE_PID, Define.IMOBILE_MID, Define.IMOBILE_SID);
        IMobileSdkAdsUnityPlugin.addObserver("Advertising");
        IMobileSdkAdsUnityPlugin.start(Define.IMOBILE_SID);

        IMobileIconParams iconParams = new IMobileIconParams();
        // Requests four icons of size 52, without titles.
        iconParams.iconNumber = 4;
        iconParams.iconSize = 52;
        iconParams.iconTitleEnable = false;

        IMobileSdkAdsUnityPlugin.show(Define.IMOBILE_SID, IMobileSdkAdsUnityPlugin.AdType.ICON, IMobileSdkAdsUnityPlugin.AdAlignPosition.LEFT, IMobileSdkAdsUnityPlugin.AdValignPosition.BOTTOM, iconParams);

        Debug.Log("");
    }

    private void imobileSdkAdsSpotDidReady(string value) {
        Debug.Log ("hogehoge : imobileSdkAdsSpotDidReady:" + value);
    }
 
    private void imobileSdkAdsSpotDidFail(string value) {
        Debug.Log ("hogehoge : imobileSdkAdsSpotDidFail:" + value);
    }
 
    private void imobileSdkAdsSpotDidShow(string value) {
        Debug.Log ("hogehoge : imobileSdkAdsSpotDidShow:" + value);
    }
 
    private void imobileSdkAdsSpotDidClick(string value) {
        Debug.Log ("hogehoge : imobileSdkAdsSpotDidClick:" + value);
    }
 
    private void imobileSdkAdsSpotDidClose(string value) {
        Debug.Log ("hogehoge : imobileSdkAdsSpotDidClose:" + value);
    }
}
