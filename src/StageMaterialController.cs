/*
 * Reskins one material slot of this object's renderer to match the current stage colour, using the
 * colour as an index into per-colour resource path tables.
 */
using UnityEngine;

public class StageMaterialController : MonoBehaviour {
    public int IndexMaterial = 0;

    public enum Type
    {
        Normal,
        Arrow,
        Conveyor,
    }
    public Type SetType = Type.Normal;

    void Start () {
        MeshRenderer render = GetComponent<MeshRenderer>();
        // Renderer.materials returns a copy of the array, so changes take effect only when the
        // array is assigned back at the end.
        Material[] material = render.materials;
        if (IndexMaterial >= 0 && IndexMaterial < material.Length)
        {
            int index = (int)Singleton<GameManager>.Instance.StageColor;
            switch (SetType)
            {
            // Normal swaps the whole material, while Arrow and Conveyor keep it and change only
            // its main texture.
            case Type.Normal:
                material[IndexMaterial] = Resources.Load<Material>(Define.PathStageMaterial[index]);
                break;
            case Type.Arrow:
                material[IndexMaterial].mainTexture = Resources.Load<Texture>(Define.PathStageArrowTex[index]);
                break;
            case Type.Conveyor:
                material[IndexMaterial].mainTexture = Resources.Load<Texture>(Define.PathStageConveyorTex[index]);
                break;
            default:
                break;
            }
        }
        render.materials = material;
    }
    
}
