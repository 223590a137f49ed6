/*
 * On Start, finds the children named up and down and hides both when Height is even. Height is not
 * serialized, so unless code sets it before Start it stays 0 and both are hidden.
 */
using UnityEngine;

public class StartController : MonoBehaviour {
	[System.NonSerialized]
	public int Height;
	
	// Use this for initialization
	void Start () {
		GameObject up = null;
		GameObject down = null;
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (child.name.Equals("up")) {
				up = child.gameObject;
			} else if (child.name.Equals("down")) {
				down = child.gameObject;
			}
		}

		if (Height % 2 == 0) {
			if (up != null) {
				up.SetActive(false);
			}

			if (down != null) {
				down.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
