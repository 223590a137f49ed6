/*
 * Spawns hidden preview copies of one part as children of this object and lets the player pick one
 * with the mouse. Copies go on every cell that passes Check, or in the tutorial only on the cell
 * named by the current PutParts step. Start chooses the per-frame routine stored in _Update, and
 * Update only calls it. Each frame, UpdateSelecting hides every candidate except the hovered one,
 * reads the mouse and turns the candidates. A commit moves the chosen part under the fixed-parts
 * object, registers it and destroys this object along with the leftover candidates.
 */
using UnityEngine;

/// <summary>
/// 配置済みオブジェクト基底クラス
/// </summary>
public abstract class CheckPartsBase : MonoBehaviour {
	/// <summary>
	/// Invoked on a commit and then set to null, so it runs at most once per assignment.
	/// </summary>
	public System.Action OnPutObject;      // オブジェクトが設置された瞬間のアクション
	/// <summary>
	/// Never run here; it is handed to the committed PartsBase as that part's own OnEraseObject.
	/// </summary>
	public System.Action OnEraseObject;    // オブジェクトが消去された瞬間のアクション
	public System.Func<Define.Direction> OnGetDirection;   // オブジェクトの向きを設定する処理
	/// <summary>
	/// Optional extra filter applied in Set after Check; when it is null, every cell that passed
	/// Check is accepted.
	/// </summary>
	public System.Func<int, int, int, bool> CheckEnableSet;    // 設置可能かどうかチェックする
	
	// 各状態のアップデート処理
	System.Action _Update = null;

	// 選択中のオブジェクト
	GameObject _SelectedObject = null;
	/// <summary>
	/// _SelectingObject is the candidate currently shown, _SelectedObject is the one the operate
	/// panel was opened for, and _SelectingMesh is the hit object whose layer and material change
	/// on commit.
	/// </summary>
	GameObject _SelectingObject = null;
	GameObject _SelectingMesh = null;

	/// <summary>
	/// プレファブ生成
	/// </summary>
	protected abstract GameObject CreatePrefab();
	
	/// <summary>
	/// 設置チェック
	/// </summary>
	protected abstract bool Check(int x, int y, int h);
	
	// 向き
	public Define.Direction Direction = Define.Direction.Max;

	protected CheckPartsBase() {
	}

