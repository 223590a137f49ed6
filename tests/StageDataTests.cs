/*
 * Loads every stage from 1 to the last bonus stage, skipping the number right after MAX_STAGE,
 * lays its stored answer, runs the ball and collects each stage that misses the goal or logs
 * errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StageDataTests
{
	[Fact]
	public void EveryPlayableStageLoadsAndItsAnswerReachesTheGoal()
	{
		List<int> failed = new List<int>();
		for (int no = 1; no <= Define.START_BONUS_STAGE + Define.MAX_BONUS_STAGE - 1; no++)
		{
			if (no == Define.MAX_STAGE + 1) continue;
			TestGame.Start("game", no);
			TestGame.LayAnswer();
			GameManager.Instance.StartBall();
			bool goal = TestGame.WaitFor(() => GameManager.Instance.ClearObject.gameObject.activeSelf, 60f);
			if (!goal || EngineHost.Errors.Count > 0) failed.Add(no);
		}
		Assert.Empty(failed);
	}
}
