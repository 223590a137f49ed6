using UnityEngine;

/// <summary>
/// 光の橋
/// </summary>
public class PartsLightBridge : PartsBase
{
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Parts = Define.Parts.LightBridge;
		if( SetData != null )
		{
			SetData.Parts = Parts;
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override  void Reset()
	{

	}

	/// <summary>
	/// ボールが上に乗っている間実行される
	/// </summary>
	/// <param name="ball"></param>
	public override void MoveBall( Ball ball )
	{
		ball.Deceleration();
		ball.transform.Translate( 0, 0, ball.Speed * Time.deltaTime );
	}

	/// <summary>
	/// 壁有り無し
	/// </summary>
	/// <param name="ball"></param>
	public override bool IsWall( Ball ball )
	{
		// 壁付きです
		return true;
	}

	/// <summary>
	/// 削除された時に呼ばれる
	/// </summary>
	public override void OnDestroy()
	{
		// Skipped during scene teardown when the manager is already gone.
		if( GameManager.Instance == null )
			return;

		base.OnDelete();

		// 削除する
		GameManager.Instance.RemoveObject( SetData.x, SetData.y, SetData.h );
	}
}
