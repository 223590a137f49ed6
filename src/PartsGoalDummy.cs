/*
 * Registers itself as a Goal part but behaves like a block: a wall on which a ball decelerates and
 * rolls straight on.
 */
using UnityEngine;

public class PartsGoalDummy : PartsBase {
	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Goal;	// 置くもの
		if (SetData != null) {
			SetData.Parts = Parts;
		}
		Reset();
	}
	
	public override void Reset() {
	}

	public override bool IsWall(Ball ball) {
		return true;
	}

	public override void MoveBall(Ball ball) {
		ball.Deceleration();
        ball.transform.Translate (0, 0, ball.Speed * Time.deltaTime);
	}
}
