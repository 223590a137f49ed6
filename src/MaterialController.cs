using UnityEngine;

/// <summary>
/// マテリアル切り替え
/// Sits on a part's mesh. Moving shows every material slot of its renderer with the moving material; not
/// moving puts back the materials it had before the first switch, with a texture given to the part while it moved
/// (the stage colour a StageMaterialController sets at Start).
/// </summary>
public class MaterialController : MonoBehaviour
{
	/// <summary>
	/// 元のマテリアル (null until the first switch to moving)
	/// </summary>
	private Material[] _Materials = null;

	/// <summary>
	/// マテリアルを変更する
	/// </summary>
	/// <param name="moving">移動中かどうか</param>
	public void ChangeMaterial(bool moving)
	{
		Renderer mesh = GetComponent<Renderer>();
		if (mesh == null)
		{
			return;
		}

		if (moving)
		{
			if (_Materials == null)
			{
				_Materials = mesh.materials;
			}

			Material mat = Resources.Load(Define.MAT_PARTS_MOVING) as Material;
			Material[] mats = new Material[_Materials.Length];
			for (int i = 0; i < mats.Length; i++)
			{
				mats[i] = mat;
			}
			mesh.materials = mats;
		}
		else if (_Materials != null)
		{
			// 元に戻す
			Material mat = Resources.Load(Define.MAT_PARTS_MOVING) as Material;
			Material[] now = mesh.materials;
			for (int i = 0; i < now.Length && i < _Materials.Length; i++)
			{
				if (now[i].mainTexture != mat.mainTexture)
				{
					_Materials[i].mainTexture = now[i].mainTexture;
				}
			}
			mesh.materials = _Materials;
		}
	}
}
