/*
 * A solid block part: it counts as a wall, and a ball on it decelerates and keeps rolling forward
 * at its current speed.
 */
using UnityEngine;

public class PartsBlock : PartsBase {
	
	// Use this for initialization
	void Start () {
		Parts = Define.Parts.Block;	// 置くもの
		if (SetData != null) {
			SetData.Parts = Parts;
		}
	}
	
	public override void Reset() {
	}
	
	public override void MoveBall(Ball ball) {
		ball.Deceleration();
        ball.transform.Translate (0, 0, ball.Speed * Time.deltaTime);
	}
	
	public override bool IsWall(Ball ball) {
		return true;
	}
}
