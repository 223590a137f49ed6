/*
 * Drives the share menu. OpenMenu and CloseMenu show or hide the menu and its background together,
 * and hide or restore the ad footer. Each share button sends a Share analytics event, passes a
 * fixed comment plus the optional image at ImagePath to Twitter, Line, Facebook or Instagram, and
 * then closes the menu. ImagePath is shared state: Instagram creates the file by copying a bundled
 * PNG when the path is empty, and OpenMenu and OnDestroy delete the file it names.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// シェアメニュー制御
/// </summary>
public class ShareMenu : MonoBehaviour
{
    /// <summary>
    /// メニュー
    /// </summary>
    public GameObject Menu;

    /// <summary>
    /// 背景
    /// </summary>
    public GameObject Bg;

    /// <summary>
    /// 画像パス
    /// </summary>
    public string ImagePath { get; set; }

    // Use this for initialization
    void Start()
    {
    }
	
	// Update is called once per frame
	void Update()
    {
    }

    /// <summary>
    /// Runs when the component is destroyed and removes any file still named by ImagePath.
    /// </summary>
    public void OnDestroy()
    {
        // Every exception from the delete is discarded, so teardown always continues.
        try
        {
            // インスタグラム送信前に残っていたらキャンセルされているので削除
            if ((this.ImagePath != null) && (this.ImagePath.Length > 0))
            {
                File.Delete(this.ImagePath);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// メニューを開く
    /// </summary>
    public void OpenMenu()
    {
        // フェード中は押せない
        if (Singleton<FadeManager>.Instance.IsTransition == false)
        {
            // The menu opens only while FadeManager reports IsTransition as true; otherwise the
            // tap is ignored.
            return;
        }

        if ((Menu != null) && (Bg != null))
        {
            Menu.SetActive(true);
            Bg.SetActive(true);

            // The footer ad is hidden only when both objects exist, and CloseMenu restores it
            // under the same check.
            Advertising.HideAdGenFooter();
        }
        if (this.ImagePath != null)
        {
            // A share image left from an earlier open is deleted and the path cleared, so the next
            // Instagram share builds a fresh copy.
            File.Delete(this.ImagePath);
            this.ImagePath = null;
        }
    }

    /// <summary>
    /// メニューを閉じる
    /// </summary>
    public void CloseMenu()
    {
        if ((Menu != null) && (Bg != null))
        {
            Menu.SetActive(false);
            Bg.SetActive(false);

            Advertising.ShowAdGenFooter();
        }
    }

    /// <summary>
    /// ツイッター
    /// </summary>
    public void Twitter()
    {
        SendAnalytics("Twitter");

        try
        {
            // Reaches the current Android activity through JNI; any exception in this block is
            // swallowed by the catch below, so the menu still closes.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // Setting the package means only the Twitter app can receive this SEND intent.
            intentObject.Call<AndroidJavaObject>("setPackage", "com.twitter.android");
            intentObject.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");

            intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", Define.SHARE_TWITTER_COMMENT);

            if ((this.ImagePath != null) && (this.ImagePath.Length > 0))
            {
                intentObject.Call<AndroidJavaObject>("setType", "image/*");
                intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + this.ImagePath));
            }
            else
            {
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            }

            objActivity.Call("startActivity", intentObject);
            intentObject.Dispose();
            objActivity.Dispose();
        }
        catch (System.Exception)
        {
        }

        CloseMenu();
    }

    /// <summary>
    /// Line
    /// </summary>
    public void Line()
    {
        SendAnalytics("Line");

        // ImagePath is passed without any check here, so it may be null or empty.
        Plugins.ShareLine(Define.SHARE_LINE_COMMENT, this.ImagePath);
        CloseMenu();
    }
    
    /// <summary>
    /// FB
    /// </summary>
    public void Facebook()
    {
        SendAnalytics("Facebook");

        // When already logged in, the feed is posted at once. Otherwise login is requested with
        // email and publish permissions, and LoginCallback posts the feed. CloseMenu runs right
        // away in both cases and does not wait for the login.
        if (FB.IsLoggedIn == true)
        {
            FB.Feed(string.Empty, Define.PLAY_STORE_PATH, "BLACK HOLE", string.Empty, Define.SHARE_FACEBOOK_COMMENT, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
        }
        else
        {
            FB.Login("email,publish_actions", LoginCallback);
        }

        CloseMenu();
    }

    /// <summary>
    /// ログインコールバック
    /// </summary>
    /// <param name="result">結果</param>
    void LoginCallback(FBResult result)
    {
        // Separates three outcomes: an error, a cancelled login (no error but still logged out),
        // and success, which posts the feed.
        if (result.Error != null)
        {
            Debug.Log("Error Response:\n" + result.Error);
        }
        else if (FB.IsLoggedIn == false)
        {
            Debug.Log("Login cancelled by Player");
        }
        else
        {
            Debug.Log("Login was successful!");

            if ((this.ImagePath != null) && (this.ImagePath.Length > 0))
            {
                FB.Feed(string.Empty, Define.PLAY_STORE_PATH, "BLACK HOLE", string.Empty, Define.SHARE_FACEBOOK_COMMENT, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
            }
            else
            {
                FB.Feed(string.Empty, Define.PLAY_STORE_PATH, "BLACK HOLE", string.Empty, Define.SHARE_FACEBOOK_COMMENT, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null);
            }
        }
    }

    /// <summary>
    /// Instagram
    /// </summary>
    public void Instagram()
    {
        SendAnalytics("Instagram");

        // With no image yet, the coroutine creates one, shares it and closes the menu; with an
        // image, sharing and closing happen immediately.
        if ((this.ImagePath == null) || (this.ImagePath.Length <= 0))
        {
            StartCoroutine(CreateIconFile());
        }
        else
        {
			Plugins.ShareInstagram(Define.SHARE_INSTAGRAM_COMMENT, this.ImagePath);
            CloseMenu();
        }
    }

    /// <summary>
    /// アイコンファイル作成
    /// </summary>
    /// <returns>待機完了</returns>
    IEnumerator CreateIconFile()
    {
        // The bundled PNG is read through WWW from the streaming assets folder and copied to the
        // persistent data folder, which gives the share target a plain file path.
        WWW www = new WWW(Application.streamingAssetsPath + "/share.png");
        yield return www;

        // jpg じゃダメだった
        this.ImagePath = Application.persistentDataPath + "/share.png";
        File.WriteAllBytes(this.ImagePath, www.bytes);

        // ファイルが書き込まれるのを待機
		while (File.Exists(this.ImagePath) == false)
        {
            // Polls once per frame end until the written file is visible, then hands its path to
            // the Instagram plugin.
            yield return new WaitForEndOfFrame();
        }

		Plugins.ShareInstagram(Define.SHARE_INSTAGRAM_COMMENT, this.ImagePath);
        // Waits one more frame end after the share call before closing the menu.
        yield return new WaitForEndOfFrame();
        CloseMenu();
    }

    /// <summary>
    /// 解析に送る
    /// </summary>
    /// <param name="share">シェアの種類</param>
    void SendAnalytics(string share)
    {
        // The action is "title" when the title scene is loaded and "game" for any other scene. For
        // example, Twitter from the title sends Share, title, Twitter, 0.
        string scene = Application.loadedLevelName.Equals("title") ? "Title" : "Game";
        Singleton<Analytics>.Instance.SendEvent("Share", scene.ToLower(), share, 0);
    }
}
