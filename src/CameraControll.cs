/*
 * Turns the object this script sits on in response to drags on an on-screen stick. A drag start
 * records the pointer and the current angles, each drag event maps the total pointer offset since
 * that start to a new yaw and pitch, and drag end hands control back. The stick's children switch
 * between a resting image and a direction arrow that follows the drag. A second touch-up within
 * 0.3 seconds resets the view. While the tutorial runs, every input handler returns early, so
 * TutorialManager can drive UpdateRotation itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraControll : MonoBehaviour {

	/// <summary>
	/// カメラ
	/// </summary>
	public Camera Camera;

    public GameObject Stick;

    public float SpeedY = 10.0f;
    public float SpeedXZ = 10.0f;

    /// <summary>
    /// Set only in OnDragStart, so every OnDrag measures from where the drag began rather than from
    /// the previous event.
    /// </summary>
    private Vector2 _OldMousePos = new Vector2();


	/// <summary>
	/// Euler angles at drag start. Assigning the Vector3 keeps x (pitch) and y (yaw) and drops
	/// roll. UpdateRotation always offsets from these values, never from the current rotation.
	/// </summary>
	private Vector2 _StartRot = new Vector2 ();
    /// <summary>
    /// Counts down in Update; while it is above zero, a touch-up counts as the second tap of a
    /// double tap.
    /// </summary>
    private float _DoubleTouchTimer = 0.0f;

	// Use this for initialization
	void Start ()
    {
		_StartRot = transform.rotation.eulerAngles;

        if( TutorialManager.Instance.IsTutorial )
        {
            Stick.SetActive( false );
        }
    }

	// Update is called once per frame
	void Update ()
    {
	    if( _DoubleTouchTimer > 0.0f )
        {
            _DoubleTouchTimer -= Time.deltaTime;
        }
	}

    public void OnGUI()
    {
        // active button.
        if( IsTutorial() == true )
        {
            // In the tutorial, the child named "natural" is drawn fully opaque whenever the stick
            // is the enabled tutorial button, and the current tutorial step is marked done.
            // Otherwise it is dimmed to half alpha. OnGUI can run several times per frame, so this
            // is re-evaluated on each GUI event.
            for( int i = 0; i < Stick.transform.childCount; i++ )
            {
                GameObject obj = Stick.transform.GetChild( i ).gameObject;
                if( obj.name.Equals( "natural" ) )
                {
                    RawImage img = obj.GetComponent<RawImage>();
                    Color color = img.color;
                    if( TutorialManager.Instance.IsActiveButton( TutorialCommand.Button.Stick ) )
                    {
                        color.a = 1.0f;
                        TutorialManager.Instance.IsEndAction = true;
                    }else
                    {
                        color.a = 0.5f;
                    }

                    img.color = color;
                }
            }
        }
    }

    /// <summary>
    /// リセット.
    /// </summary>
	public void OnReset()
	{
		// Fixed view with no pitch and 45 degrees of yaw.
		transform.rotation = Quaternion.Euler( 0.0f, 45.0f, 0.0f );
	}

    /// <summary>
    /// ドラッグ開始.
    /// </summary>
    public void OnDragStart()
    {
        if( IsTutorial() == true )
        {
            return;
        }
        _OldMousePos = Input.mousePosition;

        _StartRot = transform.rotation.eulerAngles;

        GameManager.Instance.IsMoveCamera = true;
        EnableArrow( true );
    }

    /// <summary>
    /// ドラッグ中.
    /// </summary>
    public void OnDrag()
    {
        if( IsTutorial() == true )
        {
            return;
        }

        Vector2 mousePos = Input.mousePosition;

        // Old minus new, so dragging right gives negative x and dragging down gives positive y.
        // The direction is normalized and the length is passed separately, so UpdateRotation can
        // turn the arrow by direction alone.
        Vector2 unit = _OldMousePos - mousePos;
        float dist = Vector3.Distance( _OldMousePos, mousePos );

        unit = Vector3.Normalize( unit );

        UpdateRotation( unit, dist );
    }

    public void UpdateRotation( Vector2 dir, float dist )
    {
        UpdateArrow( dir );

        dir = dir * dist;

        // When the screen is as tall as the base height, hw is 200, so a 200-pixel sweep turns yaw
        // by 35 degrees or pitch by 30 degrees.
        float hw = Screen.height / Define.BASE_SCREEN_HEIGHT * 200.0f;
        Vector2 rot = _StartRot;

        // Negative x (a rightward drag) raises yaw. Example: start yaw 45 and a 100-pixel drag
        // right at hw 200 give 45 + 35 * 0.5 = 62.5, which is inside the 10 to 80 limit.
        if( dir.x >= 0.0f )
        {
            rot.y = _StartRot.y - 35.0f * ( dir.x / hw );
        }
        else
        {
            rot.y = _StartRot.y + 35.0f * ( Mathf.Abs(dir.x) / hw );
        }
        // 角度調整.
        if( rot.y < 10.0f )
        {
            rot.y = 10.0f;
        }else
        if( rot.y > 80.0f )
        {
            rot.y = 80.0f;
        }

        // Positive y (a downward drag) raises pitch, and negative y lowers it.
        if( dir.y >= 0.0f )
        {
            rot.x = _StartRot.x + 30.0f * (dir.y / hw );
        }else
        {
            rot.x = _StartRot.x - 30.0f * ( Mathf.Abs( dir.y ) / hw );
        }

        // 角度調整.
        if( rot.x < 180.0f && rot.x > 30.0f )
        {
            // Euler pitch comes back in the range 0 to 360, so values just under 360 mean a slight
            // upward tilt. This chain keeps the result within 30 degrees either side of level.
            // Example: start pitch 20 and a 200-pixel drag down at hw 200 give 50, which becomes
            // 30.
            rot.x = 30.0f;
        }else
        if( rot.x > 390.0f )
        {
            rot.x = 30.0f;
        }else
        if( rot.x > 180.0f && rot.x < 330.0f )
        {
            rot.x = 330.0f;
        }else
        if( rot.x < 0.0f && rot.x < -30.0f )
        {
            rot.x = -30.0f;
        }

        transform.rotation = Quaternion.Euler( rot );
    }

    /// <summary>
    /// 矢印更新.
    /// </summary>
    void UpdateArrow( Vector2 dir )
    {
        // A zero vector has no direction, so the arrow keeps its last angle.
        if( Mathf.Abs( dir.x ) < Mathf.Epsilon && Mathf.Abs( dir.y ) < Mathf.Epsilon )
        {
            return;
        }

        // Atan2 with x first measures the angle from the +y axis. The negated degrees become the z
        // rotation of the stick's first child.
        float angle = Mathf.Atan2( dir.x, dir.y );

        RectTransform rect = Stick.transform.GetChild( 0 ).GetComponent<RectTransform>();
        rect.localEulerAngles = new Vector3( 0.0f, 0.0f, Mathf.Rad2Deg * -angle );
    }

    /// <summary>
    /// アロー表示.
    /// </summary>
    /// <param name='enable'>
    /// 表示フラグ.
    /// </param>
    public void EnableArrow( bool enable )
    {
        // The child named "stick" is shown exactly when enable is true, and every other child is
        // shown exactly when it is false.
        for( int i = 0; i < Stick.transform.childCount; i++ ){
            GameObject obj = Stick.transform.GetChild( i ).gameObject;

            // active
            if( obj.name.Equals( "stick" ) )
            {
                obj.SetActive( enable );
            }else
            {
                obj.SetActive( ! enable );
            }
        }
    }

    /// <summary>
    /// ドラッグ終了.
    /// </summary>
    public void OnDragEnd()
    {
        if( IsTutorial() == true )
        {
            return;
        }
        // Clears the flag raised in OnDragStart.
        GameManager.Instance.IsMoveCamera = false;

        EnableArrow( false );
    }

    /// <summary>
    /// タッチ終了.
    /// </summary>
    public void OnTouchUp()
    {
        if( IsTutorial() == true )
        {
            return;
        }
        // ダブルタップ.
        if( _DoubleTouchTimer <= 0.0f )
        {
            _DoubleTouchTimer = 0.3f;
        }else
        {
            OnReset();
        }
    }

    bool IsTutorial()
    {
        if( TutorialManager.Instance.IsTutorial )
        {
            return true;
        }

        return false;
    }
}
