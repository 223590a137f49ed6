/*
 * Drives the stage-clear panel. OnOpen decides which buttons are usable, and the button handlers
 * either close the panel and hand control back to GameManager or start a timed wait. The wait is a
 * small state machine held in _Exec, which Update calls every frame. Start sets it to the idle
 * ExecWait, OnNext swaps in ExecNextStage, and ExecNextStage swaps back once MAX_WAIT_SEC has
 * passed; only then does it enable PlayButton, whose OnPlay moves to the next stage. While
 * TutorialManager reports a tutorial, most handlers do nothing and UpdateTutorialButton switches
 * Close and NextStageButton each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Clear : MonoBehaviour
{
    public GameObject SelectPanel;
    public GameObject WaitPanel;
    public ScreenShot SS;
    public Slider Gauge;
    public Button PlayButton;
    public Button NextStageButton;
    public Button Close;
    public Button StageSelect;
    public Button SSBtn;
    public Text Percent;
    public Text TextWaiting;
    public Text TextComplate;

    /// <summary>
    /// Per-frame step for the panel's current state; Start sets it before the first Update calls
    /// it.
    /// </summary>
    private Action _Exec;
    /// <summary>
    /// Seconds spent in the next-stage wait; OnNext resets it to 0 and ExecNextStage caps it at
    /// MAX_WAIT_SEC.
    /// </summary>
    private float _Timer;

    private readonly float MAX_WAIT_SEC = 5.0f;
    private readonly float SEC_BLINK = 1.0f;

    private void Start()
    {
        _Exec = ExecWait;
    }

    private void Update()
    {
        _Exec();

        // Runs after the state step on every tutorial frame, so the tutorial can re-enable buttons
        // that OnOpen disabled.
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            UpdateTutorialButton();
        }
    }

    /// <summary>
    /// Idle state: nothing happens until a button handler replaces _Exec.
    /// </summary>
    private void ExecWait()
    {
    }
    
    /// <summary>
    /// 次のステージボタン押下後の時間稼ぎ処理
    /// </summary>
    private void ExecNextStage()
    {
        _Timer += Time.deltaTime;
        // When the wait ends, the timer is clamped so the gauge and text below show exactly 100 %.
        // The state also returns to idle, so this branch runs only once per wait.
        if (_Timer >= MAX_WAIT_SEC)
        {
            _Timer = MAX_WAIT_SEC;
            _Exec = ExecWait;
            PlayButton.interactable = true;
            TextWaiting.gameObject.SetActive(false);
            TextComplate.gameObject.SetActive(true);
        }

        // Example: after 2.5 s the fraction is 0.5, the gauge is half full and the label reads "50
        // %". The int cast truncates, so 2.49 s shows "49 %".
        float percent = _Timer / MAX_WAIT_SEC;
        Gauge.value = percent;
        Percent.text = ((int)(percent * 100)).ToString() + " %";

        // ...の処理（SEC_BLINK 秒間かけて一周する）
        float time_in_loop = _Timer % SEC_BLINK;
        // Example: at _Timer 2.6 the position in the one-second loop is 0.6, and 0.6 × 4 = 2.4
        // truncates to 2, so two dots follow the loading text. The count runs from 0 to 3.
        int dot_num = (int)((time_in_loop / SEC_BLINK) * 4);
        // The text is rebuilt from the base string every frame so that dots do not pile up.
        TextWaiting.text = Define.TEXT_NOW_LOADING;
        for (int i = 0; i < dot_num; ++i)
        {
            TextWaiting.text += ".";
        }
    }

    /// <summary>
    /// クリアパネルを開く
    /// </summary>
    public void OnOpen()
    {
        gameObject.SetActive(true);
        SelectPanel.SetActive(true);
        WaitPanel.SetActive(false);

        // Enabled by default, then disabled if the current stage is the last one or the next stage
        // is not released in the save data.
        NextStageButton.interactable = true;
        if (Singleton<GameManager>.Instance.StageNo >= Define.MAX_STAGE)
        {
            NextStageButton.interactable = false;
        }
        else
        {
            // Reached only when StageNo is below MAX_STAGE, so StageNo + 1 is at most MAX_STAGE.
            if (!Singleton<SaveManager>.Instance.Stage[Singleton<GameManager>.Instance.StageNo + 1].IsReleased)
            {
                NextStageButton.interactable = false;
            }
        }

        // In a tutorial every navigation button starts disabled and IsEndAction tells the tutorial
        // this step is done; outside a tutorial an interstitial ad is shown instead.
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            Singleton<TutorialManager>.Instance.IsEndAction = true;
            Close.interactable = false;
            StageSelect.interactable = false;
            NextStageButton.interactable = false;
            SSBtn.interactable = false;
        }
        else
        {
            Advertising.ShowIMobileInst();
        }
    }

    /// <summary>
    /// 閉じるボタンが押されたときの挙動
    /// </summary>
    public void OnClose()
    {
        // Ignored during a tutorial, which leaves the panel open.
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            return;
        }
        gameObject.SetActive(false);
        Singleton<GameManager>.Instance.RestartBall();

    }

    /// <summary>
    /// 次のステージボタンが押されたときの挙動
    /// </summary>
    public void OnNext()
    {
        // In a tutorial the wait and the ad are skipped and the next stage starts at once.
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            Singleton<GameManager>.Instance.NextStage();
            Singleton<TutorialManager>.Instance.IsEndAction = true;
        }
        else
        {
            SelectPanel.SetActive(false);
            WaitPanel.SetActive(true);
            // Starts the timed wait from zero; ExecNextStage then fills the gauge and re-enables
            // PlayButton when the wait ends.
            _Exec = ExecNextStage;
            _Timer = 0.0f;
            //プログレスバーが回避するまで、次のステージボタンを押せないようにしている
            PlayButton.interactable = false;
            TextWaiting.gameObject.SetActive(true);
            TextComplate.gameObject.SetActive(false);
            Advertising.ShowAdGenRect();
        }
    }

    /// <summary>
    /// ステージセレクトへ戻る
    /// </summary>
    public void OnStageSelect()
    {
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            return;
        }
        
        gameObject.SetActive(false);
        Singleton<GameManager>.Instance.OnReturn();
    }

    /// <summary>
    /// 次のステージをプレイする
    /// </summary>
    public void OnPlay()
    {
        // PlayButton, which calls this, is disabled by OnNext and re-enabled only when the wait
        // ends.
        gameObject.SetActive(false);
        Singleton<GameManager>.Instance.NextStage();
    }

    /// <summary>
    /// Mirrors the tutorial's active-button set onto Close and NextStageButton each frame, toggling
    /// the red highlight objects with them. Each branch fires only when the state differs, so the
    /// highlights switch once per change rather than every frame.
    /// </summary>
    private void UpdateTutorialButton()
    {
        //閉じる
        if (Close.interactable && !Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Close))
        {
            Close.interactable = false;
            Singleton<TutorialManager>.Instance.RedClose.SetActive(false);
        }
        else if (!Close.interactable && Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Close))
        {
            Close.interactable = true;
            Singleton<TutorialManager>.Instance.RedClose.SetActive(true);
        }

        //次の面
        if (NextStageButton.interactable && !Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.NextWorld))
        {
            NextStageButton.interactable = false;
            Singleton<TutorialManager>.Instance.RedNextWorld.SetActive(false);
        }
        else if(!NextStageButton.interactable && Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.NextWorld))
        {
            NextStageButton.interactable = true;
            Singleton<TutorialManager>.Instance.RedNextWorld.SetActive(true);
        }
    }

    /// <summary>
    /// スクリーンショット
    /// </summary>
    public void OnScreenShot()
    {
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            return;
        }
        
        // Closes the panel and restarts the ball before opening the screenshot view, as OnClose
        // does; nothing happens in a tutorial.
        gameObject.SetActive(false);
        Singleton<GameManager>.Instance.RestartBall();
        SS.OnOpenEx();
    }
}
