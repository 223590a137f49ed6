using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戻るボタン制御
/// </summary>
public class UndoButton : MonoBehaviour
{
    /// <summary>
    /// イメージ
    /// </summary>
    public RawImage Image;

    /// <summary>
    /// テキスト「戻る」
    /// </summary>
    public Text TextBack;

    /// <summary>
    /// チュートリアルパネル
    /// </summary>
    public GameObject TutorialPanel;

    /// <summary>
    /// 有効かどうか
    /// </summary>
    bool _Enable = false;

    /// <summary>
    /// ボタン本体
    /// </summary>
    Button _Button;

	// Use this for initialization
	void Start()
    {
        // _Button must be fetched before Enable, which sets its interactable flag. Image and
        // TextBack must be assigned in the inspector.
        _Button = GetComponent<Button>();
        _Button.interactable = false;
        Enable(false);
	}

	// Update is called once per frame
	void Update()
    {
        // チュートリアル中は常にフラグを見る
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            // During the tutorial the button follows the tutorial's Back flag, and the tutorial
            // panel toggles with it. Enable runs only when the state changes.
            if ((_Enable == false)
             && Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Back))
            {
                // チュートリアル中でかつ有効化指示の場合
                TutorialPanel.SetActive(true);
                Enable(true);
            }
            else if ((_Enable == true)
             && (Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Back) == false))
            {
                // チュートリアル中でかつ無効化指示の場合
                TutorialPanel.SetActive(false);
                Enable(false);
            }
        }
        else
        {
            // チュートリアル中ではない
            // フラグが変更になったら通知
            bool enable = Singleton<HistoryManager>.Instance.IsUndo && Singleton<GameManager>.Instance.IsEnableButton;
            // Outside the tutorial, the button is usable only when history has an undo step and
            // the game accepts buttons. Colours are reapplied only on a change.
            if (_Enable != enable)
            {
                Enable(enable);
            }
        }
	}

    /// <summary>
    /// タッチ
    /// </summary>
    public void OnTouch()
    {
        // 有効でなければタッチしていない
        if (_Enable == false)
        {
            return;
        }

        // Checked again on tap, because the state in Update may be a frame old.
        if (Singleton<GameManager>.Instance.IsEnableButton == false)
        {
            return;
        }

        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            // チュートリアル中
            if ((Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.TapButton)
             && ((int)Singleton<TutorialManager>.Instance.CurrentParam == (int)TutorialCommand.Button.Back))
            {
                // During the tutorial, only a TapButton command for the Back button accepts this tap.
                // It marks the tutorial action as done and then undoes.
                Singleton<TutorialManager>.Instance.IsEndAction = true;
            }
            else
            {
                // 指示されていないボタンは押させない
                return;
            }
        }

        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
        Singleton<HistoryManager>.Instance.Undo();
    }

    /// <summary>
    /// 押せるようにする
    /// </summary>
    /// <param name="enable">押せるかどうか</param>
    void Enable(bool enable)
    {
        _Enable = enable;

        if (_Enable == true)
        {
            // チュートリアルからの場合を考慮してボタンとパネルは変更する

            // 明るくする
            Color col;
            col = Image.color;
            // Only alpha changes: 1.0 when active, 0.25 when inactive. The RGB values set in the
            // scene are kept.
            col.a = 1.0f;
            Image.color = col;

            // 不透明
            col = TextBack.color;
            col.a = 1.0f;
            TextBack.color = col;

            // ボタン有効
            _Button.interactable = true;
        }
        else
        {
            // 暗くする
            Color col;
            col = Image.color;
            col.a = 0.25f;
            Image.color = col;

            // 半透明
            col = TextBack.color;
            col.a = 0.25f;
            TextBack.color = col;

            // ボタン無効
            _Button.interactable = false;
        }
    }
}