	/// <summary>
	/// プレファブ取得
	/// </summary>
	protected virtual GameObject GetPrefab(int x, int y, int h) {
		// Used by Set only when CreatePrefab returned null; the base class supplies none.
		return null;
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	protected virtual void Start() {
		if(Singleton<TutorialManager>.Instance.IsTutorial) {
			_Update = UpdateTutorialSet;
		} else {
			Init();
			_Update = UpdateSelecting;
		}
	}
		
	/// <summary>
	/// 更新処理
	/// </summary>
	protected virtual void Update() {
		// _Update is null until Start runs, so this relies on Unity calling Start before the first
		// Update.
		_Update();
	}

	/// <summary>
	/// 更新処理：選択中
	/// </summary>
	void UpdateSelecting() {
		Hide();
		CheckInput();
		UpdateRotation();
	}
	
	/// <summary>
	/// 更新処理：チュートリアル・部品設置待ち
	/// </summary>
	void UpdateTutorialSet() {
		// Polled every frame until the tutorial reaches PutParts. Its Param must be an int[] of x,
		// y, h; for example, {5, 2, 0} places one candidate at x 5, y 2 on the ground.
		if(Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.PutParts) {
			var prefab = CreatePrefab();
			int[] param = Singleton<TutorialManager>.Instance.CurrentParam as int[];
			int x = param[0]; int y = param[1]; int h = param[2]; 
			if(Check(x, y, h)) {
				Set(prefab, x, y, h);
			}

			// Normal selection takes over even when Check rejected the cell, in which case no
			// candidate exists.
			_Update = UpdateSelecting;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Init() {
		// 部品生成
		var prefab = CreatePrefab();

		// マスを走査する
		for(int h = 0; h < Define.STAGE_H; h++) {
			// Covers all STAGE_H x FLOOR_Y x FLOOR_X cells, height outermost, and reuses the
			// single prefab from CreatePrefab for each instance.
			for(int y = 0; y < Define.FLOOR_Y; y++) {
				for(int x = 0; x < Define.FLOOR_X; x++) {
					// チェック
					if(Check(x, y, h)) {
						// 設置
						Set(prefab, x, y, h);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 配置済み部品設置
	/// </summary>
	void Set(GameObject prefab, int x, int y, int h) {
		// 配置可能かどうか再度チェックする
		if(CheckEnableSet != null && !CheckEnableSet(x, y, h)) {
			return;
		}
		
		// プレファブを設定
		if(prefab == null) {
			prefab = GetPrefab(x, y, h);
		}
		
		// 生成する
		var go = Instantiate(prefab, new Vector3(x, h * 0.5f, y), Quaternion.identity) as GameObject;
		// The instance sits at world position (x, h * 0.5, y), so grid y maps to world z and each
		// height step is half a unit; for example, x 1, y 5, h 1 gives (1, 0.5, 5).
		if(go != null) {
			// メッシュを非表示
			EnableMesh(go, false);

			// 親を設定
			go.transform.parent = this.gameObject.transform;
			// Being a child of this object is what makes it a candidate for Hide, UpdateRotation
			// and the hit test in CheckInput.
			PartsBase parts = go.GetComponent<PartsBase>();
			parts.Set(x, y, h);

			// マテリアルを変更する
			var mesh = go.transform.FindChild("mesh");
			// Candidates start with the moving material; the put material is restored only in
			// Open's confirm callback.
			ChangeMaterial(mesh.gameObject, true);

			// ゲームオブジェクトのレイヤーを変更する
			mesh.gameObject.layer = (int)Define.Layer.Selecting;
		}
	}
	
	/// <summary>
	/// 子オブジェクトのメッシュの有効/無効を設定する
	/// </summary>
	protected virtual void EnableMesh(GameObject go, bool enable) {
		if(!go) {
			return;
		}
		if(go.transform.childCount == 0) {
			return;
		}
		
		// For each direct child, this uses its MeshRenderer or else the MeshRenderer on its first
		// child.
		for(int i = 0; i < go.transform.childCount; i++) {
			var child = go.transform.GetChild(i);
			if(child == null) {
				continue;
			}
			
			// メッシュ取得
			MeshRenderer mesh = child.GetComponent<MeshRenderer>();
			if(mesh == null) {
				// 子を検索する
				mesh = child.GetChild(0).GetComponent<MeshRenderer>();
				if(mesh == null) {
					continue;
				}
			}
			
			// メッシュの有効/無効を設定
			mesh.enabled = enable;
		}
	}
	
	/// <summary>
	/// 配置済み部品非表示
	/// </summary>
	void Hide() {
		for(int i = 0; i < this.gameObject.transform.childCount; i++) {
			var obj = this.gameObject.transform.GetChild(i);
			// Every candidate except _SelectingObject is hidden each frame, so with nothing
			// selected all of them stay hidden.
			EnableMesh(obj.gameObject, obj.gameObject == _SelectingObject);
		}
	}
	
	/// <summary>
	/// 入力チェック
	/// </summary>
	void CheckInput() {
		// カメラ移動中は無視する
		if(Singleton<GameManager>.Instance.IsMoveCamera) {
			return;
		}
		
		// マウスから飛ばすレイ
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ray, out hit)) {
			// 当たったオブジェクトを取得
			var go = hit.collider.gameObject;
			var parent = go.transform.parent;
			
			// 子オブジェクトかどうかチェック
			bool result = false;
			// A hit counts only when the collider is two or three levels below this object. In the
			// three-level case, parent is lifted so that it always ends up as the candidate
			// itself.
			if(parent != null && parent.parent == this.gameObject.transform) {
				// 関係ないオブジェクトを除外
				result = true;
			} else if(parent != null && parent.parent != null
				&& parent.parent.parent == this.gameObject.transform) {
				// 配置込み部品の子オブジェクトを除外
				result = true;
				
				parent = parent.parent;
			}
			
			if(result) {
				// 左ボタンを押したとき
				if(Input.GetMouseButton(0)) {
					// 選択中
					_SelectingMesh = go;
					_SelectingObject = parent.gameObject;
					
					EnableMesh(_SelectingObject, true);
				} 
				// 左ボタンを開放したとき
				else if(Input.GetMouseButtonUp(0)) {
					// Outside move mode, releasing the button opens the panel. If a part is
					// already being set, picking the same candidate does nothing, and picking a
					// different one cancels the current edit first.
					if(!Singleton<GameManager>.Instance.PartsPanelOperate.IsModeMove) {
						// 移動モードでない
						bool open = false;	// 操作パネルを開くかどうか
						if(Singleton<GameManager>.Instance.PartsPanelOperate.IsModeSet) {
							// 部品設置中

							// 別の部品を選択したかどうか
							if(_SelectedObject != parent.gameObject) {
								open = true;

								// 設定中の部品をキャンセル
								Singleton<GameManager>.Instance.PartsPanelOperate.OnCancel();

								// 選択オブジェクトを変更
								_SelectingMesh = go;
								_SelectedObject = _SelectingObject = parent.gameObject;
							}
						} else {
							// 部品未設置
							open = true;

							// 選択オブジェクトを変更
							_SelectingMesh = go;
							_SelectedObject = _SelectingObject = parent.gameObject;
						}

						// オブジェクト未選択？
						if(!_SelectedObject) open = false;

						// 操作パネルを開く
						if(open) {	
							Open();
						}
					} else {
						// 選択中オブジェクトを変更
						_SelectingMesh = go;
						// In move mode, releasing the button commits at once. ChangeParent must
						// run before Destroy(this.gameObject); otherwise the chosen part would be
						// destroyed along with its old parent.
						_SelectedObject = _SelectingObject = parent.gameObject;
						
						// 親を変更する
						ChangeParent(_SelectedObject);
						_SelectingMesh.layer = (int)Define.Layer.Put;	// レイヤーを変更する
						EnableMesh(_SelectingObject, true);
						
						// 設置された瞬間のアクションを設定する
						var parts = _SelectedObject.GetComponent<PartsBase>();

						// データの追加
						Singleton<GameManager>.Instance.AddObject(parts.SetData);

						// 設置
						parts.Put();
						if(OnPutObject != null) {
							OnPutObject();
							OnPutObject = null;
						}

						// 消去された瞬間のアクションを設定
						parts.OnEraseObject = OnEraseObject;

						// 自分を削除
						Destroy(this.gameObject);

						// 部品操作パネルの親を配置済み部品に設定する
						Singleton<GameManager>.Instance.PartsPanelOperate.OnMovePut(_SelectedObject);
					}
				}
			} else {
				// Hitting anything else clears the shown candidate in move mode. Otherwise,
				// releasing the button opens the panel for the candidate last pressed.
				if(Singleton<GameManager>.Instance.PartsPanelOperate.IsModeMove) {
					// 部品移動中

					EnableMesh(_SelectingObject, false);
					_SelectingMesh = _SelectingObject = null;
				} else {
					// 部品移動中でない
					if(Input.GetMouseButtonUp(0)) {
						if(_SelectingObject != null) {
							_SelectedObject = _SelectingObject;
							Open();
						}
					}
				}
			}
		} else {
			if(Singleton<GameManager>.Instance.PartsPanelOperate.IsModeMove) {
				// 部品移動中

				EnableMesh(_SelectingObject, false);
				_SelectingMesh = _SelectingObject = null;
			} else {
				// 部品移動中でない
				if(Input.GetMouseButtonUp(0)) {
					// With nothing hit, the panel opens only if the pressed candidate differs from
					// the one already selected.
					if(_SelectingObject != null && _SelectedObject != _SelectingObject) {
						_SelectedObject = _SelectingObject;
						Open();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 操作画面を開く
	/// </summary>
	void Open() {
		// 選択肢を無効にする
		Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(false);

		// 親を設定する
		Singleton<GameManager>.Instance.PartsPanelOperate.OnRun(
		Singleton<GameManager>.Instance.SelectParts, 
		(MeshRenderer obj) => {
			// 部品編集操作パネルのコールバック

			// 操作前のマテリアルに変更する
			ChangeMaterial(_SelectingMesh, false);
			// Reparenting here keeps the chosen part alive through the Destroy below.
			ChangeParent(_SelectedObject);
			_SelectingMesh.layer = (int)Define.Layer.Put;	// レイヤーを変更する

			// プレハブに貼り付けた部品を戻す
			var parts = _SelectedObject.GetComponent<PartsBase>();

			// データの追加
			Singleton<GameManager>.Instance.AddObject(parts.SetData);

			// 設置
			parts.Put();
			if(OnPutObject != null) {
				OnPutObject();
				OnPutObject = null;
			}

			// 消去された瞬間のアクションを設定
			parts.OnEraseObject = OnEraseObject;

			// 削除
			Destroy(this.gameObject);
			
			// 部品選択肢パネルのコールバック
			Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
			Singleton<GameManager>.Instance.DisableSelectingParts();
		}, 
		() => {
			// 操作パネルキャンセル処理
			_SelectedObject = null;
			// Clearing all three fields makes Hide hide every candidate from the next frame on.
			_SelectingObject = null;
			_SelectingMesh = null;

			Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
		}, 
		_SelectedObject,
		PartsPanelOperate.Mode.Set);

		if(Singleton<TutorialManager>.Instance.IsTutorial) {
			if(Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.PutParts) {
				// Opening the panel during a PutParts step marks that step's action as finished.
				Singleton<TutorialManager>.Instance.IsEndAction = true;
			}
		}
	}
	
	/// <summary>
	/// マテリアルを変更する
	/// </summary>
	public virtual void ChangeMaterial(GameObject go, bool moving) {
		MeshRenderer mesh = go.GetComponent<MeshRenderer>();
		if(mesh != null) {
			if(moving) {
				// 移動中用マテリアル読み込み
				// Resources.Load runs on every call and the material is not cached.
				mesh.material = Resources.Load(Define.MAT_PARTS_MOVING) as Material;
			} else {
				// 移動終了用マテリアル読み込み
				mesh.material = Resources.Load(Define.MAT_PARTS_PUT) as Material;
			}
		}
	}
	
	/// <summary>
	/// 親を配置済み部品のオブジェクトに変更する
	/// </summary>
	void ChangeParent(GameObject go) {
		var parent = GameObject.Find(Define.GO_NAME_PARTS_FIXED);
		go.transform.parent = parent.transform;
	}
	
	/// <summary>
	/// 向きを更新する
	/// </summary>
	void UpdateRotation() {
		if(OnGetDirection == null) {
			return;
		}
		var direction = OnGetDirection();
		// Direction starts at Define.Direction.Max, so the first value that differs turns every
		// candidate; after that, candidates turn again only when the value changes.
		if(direction != Direction) {
			// 情報更新
			Direction = direction;
			
			// 子供の回転を更新する
			for(int i = 0; i < transform.childCount; i++) {
				var obj = transform.GetChild(i);
				if(obj == null) continue;

				var parts = obj.GetComponent<PartsBase>();
				if(parts != null) {
					parts.SetDirection(direction);
				}
			}
		}
	}
}
