using UnityEngine;

/// <summary>
/// Google Analytics用
/// </summary>
public class CGoogleAnalytics : MonoBehaviour
{
    public string appname;          // アプリケーション名
    public string appversion = "0.0.1";     // アプリケーションバージョン名
    public string profileId;    // プロファイルID
    public bool autoConnect = true;            // 起動直後にやるか

    private GoogleAnalyticsForApps m_ga;        // インスタンス


    /// <summary>
    /// 接続済みのインスタンスなら返す。autoConnectなら接続する
    /// </summary> 
    public GoogleAnalyticsForApps analytics
    {
        get
        {
            // Connects lazily on first access. It stays null if autoConnect is false and Connect
            // has not been called.
            if (m_ga == null && autoConnect == true)
            {
                Connect();
            }
            return m_ga;
        }
    }


    // Use this for initialization
    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// 接続。外部から呼べます
    /// </summary>
    public void Connect()
    {
        // Repeated calls reuse the existing instance, so only one connection object is ever
        // created.
        if (m_ga == null)
        {
            m_ga = new GoogleAnalyticsForApps(profileId, appname, appversion, this);
        }
    }

}
