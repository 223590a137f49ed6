/*
 * Owns one BGM AudioSource on a child named "bgm" and a list of effect sources on a child named
 * "se", both looked up once in Awake. PlayBgm and StopBgm only set up a fade state. Update then
 * recomputes the BGM volume every frame from the fade curve, the default volume captured in Awake,
 * and BgmConfigVolume, which Start sets to 1 or 0 from the saved config. Effects are played by
 * using the Se value as an index into the effect list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サウンドマネージャ.
/// </summary>
public class SoundManager : Singleton< SoundManager >
{
    /// <summary>
    /// se再生.
    /// </summary>
    public enum Se
    {
        /// <summary>
        /// The order here must match the order of AudioSource components on the "se" child, because
        /// PlaySe indexes the list by this value.
        /// </summary>
        SelectObject,   // たまをおくとき.
        PutObject,      // たまをおいたとき
        Goal,           // ゴールに入れたとき
        Clear,          // クリア
        Failed,         // おちたとき
        Cancel,         // キャンセル
        Decide,         // けってい
        Start,          // スタート
    }

    /// <summary>
    /// ボリュームフェード状態.
    /// </summary>
    enum VolumeFade
    {
        None,   // なし.
        In,     // IN.
        Out,    // OUT.
    }

    private readonly string NameBgmObj = "bgm";
    private readonly string NameSeObj = "se";

    /// <summary>
    /// bgmのフェードカーブ.
    /// </summary>
    public AnimationCurve BgmCurve;

    /// <summary>
    /// コンフィグの音量.
    /// </summary>
    public float BgmConfigVolume { get; set; }

    /// <summary>
    /// bgm.
    /// </summary>
    private AudioSource _Bgm;
    /// <summary>
    /// bgmの音量.
    /// </summary>
    private float _DefaultBgmVolume;
    /// <summary>
    /// bgmフェード時間.
    /// </summary>
    private float _BgmFadeTime;
    /// <summary>
    /// bgmのボリューム状態.
    /// </summary>
    private VolumeFade _BgmVolFade;
    /// <summary>
    /// bgmをカーブさせる時間経過.
    /// </summary>
    private float _BgmCurveTimer;
    /// <summary>
    /// se.
    /// </summary>
    private List< AudioSource > _Se = new List<AudioSource>();

    /// <summary>
    /// 起動.
    /// </summary>
    void Awake()
    {
        // bgm指定.
        Transform child = this.transform.FindChild( NameBgmObj );
        _Bgm = child.GetComponent<AudioSource>();

        if( _Bgm != null )
        {
            // The inspector volume becomes the full level that fades scale and that the config
            // factor multiplies.
            _DefaultBgmVolume = _Bgm.volume;
        }

        // se指定.
        Transform node = this.transform.FindChild( NameSeObj );
        AudioSource[] listSe = node.GetComponents<AudioSource>();
        foreach( AudioSource se in listSe )
        {
            _Se.Add( se );
        }
    }

    /// <summary>
    /// 起動.
    /// </summary>
    void Start()
    {
        // 音量.
        BgmConfigVolume = SaveManager.Instance.Config.IsBgm ? 1.0f : 0.0f;
    }
	
    /// <summary>
    /// 更新処理.
    /// </summary>
	void Update ()
    {
        // bgm更新.
        UpdateBgm();
        // se更新.
        UpdateSe();
	}

    /// <summary>
    /// BGM再生.
    /// </summary>
    /// <param name='time'>
    /// フェードイン時間.
    /// </param>
    public void PlayBgm( float time )
    {
        // シーン開始のときのみ呼ばれている前提の処理.
        _Bgm.Play();

        // A positive time starts from silence and lets UpdateBgm raise the volume. Otherwise the
        // full level is set at once, which UpdateBgm would also restore on the next frame while
        // the source plays.
        if( time > 0.0f )
        {
            // tween開始.
            _Bgm.volume = 0.0f;
            _BgmCurveTimer = 0.0f;
            _BgmVolFade = VolumeFade.In;
            _BgmFadeTime = time;
        }else
        {
            // no tween.
            _Bgm.volume = _DefaultBgmVolume * BgmConfigVolume;
        }
    }

    /// <summary>
    /// BGM停止.
    /// </summary>
    /// <param name='time'>
    /// フェードアウト時間.
    /// </param>
    public void StopBgm( float time )
    {
        if( SaveManager.Instance.Config.IsBgm == false )
        {
            // bgmの設定オフは何もしない.
            return;
        }

        // A fade-out only sets up the state; UpdateBgm stops the source when the fade completes.
        if( time > 0.0f )
        {
            // フェードアウト.
            _BgmCurveTimer = 0.0f;
            _BgmVolFade = VolumeFade.Out;
            _BgmFadeTime = time;
        }else
        {
            // 再生ストップ.
            _Bgm.Stop();
        }
    }

    /// <summary>
    /// se再生.
    /// </summary>
    /// <param name='type'>
    /// </param>
    public void PlaySe( Se type )
    {
        if( SaveManager.Instance.Config.IsBgm == false )
        {
            // seの設定オフ.
            return;
        }
        // An Se value with no matching source throws an index exception. The exception is
        // swallowed, so the effect simply does not play.
        try
        {
            _Se[ ( int )type ].Play();
        }catch
        {
        }
    }

    /// <summary>
    /// bgm更新.
    /// </summary>
    void UpdateBgm()
    {
        // bgmがあるか.
        if( ( bool )_Bgm == false )
        {
            // Unity's bool conversion is false for a missing or destroyed source.
            return;
        }

        // Every branch below ends at this value times BgmConfigVolume, so a config value of 0
        // mutes the BGM even during fades.
        float volume = 0.0f;

        switch( _BgmVolFade )
        {
            case VolumeFade.In:
            {
                // フェードイン.
                float b = 1.0f / _BgmFadeTime;
                // The timer is normalized to the range 0 to 1. With a time of 2 seconds at 60
                // frames per second, each frame adds about 0.0083, so the fade finishes after
                // about 120 frames.
                _BgmCurveTimer += ( Time.deltaTime ) * b;
                if( _BgmCurveTimer >= 1.0f )
                {
                    _BgmCurveTimer = 1.0f;
                    _BgmVolFade = VolumeFade.None;
                }

                float curve = BgmCurve.Evaluate( _BgmCurveTimer );
                volume = curve * _DefaultBgmVolume;
                break;
            }
            case VolumeFade.Out:
            {
                // フェードアウト.
                float b = 1.0f / _BgmFadeTime;
                _BgmCurveTimer += ( Time.deltaTime ) * b;
                if( _BgmCurveTimer >= 1.0f )
                {
                    _BgmCurveTimer = 1.0f;
                    _BgmVolFade = VolumeFade.None;
                    _Bgm.Stop();
                }

                // Fade-out reads the same curve backwards, from its value at 1 down to its value
                // at 0.
                float curve = BgmCurve.Evaluate( ( 1.0f - _BgmCurveTimer ) );
                volume = curve * _DefaultBgmVolume;

                break;
            }
            default:
            {
                // 通常.
                if( _Bgm.isPlaying )
                {
                    volume = _DefaultBgmVolume;
                }
                break;
            }
        }

        // 音量セット.
        _Bgm.volume = volume * BgmConfigVolume;
    }

    /// <summary>
    /// se更新.
    /// </summary>
    void UpdateSe()
    {
    }
}
