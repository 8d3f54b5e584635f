using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

	/// <summary>The active units of a group, read from MMSCS's pool.</summary>
	public static List<UnitCS> Units(UnitGroupType group)
	{
		GameObject[][] pools = (GameObject[][])typeof(MMSCS).GetField("_unitGOs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MMSCS.instance);
		return pools[(int)group].Where(go => go.activeSelf).Select(go => go.GetComponent<UnitCS>()).ToList();
	}

	public static T Unit<T>(int index) where T : UnitCS
	{
		GameObject[][] pools = (GameObject[][])typeof(MMSCS).GetField("_unitGOs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MMSCS.instance);
		return pools.SelectMany(p => p).Select(go => go.GetComponent<T>()).Where(u => u != null).ElementAt(index);
	}

	public static T Place<T>(UnitGroupType group, float x, float y, float dz, UnitCS.RoleType role = UnitCS.RoleType.None) where T : UnitCS
	{
		int index = MMSCS.instance.ActivateUnit(group, new Vector3(x, y, BallSCS.instance.currentPos.z + dz), role);
		return Unit<T>(index);
	}

	public void Dispose()
	{
		Headless.Quit();
	}
}
