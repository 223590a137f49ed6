using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the Player does, in a data folder of this test run, and drives it with the Player's commands.</summary>
public static class TestGame
{
	public static readonly StringWriter Log = new StringWriter();
	public static readonly Shell Shell = new Shell(Log);

	/// <summary>Runs as the test assembly loads, before any test reads Define (whose SAVE_FILE takes the data path once).</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void SetDataPath()
	{
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		EngineHost.Output = Log;
	}

	/// <summary>A fresh world and save folder (or the save kept), opened at scene first; for "game" at stage.</summary>
	public static void Start(string first = "title", int stage = -1, bool keepSave = false)
	{
		EngineHost.Reset();
		Log.GetStringBuilder().Clear();
		if (!keepSave)
		{
			foreach (string f in Directory.GetFiles(EngineHost.DataPath)) File.Delete(f);
		}
		GameManager.NextStageNo = stage;
		Scenes.Boot(first);
		WaitReady();
	}

	/// <summary>Waits for a loaded scene's fade-in to end (a game stage first lays and captures its answer, black).</summary>
	public static void WaitReady()
	{
		EngineHost.Step(2);
		WaitFor(() => FadeManager.Instance.IsTransition && FadeManager.Instance.GetFade() != FadeManager.Fade.FadeOut, 10f);
	}

	/// <summary>Runs the Player's commands, one a line.</summary>
	public static void Do(string commands)
	{
		foreach (string line in commands.Split('\n'))
		{
			Shell.Execute(line.Trim());
		}
	}

	/// <summary>Steps frames until done holds, at most seconds of game time; returns whether it came.</summary>
	public static bool WaitFor(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 60f; i++)
		{
			if (done()) return true;
			EngineHost.Step();
		}
		return done();
	}

	public static GameObject Find(string path)
	{
		return Shell.Find(path);
	}

	/// <summary>Lays a stage's answer from clear.json on the board through the game's ClearAsset, as the hint does.</summary>
	public static void LayAnswer()
	{
		GameManager.Instance.ClearData.Load();
		EngineHost.Step();
	}

	/// <summary>Starts the ball and waits for the clear window; false when the ball fails or stops instead.</summary>
	public static bool RunToGoal(float seconds = 60f)
	{
		GameManager.Instance.OnStart();
		WaitFor(() => GameManager.Instance.ClearObject.gameObject.activeSelf || GameManager.Instance.FailedObject.gameObject.activeSelf, seconds);
		return GameManager.Instance.ClearObject.gameObject.activeSelf;
	}
}
