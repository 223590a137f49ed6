/*
 * Drives one footer button that selects a part type in GameManager and keeps the button's count
 * text, preview mesh, pressed texture and tutorial highlight in step. Start reads the first count,
 * and only a positive count turns on _IsUpdate. With zero parts the button is disabled and every
 * later handler returns at once. OnGUI polls the count and GameManager's current selection.
 * OnTouchDown, OnTouchRelease and OnPointerExit share _IsTouchDown to tell a press that cancels a
 * selected panel from one that selects it.
 */
using UnityEngine;
using UnityEngine.UI;

/// @brief	直線格子の本数表示
public class PartsPanel : MonoBehaviour
{
	/// @brief	パーツの種類
	public Define.Parts Parts;

	/// @brief	更新するか
	private bool _IsUpdate;

	/// @brief	更新用
	private int _OldNum;

	/// @brief	個数テキスト
	private Text _Num;

	/// @brief	タッチした
	private bool _IsSelected;

	/// @brief	画像
	private RawImage _Image;

	/// @brief	メッシュ
	private GameObject _Mesh;

	/// <summary>
	/// Set by OnTouchDown and cleared after each release or pointer exit. A release with this set
	/// on a selected panel cancels the selection.
	/// </summary>
	private bool _IsTouchDown;

	private GameObject _DisablePanel;

	private bool _IsTutorialEnable;


	/// ステージ開始
	private void Start()
	{
		_Num = transform.FindChild( "num" ).GetComponent<Text>();
		_Mesh = transform.FindChild( "mesh" ).gameObject;
		_DisablePanel = transform.FindChild( "disable" ).gameObject;

		// パネル取得
		int num;
		Singleton<GameManager>.Instance.GetPartsInfo( Parts, out num );

		// 初期テキストを作成
		if( num > 0 )
		{
			// 個数がある場合
			_Num.text = num.ToString();
			// Only this branch turns on _IsUpdate and fetches _Image. A panel that starts with
			// zero parts therefore never reacts to touches or count changes afterwards.
			_IsUpdate = true;
			_OldNum = num;
			_Image = GetComponent<RawImage>();
			_Mesh.SetActive( true );
		}
		else
		{
			// ボタンを無効化
			Button button = GetComponent<Button>();
			if( button != null )
			{
				button.enabled = false;
			}
			_Mesh.SetActive( false );
		}


		if( Singleton<TutorialManager>.Instance.IsTutorial )
		{
			_DisablePanel.SetActive( true );
		}
	}

	/// 更新時
	private void Update()
	{
		if( !_IsUpdate )
		{
			return;
		}

		// パーツの更新
		if( _IsSelected )
		{
			Singleton<GameManager>.Instance.UpdatePartsPanel( Parts );
		}
	}
		   

	/// <summary>
	/// OnGUI can run several times per frame. Comparing with _OldNum limits text and mesh changes
	/// to real count changes: for example, going from 1 to 0 clears the text and drops the
	/// selection.
	/// </summary>
	public void OnGUI()
	{
		if( !_IsUpdate )
		{
			return;
		}

		// 直線格子取得
		int num;
		Singleton<GameManager>.Instance.GetPartsInfo( Parts, out num );

		// テキストを更新
		if( num != _OldNum )
		{
			_OldNum = num;

			// 数が０以上かどうか
			if( num > 0 )
			{
				// 個数のみ表示
				_Num.text = num.ToString();

				// パーツメッシュ表示
				_Mesh.SetActive( true );
			}
			else
			{
				/// 個数非表示
				_Num.text = string.Empty;

				// 選択中だったらキャンセル
				Singleton<GameManager>.Instance.DisableSelectingParts();

				// パーツメッシュ非表示
				_Mesh.SetActive( false );
			}
		}

		// 選択している
		if( _IsSelected && !Singleton<GameManager>.Instance.IsSelectingParts( Parts ) )
		{
			// GameManager no longer selects this part, so the pressed texture goes back to the
			// normal footer texture.
			_IsSelected = false;
			if( _Image != null )
			{
				_Image.texture = Resources.Load<Texture>( Define.TEXTURE_BTN_FOOTER );
			}
		}
		else if( !_IsSelected && Singleton<GameManager>.Instance.IsSelectingParts( Parts ) )
		{
			// 選択されているかどうか
			_IsSelected = true;
			if( _Image != null )
			{
				_Image.texture = Resources.Load<Texture>( Define.TEXTURE_BTN_FOOTER_PUSH );
			}
		}

		// チュートリアル中は赤パネルを適切に表示する
		if( Singleton<TutorialManager>.Instance.IsTutorial )
		{
			if( !_IsTutorialEnable && !_IsSelected && IsTutorialTarget() )
			{
				// 赤パネル表示
				_IsTutorialEnable = true;
				Singleton<TutorialManager>.Instance.RedPartsPanel.SetActive( true );
				RectTransform rect = Singleton<TutorialManager>.Instance.RedPartsPanel.GetComponent<RectTransform>();
				Vector2 pos = rect.anchoredPosition;
				// Places the highlight by tutorial parameter: param 0 gives x = 90 + 1 × 180 =
				// 270, and param 1 gives 450.
				pos.x = 90.0f + ((int)Singleton<TutorialManager>.Instance.CurrentParam + 1) * 180.0f;
				rect.anchoredPosition = pos;
				_DisablePanel.SetActive( false );
			}
			else if( _IsTutorialEnable && !IsTutorialTarget() )
			{
				// 赤パネル非表示
				_IsTutorialEnable = false;
				Singleton<TutorialManager>.Instance.RedPartsPanel.SetActive( false );
				_DisablePanel.SetActive( true );
			}
		}
	}

