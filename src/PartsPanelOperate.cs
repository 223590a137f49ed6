using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 部品操作パネル
/// Open while one part is being edited: a new part being placed (Mode.Set, opened by CheckPartsBase) or a
/// placed part (Mode.Replace, opened by PartsReplaceControler). The arrow buttons turn the part, Decide and
/// Cancel close the panel through the opener's callbacks, and Move lets the player pick another cell for it.
/// The panel object starts inactive: activeSelf is how the game tells that it is open.
/// </summary>
public class PartsPanelOperate : MonoBehaviour
{
	/// <summary>
	/// 操作モード
	/// </summary>
	public enum Mode
	{
		Set,		// 新しい部品を設置中
		Replace,	// 設置済みの部品
	}

	/// <summary>
	/// プレビューパネルのパーツメッシュ
	/// </summary>
	public PartsPanelMesh PanelMesh;

	/// <summary>
	/// 矢印 (the tutorial re-textures it)
	/// </summary>
	public RawImage Arrow;

	/// <summary>
	/// 移動先を選んでいる
	/// </summary>
	public bool IsModeMove { get; private set; }

	/// <summary>
	/// 新しい部品を設置中
	/// </summary>
	public bool IsModeSet
	{
		get { return gameObject.activeSelf && _Mode == Mode.Set; }
	}

	private Mode _Mode;
	private Define.Parts _Parts;
	private GameObject _Target;
	private Action<MeshRenderer> _OnDecide;
	private Action _OnCancel;

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Undo or Redo can take the part away while the panel is open. Its callbacks would work on a part
		// that is gone, so the panel only closes.
		if (_Target == null)
		{
			Close();
			Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="parts">部品の種類</param>
	/// <param name="onDecide">決定時 (gets the part's mesh)</param>
	/// <param name="onCancel">キャンセル時</param>
	/// <param name="target">操作する部品</param>
	/// <param name="mode">操作モード</param>
	public void OnRun(Define.Parts parts, Action<MeshRenderer> onDecide, Action onCancel, GameObject target, Mode mode)
	{
		_Parts = parts;
		_OnDecide = onDecide;
		_OnCancel = onCancel;
		_Target = target;
		_Mode = mode;
		IsModeMove = false;

		gameObject.SetActive(true);

		// While placing, the direction is the one all previews of the kind share.
		Define.Direction dir = (mode == Mode.Set) ?
			Singleton<GameManager>.Instance.PartsPanelData.Dir : target.GetComponent<PartsBase>().SetData.Dir;
		PanelMesh.OnView(parts, dir);
	}

	/// <summary>
	/// 決定 (also called by GameManager.StartBall and the tutorial)
	/// </summary>
	public void OnDecide()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		Action<MeshRenderer> onDecide = _OnDecide;
		MeshRenderer mesh = GetMesh(_Target);
		Close();
		onDecide(mesh);

		// 履歴プッシュ
		Singleton<HistoryManager>.Instance.Push();
	}

	/// <summary>
	/// キャンセル
	/// </summary>
	public void OnCancel()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		Action onCancel = _OnCancel;
		Close();
		onCancel();

