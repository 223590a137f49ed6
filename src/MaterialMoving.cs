/*
 * Pulses the alpha of the object's materials. Start caches each distinct material with its
 * original color. Update sweeps a timer over half a sine period, so alpha rises from 0.5 to 1.0
 * and falls back. OnDestroy restores the cached colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialMoving : MonoBehaviour {

	class MaterialData {
		public Material Mat;
		public Color BaseColor;

		public MaterialData() {
		}
	}
	float _Timer = 0;

	List<MaterialData> _MatList = new List<MaterialData>();

	readonly float Speed = 3;

	// Use this for initialization
	void Start () {
		var ren = GetComponent<MeshRenderer>();
		foreach (Material mat in ren.materials) {
			bool found = false;
			foreach (var data in _MatList) {
				if (data.Mat == mat) {
					found = true;
					break;
				}
			}

			if (!found) {
				var data = new MaterialData();
				data.Mat = mat;
				data.BaseColor = mat.color;
				_MatList.Add(data);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		_Timer += Time.deltaTime * Speed;
		// Wrapping at PI keeps the sine non-negative; with Speed 3 one pulse lasts about 1.05
		// seconds.
		if (_Timer >= Mathf.PI) {
			_Timer -= Mathf.PI;
		}
		float a = Mathf.Sin(_Timer) * 0.5f;
		foreach (var data in _MatList) {
			var c = data.Mat.color;
			c.a = 0.5f + a;
			data.Mat.color = c;
		}
	}

	public void OnDestroy() {
		foreach (var data in _MatList) {
			data.Mat.color = data.BaseColor;
		}
	}
}
