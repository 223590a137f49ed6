using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ番号を表示
/// </summary>
public class StageNumber : MonoBehaviour
{
	// Use this for initialization
	void Start()
    {
        Text txt = GetComponent<Text>();
        if ((txt != null) && (Singleton<GameManager>.Instance != null))
        {
            if (Singleton<GameManager>.Instance.IsBonusStage == true)
            {
                txt.text = Define.TEXT_BONUS_TITLE;
            }
            else
            {
                // Appends to the text already on the label, so "Stage " followed by 3 reads "Stage
                // 3". A bonus stage replaces the whole text instead.
                txt.text += Singleton<GameManager>.Instance.StageNo.ToString();
            }
        }
	}

	// Update is called once per frame
	void Update()
    {
	}
}
