/*
 * Each frame, the main camera casts a ray through the mouse position, and a part under the cursor
 * that belongs to the same parent as this controller gets a highlight material. Releasing the left
 * button deletes that part and records a history step. PreMeshComp links hover, delete and
 * teardown: whatever it holds is put back to its placed look before it is replaced, when the
 * cursor leaves, and in OnDestroy. This means no highlight outlives the delete mode.
 */
using UnityEngine;

public class PartsDeleteControler : MonoBehaviour
{
	/// <summary>
	/// Renderer that is highlighted now, or null when nothing is highlighted. RestoreMaterial must
	/// see it before it is overwritten, or that mesh keeps the highlight.
	/// </summary>
	private MeshRenderer PreMeshComp;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// 入力チェック
		CheckInput();
	}

	/// <summary>
	/// 削除された時に呼ばれる
	/// </summary>
	public void OnDestroy()
	{
		// マテリアルを戻す
		RestoreMaterial( PreMeshComp );
	}

	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 入力チェック
	/// </summary>
	private void CheckInput()
	{
		// カーソル下のオブジェクトを取得
		Ray	ray = Camera.main.ScreenPointToRay( Input.mousePosition );
		RaycastHit hit = new RaycastHit();
		if( Physics.Raycast( ray, out hit ) )
		{
			GameObject hitObject = hit.collider.gameObject;		// ヒットオブジェクト
			// A hit counts only when the parent or grandparent of the collider's parent is this
			// controller's own parent. This accepts parts whose collider sits one or two levels
			// below a sibling root.
			Transform target = hitObject.transform.parent;		// 親オブジェクト
																// 自身の親オブジェクトだったら処理を行う
			if( target != null && (target.parent == transform.parent || (target.parent != null && target.parent.parent == transform.parent)) )
			{
				// 以前のオブジェクトとは異なっていたら、マテリアルを戻す
				MeshRenderer mesh = hitObject.GetComponent< MeshRenderer >();
				// The material changes only when the hovered renderer changes, so holding the
				// cursor still does not reload the resource every frame. A hit object without a
				// MeshRenderer makes PreMeshComp null, so nothing is highlighted.
				if( mesh != PreMeshComp )
				{
					RestoreMaterial( PreMeshComp );
					PreMeshComp = mesh;

					// MaterialControllerを所持している場合は、それを使用して変更する
					MaterialController component = ( mesh != null ) ? mesh.GetComponent< MaterialController >() : null;
					if( component != null )
					{
						// 変更
						component.ChangeMaterial( true );
					}
					else if( mesh != null )
                    {
                        // マテリアルを変更
                        mesh.material = Resources.Load( Define.MAT_PARTS_MOVING ) as Material;
                    }
				}

				// クリックで削除
				if( Input.GetMouseButtonUp( 0 ) )
				{
					// 削除されるパーツの方を探す
					PartsBase delParts = target.gameObject.GetComponent< PartsBase >();

					// 自身にPartsBaseが存在していない場合は
					if( delParts == null )
					{
						// When the collider's parent has no PartsBase, the part is taken from one
						// level higher. This matches the two-level nesting accepted above.
						delParts = target.parent.gameObject.GetComponent< PartsBase >();
					}

					// 削除処理
					delParts.OnDelete();
					// The destroyed part holds the highlighted renderer, so PreMeshComp is cleared
					// below instead of being restored.
					Destroy( delParts.gameObject );
					// The board has lost the parts, so Undo can bring them back.
					Singleton<HistoryManager>.Instance.Push();

					// 記憶を忘れる
					PreMeshComp = null;
				}
			}
			else
			{
				// マテリアルを戻す
				RestoreMaterial( PreMeshComp );
				// A hit on anything outside this controller's parts drops the highlight, and so
				// does the no-hit branch below.
				PreMeshComp = null;
			}
		}
		else
		{
			// マテリアルを戻す
			RestoreMaterial( PreMeshComp );
			PreMeshComp = null;
		}
	}

	private void RestoreMaterial( MeshRenderer mesh )
	{
		// Null is ignored, so callers can pass PreMeshComp on the first frame or after it was
		// cleared without checking it first.
		if( mesh == null )
		{
			return;
		}

		// MaterialControllerを所持している場合は、それを使用して変更する
		MaterialController component = mesh.GetComponent< MaterialController >();
		if( component != null )
		{
			// 戻す
			component.ChangeMaterial( false );
		}
		else
		{
			// マテリアルを戻す
			mesh.material = Resources.Load( Define.MAT_PARTS_PUT ) as Material;
		}
	}
}
