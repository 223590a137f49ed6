using UnityEngine;

/// <summary>
/// Shows the average frame rate over each half-second window in the top-right corner.
/// </summary>
public class Fps : MonoBehaviour
{
    const float INTERVAL = 0.5f;

    float _OldTime;
    int _Frame;
    float _FrameRate;
    string _View;

    // Use this for initialization
    void Start()
    {
        // 開始時の時刻を取る
        _OldTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // 呼ばれたのでフレームをカウント
        _Frame++;

        // 経過時間
        float time = Time.realtimeSinceStartup - _OldTime;

        // INTERVAL間の平均FPSを算出
        if(time >= INTERVAL)
        {
            // For example, 30 frames over 0.5 seconds gives 60. realtimeSinceStartup ignores
            // timeScale, so pausing does not skew the result.
            _FrameRate = _Frame / time;
            _View = string.Format("fps:{0:f2}", _FrameRate);

            _OldTime = Time.realtimeSinceStartup;
            _Frame = 0;
        }
    }

    /// <summary>
    /// デバッグ出力
    /// </summary>
    public void OnGUI()
    {
        // 本来の解像度の335x595で固定するように倍率算出
        // この mat 1回呼ぶれば永続的ではあるのでやりすぎかも
        GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / 335.0f, Screen.height / 595.0f), Vector2.zero);

        // fps表示
        if (_View != null)
        {
            // _View stays null until the first window ends, so nothing is drawn during the first
            // half second.
            GUI.TextArea(new Rect(295.0f, 0.0f, 70.0f, 25.0f), _View);
        }

        // GUI描画が終わった後は行列を元に戻す
        GUI.matrix = Matrix4x4.identity;
    }
}
