/*
 * Supplies the arrow part to the shared placement logic of CheckPartsBase: it names its object,
 * provides the arrow prefab, decides which cells can take an arrow, and changes materials through
 * a MaterialController.
 */
using UnityEngine;

/// <summary>
/// 配置済みのアロー部品
/// </summary>
public class CheckPartsArrow : CheckPartsBase {
	static readonly string Name = "PartsArrow";
	
	/// <summary>
	/// 開始処理
	/// </summary>
	protected override void Start() {
		// Set before base.Start, so the name is in place before any candidate is spawned.
		gameObject.name = Name;
		
		base.Start();
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// プレファブ生成
	/// </summary>
	protected override GameObject CreatePrefab() {
		return Singleton<PartsPrefabManager>.Instance.Get(Define.Parts.Arrow, 0);
	}
	
	/// <summary>
	/// A cell qualifies only if it is empty. At h = 0 the floor cell must be Normal. Higher up, the
	/// part one level below must be a half block, block, bridge or light block; for example, h = 2
	/// looks at h = 1.
	/// </summary>
	protected override bool Check(int x, int y, int h) {
		// 設置済みの場合はチェックしない
		bool result = false;
		if(!Singleton<GameManager>.Instance.IsSetObject(x, y, h)) {
			if(h == 0) {
				if(Singleton<GameManager>.Instance.Floor[x, y] == Define.Floor.Normal) {
					result = true;
				}
			} else {
				var parts = Singleton<GameManager>.Instance.GetPartsFromSetObject(x, y, h-1);
				switch(parts) {
				case Define.Parts.HalfBlock:
				case Define.Parts.Block:
				case Define.Parts.Bridge:
				case Define.Parts.LightBlock:
					result = true;
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// マテリアルを変更する
	/// </summary>
	public override void ChangeMaterial(GameObject go, bool moving) {
		var controller = go.GetComponent<MaterialController>();
		if(controller != null) {
			controller.ChangeMaterial(moving);
		}
	}
}