		// After a move the board has changed even when cancelled; otherwise Push adds nothing.
		Singleton<HistoryManager>.Instance.Push();
	}

	/// <summary>
	/// 移動先に設置された (CheckPartsBase has put the part at the picked cell)
	/// </summary>
	/// <param name="target">設置された部品</param>
	public void OnMovePut(GameObject target)
	{
		if (_Mode == Mode.Replace)
		{
			// 移動元の部品を消す
			_Target.GetComponent<PartsBase>().OnDelete();
			Destroy(_Target);
		}

		// The part is placed now, so the panel goes on with it as with a placed part. The opener's callbacks
		// were for the part as it was before the move and are dropped.
		IsModeMove = false;
		_Mode = Mode.Replace;
		_Target = target;

		PartsBase parts = target.GetComponent<PartsBase>();
		Define.Direction dir = parts.SetData.Dir;
		_OnDecide = (MeshRenderer mesh) => {
			EndMove(parts, mesh);
		};
		_OnCancel = () => {
			// 向きを戻す
			parts.SetDirection(dir);
			EndMove(parts, GetMesh(target));
		};

		PanelMesh.OnView(_Parts, dir);
	}

	/// <summary>
	/// 矢印ボタン
	/// </summary>
	/// <param name="direction">(int)Define.Direction: Down 0, Left 1, Up 2, Right 3</param>
	public void OnTouchArrow(int direction)
	{
		Define.Direction dir = (Define.Direction)direction;

		if (Singleton<TutorialManager>.Instance.IsTutorial)
		{
			// チュートリアル中は指示された矢印だけ押せる
			if (Singleton<TutorialManager>.Instance.CurrentCmd != TutorialCommand.Cmd.TapArrow ||
				(Define.Direction)(int)Singleton<TutorialManager>.Instance.CurrentParam != dir)
			{
				return;
			}
			Singleton<TutorialManager>.Instance.IsEndAction = true;
			if (Singleton<TutorialManager>.Instance.RedArrow != null)
			{
				Singleton<TutorialManager>.Instance.RedArrow.SetActive(false);
			}
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);

		if (_Mode == Mode.Set)
		{
			// CheckPartsBase turns the other previews to it on its next update.
			Singleton<GameManager>.Instance.PartsPanelData.Dir = dir;
		}
		_Target.GetComponent<PartsBase>().SetDirection(dir);
		PanelMesh.SetDirection(dir);
	}

	/// <summary>
	/// 決定ボタン
	/// </summary>
	public void OnTouchDecide()
	{
		if (!Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Decide))
		{
			return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorial &&
			Singleton<TutorialManager>.Instance.CurrentCmd == TutorialCommand.Cmd.DecideParts)
		{
			Singleton<TutorialManager>.Instance.IsEndAction = true;
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
		OnDecide();
	}

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	public void OnTouchCancel()
	{
		// チュートリアル中は押させない
		if (Singleton<TutorialManager>.Instance.IsTutorial)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Cancel);
		OnCancel();
	}

	/// <summary>
	/// 移動ボタン
	/// </summary>
	public void OnTouchMove()
	{
		if (IsModeMove || !Singleton<TutorialManager>.Instance.IsActiveButton(TutorialCommand.Button.Move))
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);
		IsModeMove = true;

		// While placing, the previews of the kind are already there to pick from.
		if (_Mode == Mode.Replace)
		{
			// Previews facing as the part does, except in its own column: it leaves that column, and what it
			// carried there would go with it.
			PartsBase parts = _Target.GetComponent<PartsBase>();
			int x = parts.SetData.x;
			int y = parts.SetData.y;
			Singleton<GameManager>.Instance.ReplaceCheckPartsObject(parts,
				() => {
					return parts.SetData.Dir;
				},
				(int px, int py, int ph) => {
					return px != x || py != y;
				});
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		// A placed part's panel leaves no previews or part selection behind.
		if (_Mode == Mode.Replace)
		{
			Singleton<GameManager>.Instance.DisableSelectingParts();
		}

		IsModeMove = false;
		PanelMesh.OnHide();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 移動した部品の操作終了: back to its own look, put again (a light block lays its bridges only when
	/// put outside move mode), and the part selection comes back.
	/// </summary>
	private static void EndMove(PartsBase parts, MeshRenderer mesh)
	{
		if (mesh != null)
		{
			MaterialController controller = mesh.GetComponent<MaterialController>();
			if (controller != null)
			{
				controller.ChangeMaterial(false);
			}
			else
			{
				mesh.material = Resources.Load(Define.MAT_PARTS_PUT) as Material;
			}
		}

		parts.Put();
		Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
	}

	/// <summary>
	/// 部品のメッシュ
	/// </summary>
	private static MeshRenderer GetMesh(GameObject target)
	{
		Transform mesh = target.transform.FindChild("mesh");
		return (mesh != null) ? mesh.GetComponent<MeshRenderer>() : null;
	}
}
