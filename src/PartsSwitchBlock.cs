/*
 * A block that stays put until Run is called, then sinks down its column and carries the other
 * parts stacked there. The per-frame delegate switches from ExecWait to ExecMove, which lowers the
 * block and updates grid heights. Restart restores the block and every recorded part. A goal block
 * sinks to height 0 and a plain block to -2.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartsSwitchBlock : PartsBase
{
	System.Action _Exec;
	float _DownSpeed = -2.0f;
	public bool IsGoal;

	void Start()
	{
		if (this.IsGoal) {
			this.Parts = Define.Parts.Goal;
		} else {
			this.Parts = Define.Parts.Block;
		}
		if (this.SetData != null)
		{
			this.SetData.Parts = this.Parts;
			this._InitH = this.SetData.h;
			int h = this._InitH;
			h += (this.IsGoal) ? 0 : 2;
			// Speed grows with starting height, using integer halves. A plain block at h 2 gives h
			// 4, so 2*-2 - 1*1.5 = -5.5; a goal at h 2 gives -2.
			this._DownSpeed = (h / 2) * this._DownSpeed - ((h / 2) - 1) * (1.5f);
		}

		this._Exec = this.ExecWait;
		this._IsRunning = false;
		this.SetDirection(Define.Direction.Down);
	}
	
	public override void Update()
	{
		base.Update();
		if (this._Exec != null) {
			this._Exec();
		}
	}

	public override void Reset() {}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton<GameManager>.Instance != null)
		{
			Singleton<GameManager>.Instance.RemoveObject(this.SetData);
		}
	}
	
	public override void Restart()
	{
		this._Exec = this.ExecWait;
		this._IsRunning = false;
		this.SetData.h = this._InitH;
		Vector3 pos = this.transform.position;
		pos.y = this.SetData.h * 0.5f;
		this.transform.position = pos;
		if (this._Data != null)
		{
			foreach (DownerData data in this._Data)
			{
				data.Data.h = data.H;
				if (!data.Data.IsDummy)
				{
					pos = data.Data.Object.transform.position;
					pos.y = data.Data.h * 0.5f;
					data.Data.Object.transform.position = pos;
				}
			}
			this._Data = null;
		}
	}

	public override void MoveBall(Ball ball)
	{
		ball.Deceleration();
		ball.transform.Translate(0.0f, 0.0f, ball.Speed * Time.deltaTime);
	}
	
	public override bool IsWall(Ball ball)
	{
		return true;
	}

	public override void SetDirection(Define.Direction dir)
	{
		// The direction is stored, but every child mesh is turned to a fixed yaw of 270 whatever
		// dir is.
		this.SetData.Dir = dir;
		for (int i = 0; i < this.transform.childCount; i++) {
			Transform mesh = this.transform.GetChild(i);
			if (mesh == null) { continue; }
			Vector3 euler = mesh.rotation.eulerAngles;
			euler.y = 270.0f;
			mesh.rotation = Quaternion.Euler(euler);
		}
	}

	bool _IsRunning;
	int _InitH;
	List<DownerData> _Data;

	class DownerData
	{
		public GameManager.SetData Data;
		public int H;
	}

	public void Run()
	{
		// _IsRunning is cleared only by Start and Restart, so the block sinks once until
		// restarted.
		if (this._IsRunning) { return; }
		this._IsRunning = true;
		this._Exec = this.ExecMove;
		this._Data = new List<DownerData>();

		for (int i = 0; i < Define.STAGE_H; i++)
		{
			GameManager.SetData d = Singleton<GameManager>.Instance.GetParts(this.SetData.x, this.SetData.y, i);
			if (d == null) { continue; }
			// Every other part in the column, dummies included, is recorded with its current
			// height so Restart can undo the move.
			if (d == this.SetData) { continue; }
			DownerData dd = new DownerData();
			dd.Data = d;
			dd.H = d.h;
			this._Data.Add(dd);
		}
	}
	
	void ExecWait() {}

	void ExecMove()
	{
		float moveY = this._DownSpeed * Time.deltaTime;
		bool isDummyMove = false;
		this.transform.Translate(0.0f, moveY, 0.0f);
		bool isStop = false;
		if (this.transform.position.y < this.SetData.h * 0.5f)
		{
			// h drops as soon as the block dips below its current level; for example, from h 4
			// once y falls under 2.0.
			this.SetData.h--;

			if (this.IsGoal) {

				if (this.SetData.h < 0) {
					this.SetData.h = 0;
					Vector3 pos = this.transform.position;
					pos.y = 0;
					this.transform.position = pos;
					this._Exec = this.ExecWait;
					isStop = true;
				} else {
					isDummyMove = true;
				}

			} else {

				// The plain block stops one step past -2 and is snapped to h -2 and y -1. A goal
				// block likewise stops once it dips below y 0, at h 0.
				if (this.SetData.h < -2) {
					this.SetData.h = -2;
					Vector3 pos = this.transform.position;
					pos.y = -1;
					this.transform.position = pos;
					this._Exec = this.ExecWait;
					isStop = true;
				} else {
					isDummyMove = true;
				}
			}
		}
		foreach (DownerData data in this._Data)
		{
			// Dummy entries only change h, by one level per step of the block, except on the
			// stopping step. Real parts move by the same moveY, drop h when they pass their level,
			// and snap to h*0.5 on the stop frame.
			if (data.Data.IsDummy) {
				if (isDummyMove) {
					data.Data.h -= 1;
				}
			} else {
				if (isStop)
				{
					Vector3 pos = data.Data.Object.transform.position;
					pos.y = data.Data.h * 0.5f;
					data.Data.Object.transform.position = pos;
				}
				else
				{
					data.Data.Object.transform.Translate(0.0f, moveY, 0.0f);
					if (data.Data.Object.transform.position.y < data.Data.h * 0.5f)
					{
						data.Data.h -= 1;
					}
				}
			}
		}
	}
}
