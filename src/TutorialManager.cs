/*
 * Runs a scripted tutorial for stages 1 and 2 by stepping through the matching TutorialCommand
 * table one entry at a time. ExecCommand applies a command's side effects and installs a
 * completion predicate in _Result, plus an optional per-frame action in _Update. Update runs both
 * each frame and moves to the next entry once _Result returns true. Many steps wait on
 * IsEndAction, which is cleared at the start of every command and set by other components or by
 * the demo camera. IsTutorial and IsActiveButton let the rest of the game block input that the
 * current step does not allow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// チュートリアルマネージャ.
/// </summary>
public class TutorialManager : Singleton< TutorialManager >
{
    // テキスト表示パネル.
    public TutorialText TextPanel;
    // もどる
    public Button ButtonReturn;
    // スタートボタン
    public GameObject ButtonStartRed;
    // カメラコントロール.
    public CameraControll CameraCtrl;
    // パーツ選択パネル.
    public GameObject RedPartsPanel;
    // 矢印.
    public GameObject RedArrow;
    // クローズボタン.
    public GameObject RedClose;
    // 次の世界.
    public GameObject RedNextWorld;

    // チュートリアル中か.
    public bool IsTutorial { get; set; }
    // アクションで決まる終了フラグ.
    public bool IsEndAction { get; set; }

    /// <summary>
    /// Index of the next entry to run in the current stage's command table; it is reset to 0 when
    /// the table is exhausted.
    /// </summary>
    private int _Progress = 0;

    private TutorialCommand.Cmd _Cmd;
    /// <summary>
    /// The command's Param is boxed, and each case casts it to the type it expects (int, float,
    /// int[] or float[]). A table entry of another type therefore throws on that cast.
    /// </summary>
    private object _Param;
    /// <summary>
    /// Optional per-frame action; only DemoCamera sets it.
    /// </summary>
    private System.Action _Update;
    /// <summary>
    /// Polled every frame in Update; returning true advances to the next command.
    /// </summary>
    private System.Func< bool > _Result;

    /// <summary>
    /// The button the current step allows. It is set by ButtonOn, cleared by ButtonOff and read by
    /// IsActiveButton.
    /// </summary>
    private TutorialCommand.Button _Button = TutorialCommand.Button.None;

    private int _Rno = 0;
    /// <summary>
    /// Shared by Wait, WaitFailed, TextTapOnly and DemoCamera, each of which zeroes it when its
    /// command starts.
    /// </summary>
    private float _Timer = 0.0f;
    /// <summary>
    /// Drag length passed to the camera during DemoCamera.
    /// </summary>
    private float _Dist = 0.0f;

    /// <summary>
    /// Holds the latest floor or block guide, so the next OnViewFloor or OffViewFloor can destroy
    /// it.
    /// </summary>
    private GameObject _ViewObject;

    private GameObject _TapNavi;

    /// <summary>
    /// 現在のコマンド.
    /// </summary>
    public TutorialCommand.Cmd CurrentCmd
    {
        get{ return _Cmd; }
    }

    /// <summary>
    /// コマンドパラメータ.
    /// </summary>
    public object CurrentParam
    {
        get{ return _Param; }
    }

    /// <summary>
    /// 起動.
    /// </summary>
    void Start ()
    {
        // Tutorial mode is on only for stage numbers 1 and 2.
        IsTutorial = false;

        // チュートリアル1?.
        if( GameManager.Instance.StageNo == 1 ||
            GameManager.Instance.StageNo == 2 )
        {
            IsTutorial = true;
        }

        // もどるボタン
        if( GameManager.Instance.StageNo == 1 && ( ! SaveManager.Instance.Config.IsTutorial1 ) )
        {
            // The return button stays disabled until the saved flag for that stage is set.
            ButtonReturn.interactable = false;
        }
        if( GameManager.Instance.StageNo == 2 && ( ! SaveManager.Instance.Config.IsTutorial2 ) )
        {
            ButtonReturn.interactable = false;
        }
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    void Update()
    {
        // コマンドの更新.
        if( _Update != null )
        {
            // _Update runs before _Result is checked, so in DemoCamera the frame that sets
            // IsEndAction also completes the step. When a step completes, the next command's
            // predicate is first checked on the following frame, so at most one command finishes
            // per frame.
            _Update();
        }

        // コマンドの終了チェック.
        if( _Result != null && _Result() )
        {
            // 次のコマンドを実行.
            ExecCommand();
        }
    }

    /// <summary>
    /// 初回実行.
    /// </summary>
    public void Run()
    {
        // Does nothing outside tutorial stages.
        if( IsTutorial == false )
        {
            return;
        }

        TextPanel.gameObject.SetActive( true );
        // 少し待ってから実行.
        StartCoroutine( StartCommand() );
    }

    /// <summary>
    /// Starts the command.
    /// </summary>
    /// <returns>The command.</returns>
    private IEnumerator StartCommand()
    {
        // The first command runs after the current frame has rendered rather than inside the Run
        // call.
        yield return new WaitForEndOfFrame();

        ExecCommand();
    }

    /// <summary>
    /// コマンド実行.
    /// </summary>
    void ExecCommand()
    {
        TutorialCommand.Data data;
        try
        {
            // 次へ.
            if( GameManager.Instance.StageNo == 1 )
            {
                // Post-increment: the entry at the current index is read and _Progress moves on.
                // Any stage other than 1 uses the second table.
                data = TutorialCommand.Tutorial1[ _Progress++ ];
            }else
            {
                data = TutorialCommand.Tutorial2[ _Progress++ ];
            }
        }catch
        {
            // 終わり.
            _Progress = 0;

            // Reading past the end of the table throws, and this is treated as the end of the
            // tutorial. Progress resets, and with both delegates cleared, Update stops advancing.
            _Update = null;
            _Result = null;

            return;
        }

        _Cmd = data.Command;
        _Param = data.Param;

        // Both delegates are cleared before the switch, so a command with no case here leaves
        // _Result null and the sequence does not advance.
        _Result = null;
        _Update = null;

        // アクションで決まる終了フラグを初期化.
        IsEndAction = false;

        switch( _Cmd )
        {
            case TutorialCommand.Cmd.TextTap:
            {
                // 会話テキストが終わって、タップされたら次へ.
                if( _Param != null )
                {
                    // A null Param shows no new text and waits for a tap on whatever is already
                    // displayed.
                    TextPanel.Show( TutorialMessage.Message( ( int )_Param ), true );
                }
                _Result = () => {
                    return TextPanel.IsTap;
                };
                break;
            }
            case TutorialCommand.Cmd.Text:
            {
                // 会話テキスト表示.
                TextPanel.Show( TutorialMessage.Message( ( int )_Param ), false );
                // The text step completes once the message has finished, without waiting for a
                // tap.
                _Result = () =>{
                    return TextPanel.IsFinishMessage;
                };
                break;
            }
            case TutorialCommand.Cmd.TextHide:
            {
                TextPanel.Hide();
                _Result = () => {
                    // Steps whose predicate always returns true finish on the next frame's Update.
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.TapButton:
            {
                _Result = () =>{
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.StartBall:
            {
                TextPanel.Hide();
                // Hides the text and starts the ball, then moves on without waiting.
                GameManager.Instance.StartBall();

                _Result = () =>{
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.TapPanel:
            {
                _Result = () =>{
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.Wait:
            {
                // 決められた時間待つ.
                _Timer = 0.0f;
                // The timer grows only while the predicate is polled, which happens once per frame
                // from Update. Param is a float number of seconds; for example, 1.5 finishes on
                // the first frame where the summed deltaTime reaches 1.5.
                _Result = () =>{
                    _Timer += Time.deltaTime;
                    float wait = ( float )_Param;
                    if( _Timer >= wait )
                    {
                        return true;
                    }

                    return false;
                };
                break;
            }
            case TutorialCommand.Cmd.ButtonOn:
            {
                // Param is a boxed int converted to a Button. Only Start gets a visual highlight;
                // other buttons are only unlocked through IsActiveButton.
                _Button = ( TutorialCommand.Button )( int )_Param;
                _Result = delegate() {
                    return true;
                };

                switch( _Button )
                {
                    case TutorialCommand.Button.Start:
                    {
                        ButtonStartRed.SetActive( true );
                        break;
                    }
                }
                break;
            }
            case TutorialCommand.Cmd.ButtonOff:
            {
                if( ButtonStartRed.activeSelf == true )
                {
                    ButtonStartRed.SetActive( false );
                }
                // With _Button set to None, IsActiveButton no longer accepts the button that was
                // enabled.
                _Button = TutorialCommand.Button.None;
                _Result = delegate() {
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.OnViewFloor:
            {
                // 以前のものを削除.
                DestroyObject( _ViewObject );

                // An int[] of {x, y, h} places a single guide block at world position (x, h * 0.5,
                // y), so grid y maps to world z and each height step is half a unit; for example,
                // {2, 3, 4} gives (2, 2, 3). A plain int instead selects a floor pattern prefab by
                // appending the number to the path.
                if( _Param is int[] )
                {
                    // 床の高さの場合.
                    int[] param = ( int[] )_Param;
                    GameObject prefab = ( GameObject )Resources.Load( Define.PATH_PREFAB_TUTORIAL_BLOCK );
                    _ViewObject = Instantiate( prefab, new Vector3( param[ 0 ], param[ 2 ] * 0.5f, param[ 1 ] ), Quaternion.identity ) as GameObject;
                }else
                {
                    // xパターンの配置場合.
                    string path = Define.PATH_PREFAB_TUTORIAL_FLOOR + ( int )_Param;
                    GameObject prefab = ( GameObject )Resources.Load( path );
                    _ViewObject = Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;
                }

                _Result = delegate()
                {
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.OffViewFloor:
            {
                // Removes both the floor guide and the tap navigation marker.
                DestroyObject( _ViewObject );
                DestroyObject( _TapNavi );
                _Result = delegate()
                {
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.TapNaviOn:
            {
                // 表示.
                GameObject prefab = ( GameObject )Resources.Load( Define.PREFAB_TUTORIAL_NAVI );
                // Param is a float[] of {x, y}. Passing false to SetParent keeps these as local
                // coordinates under the text panel's parent.
                float[] param = ( float[] )_Param;
                _TapNavi = Instantiate( prefab, new Vector3( param[ 0 ], param[ 1 ], 0.0f ), Quaternion.identity ) as GameObject;
                _TapNavi.transform.SetParent( TextPanel.transform.parent, false );
                _Result = delegate()
                {
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.PutParts:
            {
                // パーツを選択してもらう.
                TextPanel.Hide();
                _Result = delegate()
                {
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.TapArrow:
            {
                // 方向表示.
                string texturePath = string.Empty;
                // Down, Up and Right swap the texture on the parts panel arrow. Left instead shows
                // RedArrow and leaves the texture as it is.
                switch( ( Define.Direction )( int )_Param )
                {
                    case Define.Direction.Down:
                    {
                        texturePath = Define.TEXTURE_TUTORIAL_ARROW_DOWN;
                        break;
                    }
                    case Define.Direction.Left:
                    {
                        // 矢印表示.
                        RedArrow.SetActive( true );
                        break;
                    }
                    case Define.Direction.Up:
                    {
                        texturePath = Define.TEXTURE_TUTORIAL_ARROW_UP;
                        break;
                    }
                    case Define.Direction.Right:
                    {
                        texturePath = Define.TEXTURE_TUTORIAL_ARROW_RIGHT;
                        break;
                    }
                }
                if( texturePath.Length > 0 )
                {
                    GameManager.Instance.PartsPanelOperate.Arrow.texture = Resources.Load< Texture >( texturePath );
                }

                _Result = delegate()
                {
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.DecideParts:
            {
                // 方向を決めてもらう.
                _Result = delegate()
                {
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.TextTapOnly:
            {
                _Timer = 0.0f;
                // Clearing IsTap here means only a tap made after this step starts counts, and the
                // step needs both the message end and that tap.
                TextPanel.IsTap = false;
                TextPanel.SetArrow();
                // 会話テキストが終わって、タップされたら次へ.
                _Result = () => {
                    return ( TextPanel.IsFinishMessage && TextPanel.IsTap );
                };
                break;
            }
            case TutorialCommand.Cmd.ActClosePanel:
            {
                // パネルを閉じる.
                GameManager.Instance.PartsPanelOperate.OnDecide();
                _Result = delegate()
                {
                    return true;
                };
                break;
            }
            case TutorialCommand.Cmd.WaitClear:
            {
                _Result = delegate()
                {
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.WaitFailed:
            {
                // Waits for IsEndAction, then for Param more seconds counted only from that point,
                // then restarts the ball before moving on.
                _Timer = 0.0f;
                _Result = delegate()
                {
                    if( IsEndAction )
                    {
                        _Timer += Time.deltaTime;
                        float wait = ( float )_Param;
                        if( _Timer >= wait )
                        {
                            GameManager.Instance.RestartBall();
                            return true;
                        }
                    }
                    return false;
                };
                break;
            }
            case TutorialCommand.Cmd.DemoCamera:
            {
                _Timer = 0.0f;
                _Dist = 50.0f;

                // Installs UpdateDemoCamera as the per-frame action; the step ends when that
                // method sets IsEndAction.
                _Update = new System.Action( UpdateDemoCamera );
                _Result = delegate()
                {
                    return IsEndAction;
                };
                break;
            }
            case TutorialCommand.Cmd.FontSize:
            {
                TextPanel.SetFontSize( ( int )_Param );
                _Result = delegate()
                {
                    return true;
                };
                break;
            }
        }
    }

    /// <summary>
    /// ボタンが有効状態か.
    /// </summary>
    /// <param name='button'>
    /// ボタン種類.
    /// </param>
    public bool IsActiveButton( TutorialCommand.Button button )
    {
        // Outside the tutorial, every button is allowed. Inside it, only the button set by the
        // latest ButtonOn is allowed.
        if( IsTutorial == false )
        {
            return true;
        }

        // ボタンが同じなら、操作を受け付ける.
        if( _Button == button )
        {
            return true;
        }

        return false;
    }

    void UpdateDemoCamera()
    {
        CameraCtrl.EnableArrow( true );
        // The angle advances 120 degrees per second, kept in radians, so the 360-degree end is
        // reached after 3 seconds.
        _Timer += Time.deltaTime * ( 120.0f * Mathf.Deg2Rad );
        // Drag length follows |2 sin(t/2)| * 40. It is 0 at the start, peaks at 80 at t = pi (1.5
        // seconds) and is back near 0 at the end.
        _Dist = Mathf.Abs( Mathf.Sin( _Timer * 0.5f ) * 2.0f ) * 40.0f;

        // On the last frame the length is forced to 0, so the final UpdateRotation puts the camera
        // back at the angles CameraControll recorded as its drag start. EnableArrow(true) runs at
        // the top of each call, so only this branch hides the arrow.
        if( _Timer >= 360.0f * Mathf.Deg2Rad )
        {
            _Update = null;
            IsEndAction = true;
            _Dist = 0;
            CameraCtrl.EnableArrow( false );
        }

        Vector2 dir = new Vector2();
        // A unit vector that circles once. UpdateRotation turns the arrow toward it and scales it
        // by _Dist, sweeping yaw and pitch around the start angles.
        dir.x = Mathf.Sin( _Timer );
        dir.y = Mathf.Cos( _Timer );

        CameraCtrl.UpdateRotation( dir, _Dist );
    }
}
