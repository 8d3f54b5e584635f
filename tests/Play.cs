using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as a player runs it, through the example's commands, on a repeatable level and with
/// saved settings in a folder of the test's own.
/// </summary>
public sealed class Play : IDisposable
{
	readonly string _prefsDir;

	public string Shown { get; private set; }

	public Play(int seed = 1, string prefsDir = null)
	{
		Headless.Quit();
		_prefsDir = prefsDir ?? Path.Combine(Path.GetTempPath(), "soccer-tests-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = _prefsDir;
		UnityEngine.Random.InitState(seed);
		Shown = Program.Start();
	}

	/// <summary>Runs the commands; returns all they printed.</summary>
	public string Do(params string[] commands)
	{
		Shown = string.Join("\n", commands.Select(Program.Execute));
		return Shown;
	}

	/// <summary>Quits the program and starts it again on the same saved settings.</summary>
	public Play Restart()
	{
		return new Play(1, _prefsDir);
	}

	/// <summary>From the menu into a level, started by its first touch.</summary>
	public Play StartLevel(string playButton = "DoPlay1BtnClick")
	{
		Do("click " + playButton, "press 360 300", "release");
		return this;
	}

	/// <summary>Lets frames pass until the condition holds; fails after the limit.</summary>
	public void StepUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
			Headless.Step();
		Assert.True(condition(), "not reached in " + maxFrames + " frames");
	}

	public void Dispose()
	{
		Headless.Quit();
	}
}
