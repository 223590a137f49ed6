/*
 * Plays a looping frame animation with a description for one gimmick type: Start loads the frames
 * listed for _Type from Resources, and Update steps through them every _Interval seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGimmick : MonoBehaviour
{
    private int _Type = 0;
    private Texture[] _Tex;
    private int _Index = 0;
    private float _Timer = 0.0f;
    private readonly float _Interval = 0.3f;

    public RawImage Image;       //仕掛けの動く画像
    public Text Description;    //説明文

    // Use this for initialization
    private void Start()
    {
        string[] buffer = null;
        // Start runs once per component, so the type used is whatever _Type holds when the object
        // first becomes active; OnOpen sets it just before activating.
        switch (_Type)
        {
            case 0:
                buffer = Define.TEXTURE_TUTORIAL_ARROW;
                break;
            case 1:
                buffer = Define.TEXTURE_TUTORIAL_BRIDGE;
                break;
            case 2:
                buffer = Define.TEXTURE_TUTORIAL_ELEVATOR;
                break;
            case 3:
                buffer = Define.TEXTURE_TUTORIAL_CONVEYOR;
                break;
            case 4:
                buffer = Define.TEXTURE_TUTORIAL_SWITCH;
                break;
            case 5:
                buffer = Define.TEXTURE_TUTORIAL_LIGHT_BLOCK;
                break;
            default:
                break;
        }

        Description.text = Define.GIMMICK_TUTORIAL_DESC[_Type];

        _Tex = new Texture[buffer.Length];
        for(int i = 0; i < buffer.Length; ++i)
        {
            _Tex[i] = (Resources.Load(buffer[i]) as Texture);
        }
        _Index = 0;
        _Timer = 0.0f;
        Image.texture = _Tex[_Index];
    }
	
	// Update is called once per frame
	private void Update ()
	{
        _Timer += Time.deltaTime;
        // Example: with 4 frames, index 3 wraps to 0. The timer resets to zero, dropping any
        // overshoot past 0.3 s.
        if(_Timer >= _Interval)
        {
            _Timer = 0.0f;
            _Index++;
            if(_Index >= _Tex.Length)
            {
                _Index = 0;
            }
            Image.texture = _Tex[_Index];
        }
	}

    public void OnOpen(int type)
    {
        _Type = type;
        gameObject.SetActive(true);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
