using UnityEngine;

/// <summary>
/// シングルトン.
/// </summary>
public class Singleton< T > : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// インスタンス.
    /// </summary>
    private static T instance;
    /// <summary>
    /// インスタンス取得.
    /// </summary>
    public static T Instance
    {
        get
        {
            if( instance == null )
            {
                // The instance is found lazily in the scene on first access. If none exists, this
                // returns null, and the lookup runs again on the next access.
                instance = ( T )FindObjectOfType( typeof( T ) );
            }

            return instance;
        }
    }

    /// <summary>
    /// 破棄.
    /// </summary>
    public void Destroy()
    {
        // This only drops the cached reference so the next access searches again. It does not
        // destroy any object.
        instance = null;
    }
}
