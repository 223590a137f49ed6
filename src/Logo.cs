using UnityEngine;
using UnityEngine.UI;

/// @brief	タイトルロゴ
public class Logo : MonoBehaviour
{
	/// @brief	ロゴ用のデータ
	private RectTransform _Trans;

	/// @brief	回転するスピード
	public float RotSpeed = 20.0f;

	/// @brief	開始
	private void Start()
	{
		_Trans = GetComponent<RectTransform>();
	}

	/// @brief	更新
	void Update()
	{
		// Degrees per second; the negated angle turns the logo clockwise about z.
		float angle = Time.deltaTime * RotSpeed;
		_Trans.Rotate( 0, 0, -angle );
	}
}
