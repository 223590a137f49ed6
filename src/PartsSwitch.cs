/*
 * The ball rolls across this switch, slowing down, and _Trans adds up the distance it travels. The
 * first time _Trans reaches 0.5, SwitchOn plays the child animation and calls Run on the
 * PartsSwitchBlock of stage-placed, non-dummy Block and Goal entries. Restart re-arms the switch
 * and puts the button back.
 */
using UnityEngine;

/// <summary>
/// スイッチ(固定部分)
/// </summary>
public class PartsSwitch : PartsBase
{
	/// <summary>
	/// Stops the switch from triggering again until Restart clears it.
	/// </summary>
	bool	_Run;			// 実行中フラグ
	Vector3	_BtnPos;		// ボタンの位置
	Transform	_Btn;

	float _Trans;			// スイッチを反応させるための境目

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Parts = Define.Parts.Switch;
		if( SetData != null )
		{
			SetData.Parts = Parts;
		}
		Reset();

		Transform child = transform.GetChild( 0 );
		if( child != null )
		{
			_Btn = child.transform.GetChild( 0 );

			if( _Btn != null )
			{
				// The button's world position at start, so Restart can undo the animation's
				// movement.
				_BtnPos = _Btn.position;
			}
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override  void Reset()
	{
		_Trans = 0.0f;
	}

	/// <summary>
	/// リスタート
	/// </summary>
	public override void Restart()
	{
		// 戻す
		base.Restart();
		_Run = false;

		if( _Btn != null )
		{
			_Btn.position = _BtnPos;
		}
	}

	/// <summary>
	/// ボールが上に乗っている間実行される
	/// </summary>
	/// <param name="ball"></param>
	public override void MoveBall( Ball ball )
	{
		ball.Deceleration();

		// 移動
		float distance = ball.Speed * Time.deltaTime;

		// 境目判定
		_Trans += distance;

		ball.transform.Translate( 0, 0, distance );

		// スイッチON
		if( _Trans >= 0.5f && !_Run )
		{
			SwitchOn();
		}
	}

	/// <summary>
	/// 壁有り無し
	/// </summary>
	/// <param name="ball"></param>
	public override bool IsWall( Ball ball )
	{
		// 壁無し
		return false;
	}

	/// <summary>
	/// スイッチON
	/// </summary>
	private void SwitchOn()
	{
		_Run = true;

		// パーツ稼働の演出
		Transform child = transform.GetChild( 0 );
		if( child != null )
		{
			Animation animation = child.GetComponent< Animation >();

			if( animation != null )
			{
				animation.Play();
			}
		}

		// ゴールブロックとブロックを、反転させる
		for( int x = 0; x < Define.FLOOR_X; ++x )
		{
			for( int y = 0; y < Define.FLOOR_Y; ++y )
			{
				for( int h = 0; h < Define.STAGE_H; ++ h )
				{
					// Every grid cell is scanned.
					GameManager.SetData data = GameManager.Instance.GetParts( x, y, h );
					// null はダメ
					if( data == null || data.Object == null )
						continue;
					// ブロックとゴールのみ
					if( data.Parts == Define.Parts.Block || data.Parts == Define.Parts.Goal )
					{
						// ステージ配置か、ダミー判定
						if( data.IsStageObject && !data.IsDummy )
						{
							// パーツ稼働の演出
							PartsSwitchBlock block = data.Object.GetComponent< PartsSwitchBlock >();

							// After the first matching stage block, the break leaves the height
							// loop, so each x and y column affects at most one entry.
							if( block != null )
							{
								block.Run();
							}

							// 終了
							break;
						}
					}
				}
			}
		}
	}
}