	/// パネルタッチ時
	private void OnTouchPanel()
	{
		if( !_IsUpdate )
		{
			return;
		}

		// 直線格子取得
		int num = 0;
		Singleton<GameManager>.Instance.GetPartsInfo( Parts, out num );
		// Selecting needs a positive current count and a panel that is not yet selected.
		// GameManager is told first, and the texture, sound and tutorial progress follow.
		if( !_IsSelected && num > 0 )
		{
			_IsSelected = true;
			Singleton<GameManager>.Instance.OnPartsPanel( Parts );
			if( _Image != null )
			{
				_Image.texture = Resources.Load<Texture>( Define.TEXTURE_BTN_FOOTER_PUSH );
			}

			// SE
			Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Decide );

			// チュートリアルのアクション処理
			if( IsTutorialTarget() )
			{
				// Marks the tutorial step as done when this panel is the part that the current
				// TapPanel step asks for.
				Singleton<TutorialManager>.Instance.IsEndAction = true;
			}
		}
	}

	/// <summary>
	/// チュートリアルの通過対象かどうか
	/// </summary>
	/// <returns><c>true</c>, if tutorial target was ised, <c>false</c> otherwise.</returns>
	private bool IsTutorialTarget()
	{
		if( Singleton<TutorialManager>.Instance.IsTutorial &&
		    Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.TapPanel )
		{
			int id = (int)Singleton<TutorialManager>.Instance.CurrentParam;

			// Tutorial param 0 targets HalfSlope, param 1 targets HalfBlock; no other part is
			// ever a tutorial target.
			if( Parts == Define.Parts.HalfSlope && id == 0 )
			{
				return true;
			}
			else if( Parts == Define.Parts.HalfBlock && id == 1 )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 離した時
	/// </summary>
	public void OnTouchRelease()
	{
		if( !_IsUpdate )
		{
			return;
		}

        // チュートリアルなので更新無し
		if( Singleton<TutorialManager>.Instance.IsTutorial && !IsTutorialTarget() )
		{
			// During a tutorial, releases on panels that are not the current target are ignored,
			// and _IsTouchDown is left unchanged.
			return;
		}

        // A press that began on an already selected panel cancels it. Any other release, even one
        // with no recorded press, goes to OnTouchPanel, which only selects when nothing is
        // selected yet and parts remain.
        if( _IsSelected && _IsTouchDown )
        {
            // キャンセル 
            _IsSelected = false;
            Singleton<GameManager>.Instance.DisableSelectingParts();
            if( _Image != null )
            {   
                _Image.texture = Resources.Load<Texture>( Define.TEXTURE_BTN_FOOTER );
            }
            // SE
            Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Cancel);
        }
        else  
        {
            OnTouchPanel();
        }
		_IsTouchDown = false;
	}

	/// <summary>
	/// 押した時
	/// </summary>
	public void OnTouchDown()
	{
		if( !_IsUpdate )
		{
			return;
		}

		// チュートリアルでも押した時も反応するように
		if( Singleton<TutorialManager>.Instance.IsTutorial && !IsTutorialTarget() )
		{
			return;
		}
		_IsTouchDown = true;
	}

	/// <summary>
	/// ポインタアウト
	/// </summary>
	public void OnPointerExit()
	{
		if( !_IsUpdate )
		{
			return;
		}

		// Dragging out of the panel while pressed selects it at once. The flag is then cleared, so
		// a later release finds the panel already selected and OnTouchPanel changes nothing.
		if( _IsTouchDown )
		{
			OnTouchPanel();
		}
		_IsTouchDown = false;
	}
}
