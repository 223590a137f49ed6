/*
 * Builds the stage select screen and handles its menus, stage unlock rewards and paged horizontal
 * scrolling. Start creates one row prefab per five stages and adds a bonus panel before every
 * tenth stage and at the end. It places these under the page scroll objects and wires each
 * released stage to OnTouchStage. Page changes run through _PageNum, _IsScroll and the _Update
 * delegate, which is swapped between a no-op and the left or right scroll step. _PageNum and
 * _ScrollBarValue are static, so they survive leaving and re-entering the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// ステージ選択画面
/// </summary>
public class StageSelect : MonoBehaviour
{
	private static readonly int MaxPage = 4;

	/// <summary>
	/// ページ
	/// </summary>
	private class PageData
	{
		/// <summary>
		/// スクロール
		/// </summary>
		public Transform Scroll;

		/// <summary>
		/// ON
		/// </summary>
		public GameObject On;

		/// <summary>
		/// OFF
		/// </summary>
		public GameObject Off;
	}

	private static int _PageNum = 0;

	/// <summary>
	/// ステージボタン列数
	/// </summary>
	private static readonly int Row = 5;

	/// <summary>
	/// スクロールステージボタン
	/// </summary>
	public Transform ScrollViewContext = null;

	/// <summary>
	/// 拡張メニュー
	/// </summary>
	public GameObject MenuExt = null;

	/// <summary>
	/// 確認メニュー
	/// </summary>
	public GameObject MenuConfirm = null;

	/// <summary>
	/// 広告表示もしない切り替えパネル
	/// </summary>
	public GameObject NotAdPanel = null;

	/// <summary>
	/// ページボタン
	/// </summary>
	public GameObject PageButton = null;

	/// <summary>
	/// タイトル
	/// </summary>
	public Text TextTitle = null;

	/// <summary>
	/// スクロールバー
	/// </summary>
	public Scrollbar ScrollBar = null;

	/// <summary>
	/// ステージボタン
	/// </summary>
	private Button[] _ButtonArray = new Button[Define.MAX_STAGE];

	/// <summary>
	/// Static so that the value saved by OnTouchStageOK is restored by InitBar the next time the
	/// scene loads. The value 1.0 is used on first entry.
	/// </summary>
	private static float _ScrollBarValue = 1.0f;

	/// <summary>
	/// スクロール速度
	/// </summary>
	private static readonly float ScrollSpeed = 3500f;

	/// <summary>
	/// ページデータ
	/// </summary>
	private PageData[] _Page = new PageData[MaxPage];

	/// <summary>
	/// True from the start of a page change until the scroll step snaps to the target page.
	/// OnScroll and OnPageButton ignore input while it is set.
	/// </summary>
	private bool _IsScroll = false;

	/// <summary>
	/// 更新
	/// </summary>
	private Action _Update = () => { return; };

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		// ページボタンの位置計算用データ
		for( var i = 0; i < MaxPage; i++ )
		{
			_Page[i] = new PageData();

			string path = string.Format( "page{0}", i );

			// スクロールのワールド座標
			_Page[i].Scroll = ScrollViewContext.FindChild( path );

			// Each page needs a child named page{i} under both ScrollViewContext and PageButton,
			// and that page button needs children named on and off.
			Transform pageButton = PageButton.transform.FindChild( path );

			// ページボタンのOnとOff
			_Page[i].On = pageButton.FindChild( "on" ).gameObject;
			_Page[i].Off = pageButton.FindChild( "off" ).gameObject;
		}

		// ステージ出現/非出現のプレハブ
		var prefab  = Resources.Load( Define.PATH_PREFAB_PANEL_STAGE ) as GameObject;
		var prefab_bonus = Resources.Load( Define.PATH_PREFAB_PANEL_STAGE_BONUS ) as GameObject;

		// ステージセーブデータ
		SaveManager.StageData[] save = Singleton<SaveManager>.Instance.Stage;

		// ボーナスステージ番号
		int bonus_no = Define.START_BONUS_STAGE;

		// ステージ親
		GameObject parent = null;

		// ボーナスステージの表示
		Action<int> initBonus = ( no ) =>
		{
			// ボーナスステージパネル
			parent = GameObject.Instantiate( prefab_bonus, Vector3.zero, Quaternion.identity ) as GameObject;

			// Two bonus panels go on each page: the first two bonus numbers go to page 0, the next
			// two to page 1. Page 0 thus holds stages 1–10, a bonus, stages 11–20, then a bonus.
			int index = ( no - Define.START_BONUS_STAGE )  / 2;
			parent.transform.SetParent( _Page[index].Scroll, false );
	

			// ステージ開放チェック
			if( save[bonus_no].IsReleased )
			{
				// ボーナスステージ可能状態（出現パネル）
				Transform tr = parent.transform.FindChild( "bonus" );
				if( tr != null )
				{
					tr.gameObject.SetActive( true );

					// ボタン
					Button button = tr.GetComponent<Button>();
					// The listener captures this lambda's own no parameter, so each bonus button
					// opens the number it was built with.
					button.onClick.AddListener( () => { OnTouchStage( no ); } );
				}
			}
			else
			{
				// ボーナスステージ不可能状態（非出現パネル）
				Transform tr = parent.transform.FindChild( "lock" );
				if( tr != null )
				{
					tr.gameObject.SetActive( true );
				}
			}

			// リリースステージ番号更新
			++bonus_no;
		};


		// pageは0から開始
		// ステージ表示
		for( int i = 0; i < Define.MAX_STAGE; ++i )
		{
			// ページジャンプ
			int column = i % Row;
			if( column == 0 )
			{
				// 親
				if( i != 0 && ( i % 10 ) == 0 )
				{
					// Runs when column is 0 and i is a nonzero multiple of 10, for example i = 10
					// and 20, before the next row is created. The final bonus is added after the
					// loop.
					initBonus( bonus_no );
				}

				// A new row prefab is created every five stages, since Row is 5. Its children
				// panel_stage_child0 to panel_stage_child4 hold the stages.
				parent = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;

				// Twenty stages go on each page, so i = 0..19 go to page 0 and i = 20..39 to page
				// 1.
				int index = i / 20;
				parent.transform.SetParent( _Page[index].Scroll, false );
			}

			// ステージパネル
			Transform panel = parent.transform.FindChild( "panel_stage_child" + column );
			panel.gameObject.SetActive( true );

			// ステージ番号
			int stage_no = i + 1;	

			// ステージ開放チェック
			if( save[stage_no].IsReleased )
			{
				// ステージ可能状態（出現パネル）
				Transform tf_release = panel.FindChild( "release" );
				tf_release.gameObject.SetActive( true );

				// ボタン
				Button button = tf_release.GetComponent<Button>();
				// stage_no is declared inside the loop, so each listener keeps its own stage
				// number rather than the last one.
				button.onClick.AddListener( () => { OnTouchStage( stage_no ); } );
				// _ButtonArray is zero-based, holding stage i + 1 at index i, while save is
				// indexed by stage number. Refresh relies on this.
				_ButtonArray[i] = button;

				// クリアチェック
				Transform up = tf_release.FindChild( "up" );
				if( stage_no == 1 || stage_no == 2 )
				{
					// チュートリアル
					Transform tutorial = up.FindChild( "tutorial" );
					tutorial.gameObject.SetActive( true );
				}
				else if( save[stage_no].IsClear )
				{
					// チュートリアル以外のクリア
					Transform clear = up.FindChild( "clear" );
					clear.gameObject.SetActive( true );
				}

				// ステージ番号
				Transform down = tf_release.FindChild( "down" );
				Transform num = down.FindChild( "num" );
				var text = num.GetComponent<Text>();
				text.text += stage_no; // 数値をセット
			}
			else
			{
				// ステージ不可能状態（非出現パネル）
				Transform transform_lock = panel.FindChild( "lock" );
				transform_lock.gameObject.SetActive( true );

				// ボタン
				Button button = transform_lock.GetComponent<Button>();
				// For locked stages the lock button is stored, so Refresh later sets that button's
				// interactable flag.
				_ButtonArray[i] = button;
			}
		}

		// ボーナスステージ
		{
			// Adds the last bonus panel after the final row. bonus_no has already been advanced by
			// each earlier call.
			initBonus( bonus_no );
		}

		// スクロールバー初期化
		StartCoroutine( InitBar() );


		Singleton<Analytics>.Instance.SendScreen( "Select" );

		// 画面フェード
		if( Singleton<FadeManager>.Instance.GetFade() == FadeManager.Fade.FadeOut )
		{
			// The screen fades in over 0.5 s only when the fade is in the FadeOut state, and the
			// footer ad appears once the fade completes.
			Singleton<FadeManager>.Instance.BlackIn( 0.5f, () =>
				{
					Advertising.ShowAdGenFooter();

				} );
		}
	}

	/// <summary>
	/// 　破棄
	/// </summary>
	public void OnDestroy()
	{
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		_Update();
	}

	/// <summary>
	/// スクロールバー初期化
	/// </summary>
	private IEnumerator InitBar()
	{
		// 初期化完了待ち
		yield return new WaitForEndOfFrame();

		// 前回セレクト画面開いたときの
		ScrollBar.value = _ScrollBarValue;

		// Jumps the content straight to the saved page by moving it to the negative of that page's
		// local x, with no animation.
		var rect = ScrollViewContext.GetComponent<RectTransform>();
		var pos = rect.localPosition;
		pos.x = -_Page[_PageNum].Scroll.localPosition.x;
		rect.localPosition = pos;

		SetPageButton();
	}

	/// <summary>
	/// タイトルへ
	/// </summary>
	public void OnTouchTop()
	{
		// Acts only while FadeManager.IsTransition is true and ignores the touch otherwise.
		// OnTouchStage, OnTouchStageOK, OnTouchStageClose and OnTouchExt use the same guard.
		if( !Singleton<FadeManager>.Instance.IsTransition )
		{
			return;
		}

		// キャンセルSE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Cancel ); 

		// アドジェネレーション広告非表示
		Advertising.HideAdGenFooter();

		// Google analytics
		Singleton<Analytics>.Instance.Disconnect();

		// 画面フェード
		Singleton<FadeManager>.Instance.BlackOut( 0.5f, () =>
		                                          {
			Application.LoadLevel( "title" );
		} );

	}

	/// <summary>
	/// ステージタッチ時
	/// </summary>
	/// <param name="stageNo">Stage number.</param>
	private void OnTouchStage( int stageNo )
	{
		// チュートリアルではありません、通常遷移です
		if( !Singleton<FadeManager>.Instance.IsTransition )
		{
			return;
		}

		// 決定SE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Decide ); 

		// 確認メニュー表示
		MenuConfirm.SetActive( true );

		// タイトル
		TextTitle.text = string.Format( Define.STAGE_SELECT_TEXT_CONFIRM, stageNo );
		// For stage numbers from START_BONUS_STAGE upward, the formatted title is replaced by the
		// fixed bonus text.
		if( stageNo >= Define.START_BONUS_STAGE )
		{
			// ボーナスステージテキスト
			TextTitle.text = Define.BONUS_SELECT_TEXT_CONFIRM;
		}

		// 押されたステージ番号を保存
		GameManager.NextStageNo = stageNo;

		// アドジェネレーション広告フッター非表示
		Advertising.HideAdGenFooter();

		// アドジェネレーション広告の矩形表示
		if( stageNo == 1 || stageNo == 2 )
		{
			NotAdPanel.SetActive( true );
		}
		else
		{
			NotAdPanel.SetActive( false );
			Advertising.ShowAdGenRect();
		}
	}

	/// <summary>
	/// ステージタッチOK時
	/// </summary>
	public void OnTouchStageOK()
	{
		// チュートリアルではありません、通常遷移です
		if( !Singleton<FadeManager>.Instance.IsTransition )
		{
			return;
		}
				
		// 次に来たとき元の位置にスクロールバーを戻す
		_ScrollBarValue = ScrollBar.value;

		// 決定SE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Decide );

		// アドジェネレーション広告フッター非表示
		Advertising.HideAdGenFooter();


		// アドジェネレーション広告矩形の非表示
		Advertising.HideAdGenRect();

		// Google analytics
		Singleton<Analytics>.Instance.Disconnect();

		// 画面フェード
		Singleton<FadeManager>.Instance.BlackOut( 0.5f, () =>
		                                          {
			// 選択したステージに移動
			Application.LoadLevel( "game" );
		} );
	}

	/// <summary>
	/// ステージタッチ閉じる時
	/// </summary>
	public void OnTouchStageClose()
	{
		// チュートリアルではありません、通常遷移です
		if( !Singleton<FadeManager>.Instance.IsTransition )
		{
			return;
		}

		// キャンセルSE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Cancel );


		// 確認メニュー非表示
		MenuConfirm.SetActive( false );

		// アドジェネレーション広告フッター表示
		Advertising.ShowAdGenFooter();


		// アドジェネレーション広告矩形の非表示
		Advertising.HideAdGenRect();
	}

	/// <summary>
	/// 拡張メニュー
	/// </summary>
	public void OnTouchExt()
	{
		// チュートリアルではありません、通常遷移です
		if( !Singleton<FadeManager>.Instance.IsTransition )
		{
			return;
		}

		// 決定SE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Decide );

		// 拡張メニュー表示
		MenuExt.SetActive( true );

		// アドジェネレーション広告フッター非表示
		Advertising.HideAdGenFooter();

	}

	/// @brief	拡張メニュー
	public void OnTouchExtClose()
	{
		// キャンセルSE
		Singleton<SoundManager>.Instance.PlaySe( SoundManager.Se.Cancel );

		// 拡張メニュー非表示
		MenuExt.SetActive( false );

		// アドジェネレーション広告フッター表示
		Advertising.ShowAdGenFooter();
	}


	/// @brief	ソーシャル連携ボタンコールバック
	public void OnCharges( int index )
	{	
		// An index from 0 to 3 selects how many locked stages to release: 5, 20, 50 or all of
		// them.
		int[] freeNum = 
		{
			5, 20, 50, Define.MAX_STAGE
		};

		// ステージ解放（チュートリアルは除く）
		FreeStageData( freeNum[index] );

		// リフレッシュ
		Refresh();
	}

	/// <summary>
	/// Releases one more locked stage, then refreshes the button states. OnPlayMovie and OnReview
	/// do the same.
	/// </summary>
	public void OnShareTwitter()
	{
		// ステージ解放（チュートリアルは除く）
		FreeStageData( 1 );

		// リフレッシュ
		Refresh();
	}

	public void OnPlayMovie()
	{
		// ステージ解放（チュートリアルは除く）
		FreeStageData( 1 );

		// リフレッシュ
		Refresh();
	}

	public void OnReview()
	{
		// ステージ解放（チュートリアルは除く）
		FreeStageData( 1 );

		// リフレッシュ
		Refresh();
	}

	/// <summary>
	/// ステージ解放
	/// </summary>
	/// <param name="releaseCount"></param>
	private void FreeStageData( int releaseCount )
	{
		// data
		SaveManager.StageData[] save = Singleton<SaveManager>.Instance.Stage;

		// 開放
		for( int i = 1; i <= Define.MAX_STAGE; i++ )
		{
			// 非開放
			if( !save[i].IsReleased )
			{
				// 開放
				save[i].IsReleased = true;

				// 指定のステージを解放するとストップ
				releaseCount--;
				// Only stages that were still locked count, so already released stages are skipped
				// without using up releaseCount.
				if( releaseCount <= 0 )
				{
					// The count is decremented after releasing, so a count of 0 or less still
					// releases one locked stage. For example, a count of 5 with only stages 1–10
					// released releases stages 11–15.
					break;
				}
			}
		}

		// save
		Singleton<SaveManager>.Instance.Save();
	}

	/// <summary>
	/// リフレッシュ
	/// </summary>
	private void Refresh()
	{
		// data
		SaveManager.StageData[] save = Singleton<SaveManager>.Instance.Stage;

		// 解放状況をステージボタンに反映
		for( int i = 1; i <= Define.MAX_STAGE; i++ )
		{
			// Only the interactable flag of the button stored in Start changes here. The release
			// and lock panels are not swapped.
			_ButtonArray[i-1].interactable = save[i].IsReleased;
		}
	}

	/// <summary>
	/// Turns a swipe into a page change. Horizontal movement of more than 50 units goes to the next
	/// page when moving left and the previous page when moving right, clamped to pages 0..3.
	/// Returns true only when a scroll starts. For example, a left swipe on page 3 clamps back to
	/// 3, so no scroll starts and _Update returns to the no-op.
	/// </summary>
	public bool OnScroll( Vector2 start, Vector2 end )
	{
        if( _IsScroll )
		{
            return false;
		}

		int pageNum = _PageNum;
			
		// ドラッグ判定
		if( Mathf.Abs( start.x - end.x ) > 50 )
		{
			if( start.x > end.x )
			{
				// 次へ
				pageNum++;
				if( pageNum >= MaxPage )
				{
					pageNum = MaxPage - 1;
				}
				_Update = UpdateScrollRight;
			}
			else
			{
				// 前へ
				pageNum--;
				if( pageNum < 0 )
				{
					pageNum = 0;
				}

				_Update = UpdateScrollLeft;
			}
		}

		// スクロールチェック
		if( _PageNum != pageNum )
		{
			// スクロール開始
			_IsScroll = true;

			// 次のページ
			_PageNum = pageNum;
		} else {
			_IsScroll = false;
			_Update = () => { return; };
		}

		return _IsScroll;
	}

	private void UpdateScrollRight()
	{
		var rect = ScrollViewContext.GetComponent<RectTransform>();
		var pos = rect.localPosition;
		// Moves the content left by 3500 units per second, about 58 per frame at 60 fps. When it
		// reaches the negative of the target page's local x, it snaps there and stops.
		pos.x -= ScrollSpeed * Time.deltaTime;

		// 停止チェック
		if( pos.x <= -_Page[_PageNum].Scroll.localPosition.x )
		{
			pos.x = -_Page[_PageNum].Scroll.localPosition.x;
			_IsScroll = false;
			_Update = () => { return; };

			// ページボタン
			SetPageButton();
		}
		rect.localPosition = pos;
	}

	private void UpdateScrollLeft()
	{
		var rect = ScrollViewContext.GetComponent<RectTransform>();
		var pos = rect.localPosition;
		pos.x += ScrollSpeed * Time.deltaTime;

		// 停止チェック
		if( pos.x >= -_Page[_PageNum].Scroll.localPosition.x )
		{
			pos.x = -_Page[_PageNum].Scroll.localPosition.x;
			_IsScroll = false;
			_Update = () => { return; };

			// ページボタン
			SetPageButton();
		}
		rect.localPosition = pos;
	}

	/// ページボタンON/OFF更新
	private void SetPageButton()
	{
		for( int i = 0; i < MaxPage; i++ )
		{
			if( _PageNum == i )
			{
				// ON
				_Page[i].On.SetActive( true );
				_Page[i].Off.SetActive( false );
			}
			else
			{
				// OFF
				_Page[i].On.SetActive( false );
				_Page[i].Off.SetActive( true );
			}
		}
	}

	/// <summary>
	/// ページボタンタッチ時
	/// </summary>
	/// <param name="index">ページ番号</param>
	public void OnPageButton( int index )
	{
		// ページスクロール中
		if( _IsScroll )
		{
			return;
		}

		// 同じページ
		if( _PageNum == index )
		{
			return;
		}

		if( index > _PageNum )
		{
			// 次へ
			_PageNum = index;

			// スクロール開始
			_IsScroll = true;
			_Update = UpdateScrollRight;
		}
		else
		{
			// 前へ
			_PageNum = index;

			// スクロール開始
			_IsScroll = true;
			_Update = UpdateScrollLeft;
		}

		// Unlike OnScroll, this switches the page buttons to the new page at once instead of when
		// the scroll finishes.
		SetPageButton();
	}
}
