/*
 * Lets the player pick up a part already placed in the stage and hand it to GameManager's operate
 * panel for replacing. A press over a part records its cell x, y, h and restarts _PressTimer. A
 * release within PressTime over a part in the same cell, with nothing stacked on it, selects that
 * part. The selected mesh is kept in PreMeshComp with the moving look until ChangeMaterial(false)
 * restores it, which both operate callbacks and OnDestroy call. Input is ignored during a tutorial
 * and while the camera moves.
 */
using UnityEngine;

public class PartsReplaceControler : MonoBehaviour
{
    /// <summary>
    /// Grid cell of the part under the last press; a release counts only over a part in this cell.
    /// </summary>
    private int _X = 0;
    private int _Y = 0;
    private int _H = 0;
    private static readonly float PressTime = 0.3f; //入れ替え出来るようになるまでの秒数
    private float _PressTimer = 0.0f;
    // Use this for initialization
    void Start()
    {
        _PressTimer = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            return;
        }

        CheckInput();
    }

    public void OnDestroy()
    {
        ChangeMaterial(PreMeshComp, false);
    }

    /// <summary>
    /// タップ・クリックした位置に仕掛けが存在するか判定する
    /// </summary>
    private void CheckInput()
    {
        if (Singleton<GameManager>.Instance.IsMoveCamera)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);//Mainカメラを基準にRayを作っている
        RaycastHit hit = new RaycastHit();
        // Counts time since the last press over a part; the tap test below allows at most
        // PressTime, 0.3 s.
        _PressTimer += Time.deltaTime;
        //Rayの作成と、 ヒットの検知----------------------------------------
        if (Physics.Raycast(ray, out hit))
        {
            GameObject hit_child = hit.collider.gameObject;
            Transform hit_obj = hit_child.transform.parent;
            // The hit collider's parent must sit under the same parent as this controller, either
            // directly or one level deeper.
            if (hit_obj != null && (hit_obj.parent == transform.parent ||
                (hit_obj.parent != null && hit_obj.parent.parent == transform.parent)))
            {
                //仕掛けのdata取得--------------------------------------------
                PartsBase parts = hit_obj.gameObject.GetComponent<PartsBase>();
                // The PartsBase may be on the collider's parent or on the object above it.
                if (parts == null)
                {
                    parts = hit_obj.parent.gameObject.GetComponent<PartsBase>();
                }
                //タップ(クリック)時処理
                if (Input.GetMouseButtonUp(0) && _PressTimer <= PressTime)  //マウスがタッチまたはクリックされた時
                {
                    // Example: a press at cell (2,3,0) and a release 0.2 s later over the same
                    // cell, with nothing above, selects the part. Releasing over another cell or
                    // holding past 0.3 s does not.
                    if (IsReplace(parts) && parts.SetData.x == _X && parts.SetData.y == _Y && parts.SetData.h == _H)
                    {
                        MeshRenderer mesh = hit_child.GetComponent<MeshRenderer>();
                        // Tapping the selected mesh again does nothing; tapping a different one
                        // first reverts the previous selection and cancels its operation.
                        if (mesh != PreMeshComp)
                        {
                            if (PreMeshComp != null)
                            {
                                ChangeMaterial(PreMeshComp, false);
                                Singleton<GameManager>.Instance.PartsPanelOperate.OnCancel();
                            }
                            PreMeshComp = mesh;
                            ChangeMaterial(PreMeshComp, true);
                            MaterialController controller = mesh.GetComponent<MaterialController>();
                            if (controller != null)
                            {
                                controller.ChangeMaterial(true);
                            }
                            else if (mesh != null)
                            {
                                mesh.material = Resources.Load(Define.MAT_PARTS_MOVING) as Material;
                            }

                            // Saved so that the second callback can restore the part's facing.
                            Define.Direction old_dir = parts.SetData.Dir;

                            Singleton<GameManager>.Instance.DisableSelectingParts();
                            Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(false);
                            Singleton<GameManager>.Instance.PartsPanelOperate.OnRun(parts.SetData.Parts,
                                (MeshRenderer obj) => {
                                    ChangeMaterial(obj, false);
                                    Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
                                    parts.Put();
                                },
                                () => {
                                    if (parts != null)
                                    {
                                        parts.SetDirection(old_dir);
                                    }
                                    ChangeMaterial(PreMeshComp, false);
                                    Singleton<GameManager>.Instance.PartsPanelSelect.SetActive(true);
                                    parts.Put();
                                },
                                parts.gameObject,
                                PartsPanelOperate.Mode.Replace);
                        }
                    }
                }
                else if (Input.GetMouseButtonDown(0))
                {
                    // A press only records the cell; selection waits for the release.
                    _X = parts.SetData.x;
                    _Y = parts.SetData.y;
                    _H = parts.SetData.h;
                    _PressTimer = 0.0f;
                }
            }
        }

    }

    /// <summary>
    /// A part can be replaced only if the cell above is empty, or if that cell holds a dummy and
    /// the cell two above is empty. For example, a part at h 0 with a dummy at h 1 and nothing at h
    /// 2 qualifies.
    /// </summary>
    private bool IsReplace(PartsBase parts)
    {
        if(parts == null)
        {
            return false;
        }
        if (!Singleton<GameManager>.Instance.IsSetObject(parts.SetData.x, parts.SetData.y, parts.SetData.h + 1))
        {
            return true;
        }
        else
        {
            GameManager.SetData data = Singleton<GameManager>.Instance.GetParts(parts.SetData.x, parts.SetData.y, parts.SetData.h + 1);
            if (data.IsDummy)
            {
                //2段重ね
                data = Singleton<GameManager>.Instance.GetParts(parts.SetData.x, parts.SetData.y, parts.SetData.h + 2);
                if (data == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //パーツの見た目を変更する
    private void ChangeMaterial(MeshRenderer mesh, bool moving)
    {
        //パーツの見た目を変更---------------------------------------
        if (mesh == null)
        {
            return;
        }

        MaterialController controller = mesh.GetComponent<MaterialController>();
        if (controller != null)
        {
            controller.ChangeMaterial(moving);
            if (!moving)
            {
                PreMeshComp = null;
            }
        }
        else if (moving)
        {
            mesh.material = Resources.Load(Define.MAT_PARTS_MOVING) as Material;
        }
        else
        {
            mesh.material = Resources.Load(Define.MAT_PARTS_PUT) as Material;
            PreMeshComp = null;
        }
    }
    /// <summary>
    /// Mesh currently showing the moving look; null when nothing is selected.
    /// </summary>
    private MeshRenderer PreMeshComp = null;     //前回見た目を変更したオブジェクト
}
