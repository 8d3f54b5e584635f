// Plays the Unity player's part, headless: it loads the menu, then reads a player's commands from
// standard input, one a line, and after each prints what happened and what the screen shows.
//   click HANDLER   click the button whose handler that is (DoPlay1BtnClick, DoBtnMenu, ...)
//   toggle          flip the menu's sound toggle
//   press X Y       touch the screen at a point (pixels)
//   drag X Y        move the held touch to a point
//   release         lift the touch
//   step N          let N frames pass (60 a second)
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static Vector2 s_touch;

	public static int Main(string[] args)
	{
		Console.WriteLine(Start());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (line.Trim().Length > 0)
				Console.WriteLine(Execute(line));
		}
		Headless.Quit();
		return 0;
	}

	/// <summary>Registers the scenes and loads the menu, as the player does at launch.</summary>
	public static string Start()
	{
		Scenes.Register();
		Headless.LoadScene("MainScene");
		Headless.Step();
		return Screen();
	}

	public static string Execute(string command)
	{
		string[] words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0]) {
		case "click":
			string scene = Headless.SceneName;
			MethodInfo handler = null;
			MonoBehaviour target = ScreenBehaviours().FirstOrDefault(mb => (handler = mb.GetType().GetMethod(words[1], Type.EmptyTypes)) != null);
			if (target == null)
				return "no button " + words[1] + " here";
			handler.Invoke(target, null);
			Headless.Step();
			if (Headless.SceneName != scene)
				Headless.Step();
			break;
		case "toggle":
			Toggle toggle = (Toggle)UnityEngine.Object.FindObjectOfType(typeof(Toggle));
			if (toggle == null)
				return "no toggle here";
			toggle.isOn = !toggle.isOn;
			Headless.Step();
			break;
		case "press":
		case "drag":
			s_touch = new Vector2(Number(words[1]), Number(words[2]));
			Input.SetMouse(true, s_touch);
			Headless.Step();
			break;
		case "release":
			Input.SetMouse(false, s_touch);
			Headless.Step();
			break;
		case "step":
			Headless.Step(words.Length > 1 ? int.Parse(words[1]) : 1);
			break;
		default:
			return "commands: click HANDLER, toggle, press X Y, drag X Y, release, step N, quit";
		}
		return Screen();
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static IEnumerable<MonoBehaviour> ScreenBehaviours()
	{
		return new[] { typeof(MainSceneCS), typeof(LvUIManager) }
			.Select(t => UnityEngine.Object.FindObjectOfType(t) as MonoBehaviour)
			.Where(mb => mb != null);
	}

	/// <summary>What happened since the last command, then what the screen shows.</summary>
	public static string Screen()
	{
		List<string> lines = Headless.TakeOutput();
		MainSceneCS menu = UnityEngine.Object.FindObjectOfType(typeof(MainSceneCS)) as MainSceneCS;
		if (menu != null) {
			lines.Add(string.Format("[{0}] play1 \"{1}\"  play2 \"{2}\"  sound {3}  music {4}", Headless.SceneName,
				menu.UI_play1Text.text, menu.UI_play2Text.text, menu.UI_soundToggle.isOn ? "on" : "off", Music()));
		} else if (UnityEngine.Object.FindObjectOfType(typeof(LvFlowCS)) != null) {
			lines.Add(Level());
		} else {
			lines.Add("[" + Headless.SceneName + "]");
		}
		return string.Join(Environment.NewLine, lines);
	}

	static string Music()
	{
		SoundManager sound = UnityEngine.Object.FindObjectOfType(typeof(SoundManager)) as SoundManager;
		AudioSource loop = sound == null ? null : sound.GetComponent<AudioSource>();
		if (loop == null || loop.clip == null)
			return "none";
		return loop.clip.name + (loop.isPlaying ? " playing" : " stopped") + (loop.mute ? " (muted)" : "");
	}

	static string Level()
	{
		LvUIManager ui = LvUIManager.instance;
		BallSCS ball = BallSCS.instance;
		string state = BallSCS.currentState == BallStateType.NoOneOwned ? "NoOneOwned" : BallSCS.currentState.ToString();
		string owner = BallSCS.currentState == BallStateType.PlayerUnitOwned || BallSCS.currentState == BallStateType.OppUnitOwned
			? " by " + BallSCS.occupationSide + " " + BallSCS.occupationUnit : "";
		string result = ui.UI_resultPanel.activeSelf ? ui.UI_resultText.text : "-";
		return string.Format("[{0}] {1}  score {2}  energy {3:F2}  ball {4}{5} at {6}  indicated {7} at {8}  trail {9}  music {10}  result {11}",
			Headless.SceneName, LvUIManager.LvState, ui.currentScore, ball.currentEnerge, state, owner, ball.currentPos,
			MMSCS.instance.indicatedPlayerIndex, MMSCS.instance.GetIndicatedPUPos(Vector3.zero), Trail(), Music(), result);
	}

	static string Trail()
	{
		IndexUnitSignCS sign = UnityEngine.Object.FindObjectOfType(typeof(IndexUnitSignCS)) as IndexUnitSignCS;
		LineRenderer trail = sign == null ? null : sign.GetComponent<LineRenderer>();
		if (trail == null || !trail.enabled)
			return "hidden";
		Color c = trail.startColor;
		string colour = c == Color.green ? "green" : c == Color.white ? "white" : c == Color.red ? "red" : "grey";
		Vector3 to = trail.GetPosition(1);
		return colour + " to (" + to.x.ToString("F1", CultureInfo.InvariantCulture) + ", " + to.z.ToString("F1", CultureInfo.InvariantCulture) + ")";
	}
}
