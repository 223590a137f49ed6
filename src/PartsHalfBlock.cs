using UnityEngine;

/// <summary>
/// 半ブロック
/// </summary>
public class PartsHalfBlock : PartsBase
{
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Parts = Define.Parts.HalfBlock;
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
		// Flat part: the ball only slows down and rolls forward.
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
}
