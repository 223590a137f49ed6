/*
 * Title screen controller. On start it sets up IMobile ads, reports the Title screen to analytics,
 * starts the BGM and fades in from black before showing ads. OnStart moves to the stage_select
 * scene after hiding ads, disconnecting analytics and fading to black. The Debug methods rewrite
 * save data to unlock or clear stages.
 */
using UnityEngine;

/// <summary>
/// タイトル
/// </summary>
public class Title : MonoBehaviour
{
	// Use this for initialization
	void Start()
    {
        // 認証
        Advertising.SetupIMobile();

        Singleton<Analytics>.Instance.SendScreen("Title");

        // BGM
        Singleton<SoundManager>.Instance.PlayBgm(0.5f);

        // フェード
        if (Singleton<FadeManager>.Instance.GetFade() == FadeManager.Fade.FadeOut)
        {
			// The fade-in runs only when the previous scene left the screen faded out. The footer
			// and IMobile ads appear in the completion callback, after the fade has finished.
			Singleton<FadeManager>.Instance.BlackIn(0.5f, () => {
                Advertising.ShowAdGenFooter();
                Advertising.SetVisibleIMobile(true); // このタイミングで表示(ホーム画面、ゲームオーバー画面であらしい)
            });
        }
        else
        {
            // With no pending fade-out, only the footer is shown and IMobile visibility is left
            // unchanged.
            Advertising.ShowAdGenFooter();
        }
    }

	// Update is called once per frame
	void Update()
    {
	}

    public void OnGUI()
    {
    }

    /// <summary>
    /// スタート
    /// </summary>
    public void OnStart()
    {
        // フェード中は押せない
        if (Singleton<FadeManager>.Instance.IsTransition == false)
        {
            // Same guard as the share menu: taps are ignored unless IsTransition is true.
            return;
        }

        // BGM
        Singleton<SoundManager>.Instance.StopBgm(1.5f);
        // StopBgm gets the same 1.5 value as the BlackOut below, so the music stop and the fade
        // use one duration.
        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Start);

        // アイMobile非表示（フェード中とゲーム中には表示しないように）
        Advertising.SetVisibleIMobile(false);
        Advertising.HideAdGenFooter();

        // アナリティクス通信切断
        Singleton<Analytics>.Instance.Disconnect();

        // フェード
		Singleton<FadeManager>.Instance.BlackOut(1.5f, () => {
            // The scene changes only in the BlackOut completion callback, after the fade ends.
            Application.LoadLevel("stage_select");
        });
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// ウオールアド
    /// </summary>
    public void OnWallAd()
    {
        Plugins.OpenWall(Define.APPLIPROMATION_APP_KEY);
    }

    // デバッグ用
    /// <summary>
    /// セーブファイル初期化
    /// </summary>
    public void DebugSaveInit()
    {
        Singleton<SaveManager>.Instance.InitData();
    }

    /// <summary>
    /// セーブファイル全ステージ初期化
    /// </summary>
    public void DebugSaveAllOpen()
    {
        Singleton<SaveManager>.Instance.InitData();

        SaveManager.StageData[] stage = Singleton<SaveManager>.Instance.Stage;

        // Stage indices start at 1, so stage[0] keeps what InitData set; both loops include their
        // upper bound.
        for (int i = 1; i <= Define.MAX_STAGE; ++i)
        {
            stage[i].IsReleased = true;
        }
        for (int i = Define.START_BONUS_STAGE; i <= Define.START_BONUS_STAGE + Define.MAX_BONUS_STAGE; ++i)
        {
            stage[i].IsReleased = true;
        }

        // Both tutorial flags are set and the data is saved, so the unlock persists.
        Singleton<SaveManager>.Instance.Config.IsTutorial1 = true;
        Singleton<SaveManager>.Instance.Config.IsTutorial2 = true;
        Singleton<SaveManager>.Instance.Save();
    }

    /// <summary>
    /// セーブファイル全ステージクリア初期化
    /// </summary>
    public void DebugSaveAllClear()
    {
        Singleton<SaveManager>.Instance.InitData();

        SaveManager.StageData[] stage = Singleton<SaveManager>.Instance.Stage;

        for (int i = 1; i <= Define.MAX_STAGE; ++i)
        {
            // Normal stages are released, hinted and cleared; the bonus stages below are only
            // released.
            stage[i].IsReleased = true;
            stage[i].IsHint = true;
            stage[i].IsClear = true;
        }
        for (int i = Define.START_BONUS_STAGE; i <= Define.START_BONUS_STAGE + Define.MAX_BONUS_STAGE; ++i)
        {
            stage[i].IsReleased = true;
        }

        Singleton<SaveManager>.Instance.Config.IsTutorial1 = true;
        Singleton<SaveManager>.Instance.Config.IsTutorial2 = true;
        Singleton<SaveManager>.Instance.Save();
    }
}
