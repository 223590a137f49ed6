/*
 * Shows at most one preview mesh from PartsMesh, indexed by the part enum value, and turns this
 * object to the chosen direction. OnView hides all meshes and then shows one. Update reapplies the
 * stored direction while the camera moves and the parts panel operation object is active.
 */
using UnityEngine;

/// @brief	プレビューパネルのパーツメッシュ
public class PartsPanelMesh : MonoBehaviour
{
	/// @brief	パーツメッシュ
	public GameObject[] PartsMesh;

	/// @brief	向き
	private Define.Direction _Dir;

	/// @brief	開始
	private void Start()
	{
		Disable();
	}

	/// 更新
	private void Update()
	{
		if( Singleton<GameManager>.Instance.IsMoveCamera )
		{
			if( Singleton<GameManager>.Instance.PartsPanelOperate.gameObject.activeSelf )
			{
				// 回る間は本当は向きを再更新する必要がないんですが・・
				// 回転中でもプレビュー更新をオンオフされると表示が崩れるのでやってます
				SetDirection( _Dir );
			}
		}
	}

	/// @brief	全て隠す
	private void Disable()
	{
		foreach( GameObject mesh in PartsMesh )
		{
			if( mesh != null )
			{
				mesh.SetActive( false );
			}
		}
	}

	/// @brief	表示する
	public void OnView( Define.Parts parts, Define.Direction dir )
	{
		Disable();

		// パーツメッシュ
		var mesh = PartsMesh[(int)parts];
		if( mesh != null )
		{
			mesh.SetActive( true );
			SetDirection( dir );
		}
	}

	/// @brief	非表示
	public void OnHide()
	{
		Disable();
	}

	/// @brief	向きを設定する
	public void SetDirection( Define.Direction dir )
	{
		_Dir = dir;

		// パーツの向きを指定する
		Vector3 angles;
		angles = transform.rotation.eulerAngles;
		angles.x = angles.z = 0.0f;
		// Yaw is the direction value times 90 plus 180, with x and z reset to zero. Direction 1,
		// for example, gives 270 degrees.
		angles.y = ( int )dir * 90 + 180.0f;

		transform.rotation = Quaternion.Euler( angles );

	}
}
