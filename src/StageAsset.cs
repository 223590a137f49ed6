/*
 * A ScriptableObject holding the authored layout of each stage as a list of StageData. Each stage
 * has a start cell and facing, a goal cell and height with a switch flag, and a floor edit mode
 * with its cells. It also lists fixed stage parts, tunnels with ids, and the parts offered to the
 * player with their counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageAsset : ScriptableObject
{
	public enum FloorSetMode
	{
		None,
		Remove,
		Insert,
	}

	[Serializable]
	public class StageData
	{
		public StartData Start;
		public GoalData Goal;
		public FloorSetMode FloorSetMode;
		public FloorData[] Floor;
		public StagePartsData[] StageParts;
		public TunnelData[] Tunnel;
		public List<PartsData> Parts;
	}

	[Serializable]
	public class PartsData
	{
		public Define.Parts parts;
		public int num = 1;
		/// <summary>
		/// The constructor repeats the field defaults, so a new entry is one HalfSlope.
		/// </summary>
		public PartsData()
		{
			parts = Define.Parts.HalfSlope;
			num = 1;
		}
	}

	[Serializable]
	public class StartData
	{
		public int x;
		public int y;
		public bool left = true;
	}

	[Serializable]
	public class StagePartsData
	{
		public int x;
		public int y;
		public int h;
		public Define.Parts Parts = Define.Parts.Block;
		public int xx = -1;
		public int yy = -1;
		public int hh = -1;
	}

	[Serializable]
	public class TunnelData
	{
		public int id;
		public int x;
		public int y;
		public bool left = true;
	}
	
	[Serializable]
	public class FloorData
	{
		public int x;
		public int y;
	}
	
	[Serializable]
	public class GoalData
	{
		public int x;
		public int y;
		public int h;
		public bool IsSwitch;
	}

	public List<StageData> Stage;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
