/*
 * Shows the answer to the current stage as a captured image, unlocked per stage by watching a
 * rewarded video once, with the unlock saved through SaveManager. OnStart captures the answer into
 * AnswerTex. OnHint sets _Exec to ExecStart, which opens the panel and either goes to ExecViewHint
 * for an unlocked stage or shows Step1 and waits. OnWatch plays the video, and completion records
 * the unlock and moves to ExecViewHint, which builds the sprite and shows Step3. GameManager.IsGUI
 * blocks OnHint until OnClose clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class Hint : MonoBehaviour
{
    public Texture2D AnswerTex;
    public Image Image;
    public Canvas Hud;
    public RectTransform Header;
    public RectTransform StageNumber;
    public RectTransform Footer;
    public GameObject Step1;
    public GameObject Step2;
    public GameObject Step3;
    public GameObject Bg;
    public GameObject Failed;
    private RenderTexture _RenderTex;

    private Action _Exec;
    /// <summary>
    /// Set by the load callback; OnWatch plays the video only when this is true.
    /// </summary>
    private bool _IsLoadVideo;
    /// <summary>
    /// Set by the load-failure callback or after a 5 second wait; once set, OnWatch shows the hint
    /// without a video.
    /// </summary>
    private bool _IsFailedVideo;

    private float _Timer;

    public Text MovieText;

    private void Start()
    {
        _Exec = ExecWait;
        // Video callbacks are registered and a video preloaded only for stages whose hint is not
        // unlocked yet.
        if (!Singleton<SaveManager>.Instance.Stage[Singleton<GameManager>.Instance.StageNo].IsHint)
        {
            AdstirVideoReward.OnLoad = OnLoad;
            AdstirVideoReward.OnFailToLoad = OnFailToLoad;
            AdstirVideoReward.OnComplete = OnComplete;
            AdstirVideoReward.OnCancel = OnCancel;
            AdstirVideoReward.Load(Define.ADSTIR_SPOT);
        }
    }

    private void Update()
    {
        _Exec();
    }

    private void ExecWait()
    {
    }

    private void ExecStart()
    {
        EnableChild(true);
        Step1.SetActive(false);
        Step2.SetActive(false);
        Step3.SetActive(false);
        // Stage already unlocked: the hint is shown on the next frame without any video.
        if (Singleton<SaveManager>.Instance.Stage[Singleton<GameManager>.Instance.StageNo].IsHint)
        {
            //見たことがある場合
            _Exec = ExecViewHint;
        }
        else
        {
            Advertising.ShowAdGenRect();
            _Exec = ExecWait;
            Step1.SetActive(true);
        }
    }

    private void ExecWatchMovie()
    {
        _Timer += Time.deltaTime;
        // Five-second countdown. For example, at 1.2 s the label shows ceil(3.8) = 4. When the
        // time is up the hint is unlocked, saved and shown.
        if (_Timer >= 5.0f)
        {
            _Exec = ExecViewHint;
            Step1.SetActive(false);
            Step2.SetActive(false);
            Singleton<SaveManager>.Instance.Stage[Singleton<GameManager>.Instance.StageNo].IsHint = true;
            Singleton<SaveManager>.Instance.Save();
        }

        MovieText.text = Mathf.CeilToInt(5.0f - _Timer).ToString();
    }

    private void ExecViewHint()
    {
        Image.sprite =
            Sprite.Create(AnswerTex, new Rect(0, 0, AnswerTex.width, AnswerTex.height), new Vector2(0.5f, 0.5f));

        //spriteの拡大/縮小を縦横比を保って行う処理
        var imageWidth = ((RectTransform)Image.transform).rect.width;
        // The capture is screen-wide, so scaling its height by image width over screen width keeps
        // the aspect ratio. For example, a 540 wide image on a 1080 pixel screen gives 0.5, and a
        // 1400 pixel capture becomes 700 tall.
        float width_ratio = imageWidth / Screen.width;
        var spriteTransform = ((RectTransform) Image.transform);
        spriteTransform.sizeDelta = new Vector2(((RectTransform)Image.transform).rect.width, AnswerTex.height * width_ratio);

        Step3.SetActive(true);
        // Returns to idle so the sprite is created only once per opening.
        _Exec = ExecWait;

        Singleton<Analytics>.Instance.SendEvent("Hint", "hint", Define.StageName(Singleton<GameManager>.Instance.StageNo), 0);
    }

    /// <summary>
    /// ヒントパネルが開く通知
    /// </summary>
    public void OnStart()
    {
        StartCoroutine(StartAnswerScreenShot());
    }

    /// <summary>
    /// ヒントボタン押下
    /// </summary>
    public void OnHint()
    {
        // Ignored while another GUI holds the flag; otherwise this panel claims it until OnClose.
        if (Singleton<GameManager>.Instance.IsGUI)
        {
            return;
        }
        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
        _Exec = ExecStart;
        Singleton<GameManager>.Instance.IsGUI = true;
        // The backdrop is shown only when the failure panel is not already covering the screen.
        Bg.SetActive(!Failed.activeSelf);
        Advertising.HideAdGenRect();
    }

    /// <summary>
    /// 閉じるボタン押下
    /// </summary>
    public void OnClose()
    {
        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Cancel);
        EnableChild(false);
        Step1.SetActive(false);
        Step2.SetActive(false);
        Step3.SetActive(false);
        Singleton<GameManager>.Instance.IsGUI = false;
        Advertising.HideAdGenRect();

        // Restores the failure panel's banner at the same position Failed.OnOpen uses, since the
        // line above hid it.
        if (Failed.activeSelf)
        {
            Advertising.ShowAdGenRect();
            Advertising.ChangePosAdGenRect(750);
        }
    }

    public void OnWatch()
    {
        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
        Advertising.HideAdGenRect();
        // Three cases: a loaded video plays; a failed load shows the hint without recording an
        // unlock; otherwise a new load starts and WaitLoadVideo decides.
        if (_IsLoadVideo)
        {
            AdstirVideoReward.Show(Define.ADSTIR_SPOT);
        }
        else
        {
            if (_IsFailedVideo)
            {
                _Exec = ExecViewHint;
                Step1.SetActive(false);
                Step2.SetActive(false);
                return;
            }

            AdstirVideoReward.Load(Define.ADSTIR_SPOT);
            StartCoroutine(WaitLoadVideo());
        }
    }

    /// <summary>
    /// 回答画面をスナップショットして読み込んでおく
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartAnswerScreenShot()
    {
        // The HUD is hidden and the main camera is redirected into a screen-sized render texture,
        // so the capture holds only the scene.
        Hud.enabled = false;
        _RenderTex = new RenderTexture(Screen.width, Screen.height, 24);
        _RenderTex.enableRandomWrite = false;
        Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        camera.targetTexture = _RenderTex;

        yield return new WaitForEndOfFrame();

        // UI heights are in reference-layout units and are scaled to pixels; e.g. a 100 unit
        // header at BASE_SCREEN_HEIGHT 1920 on a 3840 pixel screen is 200 pixels.
        float header = Header.rect.height * Screen.height / Define.BASE_SCREEN_HEIGHT;
        float stage = StageNumber.rect.height * Screen.height / Define.BASE_SCREEN_HEIGHT;
        float footer = Footer.rect.height * Screen.height / Define.BASE_SCREEN_HEIGHT; 
        // The capture keeps only the strip between the footer and the header plus stage number
        // bars.
        int height =(int)(Screen.height - (header + stage + footer));
        RenderTexture.active = _RenderTex;
        camera.Render();
        AnswerTex = new Texture2D(Screen.width, height, TextureFormat.RGB24, false);
        // Reading starts footer pixels up, which skips the footer bar; pixels come from
        // RenderTexture.active, set above.
        AnswerTex.ReadPixels(new Rect(0, footer, Screen.width, height), 0, 0);
        AnswerTex.Apply();
        // Camera output and the HUD are restored once the pixels are copied.
        camera.targetTexture = null;
        Hud.enabled = true;
    }

    /// <summary>
    /// Switches every direct child object on or off; ExecStart and OnClose use it to show or hide
    /// the whole panel.
    /// </summary>
    private void EnableChild(bool enable)
    {
        //子オブジェクトすべてのレンダラーをON/OFF切り替え
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            child.gameObject.SetActive(enable);
        }
    }

    private IEnumerator WaitLoadVideo()
    {
        float timer = 0.0f;
        // Polls each frame until a callback reports a load or a failure; after 5 seconds of
        // accumulated frame time the load counts as failed.
        while (!_IsLoadVideo && !_IsFailedVideo)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (timer >= 5.0f)
            {
                _IsFailedVideo = true;
            }
        }

        if (_IsLoadVideo)
        {
            AdstirVideoReward.Show(Define.ADSTIR_SPOT);
        }
        else if (_IsFailedVideo)
        {
            // Falls back to showing the hint, as OnWatch does, without saving the unlock.
            _Exec = ExecViewHint;
            Step1.SetActive(false);
            Step2.SetActive(false);
        }
    }

    //アドスターのコールバック++++++++++++++++++++++++++++++++++++++++++++++++
    void OnLoad(int spot)
    {
        _IsLoadVideo = true;
    }

    /// <summary>
    /// 動画が読み込めなかった
    /// </summary>
    /// <param name="spot"></param>
    void OnFailToLoad(int spot)
    {
        _IsFailedVideo = true;
        print("adstir : OnFailToLoad");
    }

    /// <summary>
    /// 動画閲覧完了
    /// </summary>
    /// <param name="spot"></param>
    void OnComplete(int spot)
    {
        _Exec = ExecViewHint;
        Step1.SetActive(false);
        Step2.SetActive(false);
        // Recording the unlock makes later openings for this stage go straight to the hint.
        Singleton<SaveManager>.Instance.Stage[Singleton<GameManager>.Instance.StageNo].IsHint = true;
        Singleton<SaveManager>.Instance.Save();
    }

    /// <summary>
    /// 動画のキャンセル
    /// </summary>
    /// <param name="spot"></param>
    public void OnCancel(int spot)
    {
        // Cancelling the video closes the whole panel without unlocking the hint.
        OnClose();
    }

    /// <summary>
    /// 動画が閉じられた
    /// </summary>
    /// <param name="spot"></param>
    public void OnClose(int spot)
    {
        OnClose();
    }
}
