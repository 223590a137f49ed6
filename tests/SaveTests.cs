using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void FirstStartWritesStageOneReleasedAndTheNextStartReadsItBack()
	{
		TestGame.Start();
		Assert.True(File.Exists(Define.SAVE_FILE));
		// Fixed layout: a 256-byte config block, then a 16-byte slot a stage (the last slot holds its 3 flags).
		Assert.Equal(256 + 99 * 16 + 3, new FileInfo(Define.SAVE_FILE).Length);
		SaveManager save = SaveManager.Instance;
		Assert.True(save.Stage[1].IsReleased);
		Assert.False(save.Stage[2].IsReleased);
		save.Stage[42].IsHint = true;
		save.Config.IsBgm = false;
		save.Save();

		TestGame.Start(keepSave: true);
		Assert.True(SaveManager.Instance.Stage[42].IsHint);
		Assert.False(SaveManager.Instance.Config.IsBgm);
		Assert.True(SaveManager.Instance.Stage[1].IsReleased);
	}

	[Fact]
	public void ClearingReleasesTutorialsThenBlocksOfTenAtSeventyPercentWithTheirBonus()
	{
		TestGame.Start();
		SaveManager save = SaveManager.Instance;
		save.ClearStage(1);
		Assert.True(save.Stage[2].IsReleased);
		Assert.False(save.Stage[3].IsReleased);
		save.ClearStage(2);
		Assert.True(save.Stage[3].IsReleased && save.Stage[10].IsReleased);
		Assert.False(save.Stage[11].IsReleased);

		// 1, 2 and four more make six of ten: not yet.
		for (int i = 3; i <= 6; i++) save.ClearStage(i);
		Assert.False(save.Stage[11].IsReleased);
		Assert.False(save.Stage[Define.START_BONUS_STAGE].IsReleased);
		save.ClearStage(7);
		Assert.True(save.Stage[11].IsReleased && save.Stage[20].IsReleased);
		Assert.False(save.Stage[21].IsReleased);
		Assert.True(save.Stage[Define.START_BONUS_STAGE].IsReleased);

		// The last block has five stages (71..75): four clears are 70 % and release its bonus only.
		for (int i = 71; i <= 74; i++) save.ClearStage(i);
		Assert.True(save.Stage[Define.START_BONUS_STAGE + 7].IsReleased);
		Assert.False(save.Stage[76].IsReleased);
	}
}
