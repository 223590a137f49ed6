/*
 * Greys out or enables a redo button and runs a redo when it is tapped. Each frame, Update takes
 * the state from the tutorial's active Next button during a tutorial. Otherwise it requires both
 * HistoryManager.IsRedo and GameManager.IsEnableButton, and it calls Enable only on a change.
 * OnTouch checks the same _Enable flag before it redoes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一つ進むボタン
/// </summary>
public class RedoButton : MonoBehaviour
{
	public RawImage Image = null;
	public Text TextBack = null;

	/// <summary>
	/// チュートリアル用のパネル
	/// </summary>
	public GameObject TutorialPanel = null;

	private bool _Enable = false;
	private Button _Button;

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		// _Button must be fetched before Enable runs, because Enable writes its interactable flag.
		// Image and TextBack must be assigned in the inspector.
		_Button = GetComponent<Button>();
		_Button.interactable = false;
		Enable( false );
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// チュートリアル中だったらチュートリアルコマンドを優先
		if( Singleton<TutorialManager>.Instance.IsTutorial )
		{
			if( Singleton<TutorialManager>.Instance.IsTutorial )
			{
				// 不活性→活性
				if( !_Enable && Singleton<TutorialManager>.Instance.IsActiveButton( TutorialCommand.Button.Next ) )
				{
					// Shows the tutorial panel together with the button when the tutorial
					// activates Next, and hides both when it stops doing so.
					TutorialPanel.SetActive( true );
					Enable( true );
				}
					// 活性→不活性
				else if( _Enable && !Singleton<TutorialManager>.Instance.IsActiveButton( TutorialCommand.Button.Next ) )
				{
					TutorialPanel.SetActive( false );
					Enable( false );
				}
				return;
			}
		}
		else
		{
			// 通常の遷移
			bool enable = Singleton<HistoryManager>.Instance.IsRedo && Singleton<GameManager>.Instance.IsEnableButton;
			if( _Enable != enable )
			{
				Enable( enable );
			}
		}
	}


	/// <summary>
	/// タッチ時
	/// </summary>
	public void OnTouch()
	{
		// タッチ不可
		if( !_Enable )
		{
			return;
		}

		// 進めませんリダイレクハイスト終了時
		if( !Singleton<GameManager>.Instance.IsEnableButton )
		{
			return;
		}

		// チュートリアルで解答をタップするパターンをチェック
		if( Singleton<TutorialManager>.Instance.IsTutorial )
		{
			// In a tutorial, a tap only counts when the current step is TapButton with the Next
			// button as its parameter. It then marks the step done and still performs the redo.
			if( Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.TapButton &&
			    (int)Singleton<TutorialManager>.Instance.CurrentParam == (int)TutorialCommand.Button.Next )
			{
				// 完了フラグを立てて成功
				Singleton<TutorialManager>.Instance.IsEndAction = true;
			}
			else
			{
				return;
			}
		}


		// チュートリアルでも通常の遷移でも
		// 決定SE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Decide );
		Singleton<HistoryManager>.Instance.Redo();
	}

	/// <summary>
	/// 有効化指定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void Enable( bool enable )
	{
		_Enable = enable;

		// 有効化するとき
		if( _Enable )
		{
			var color = Image.color;
			color.a = 1.0f;
			Image.color = color;

			color = TextBack.color;
			color.a = 1.0f;
			TextBack.color = color;

			_Button.interactable = true;
		}
		// 無効化するとき
		else
		{
			var color = Image.color;
			// The disabled state is drawn at 25% alpha on both the image and the text back, and
			// the enabled state at full alpha.
			color.a = 0.25f;
			Image.color = color;

			color = TextBack.color;
			color.a = 0.25f;
			TextBack.color = color;

			_Button.interactable = false;
		}
	}
}
