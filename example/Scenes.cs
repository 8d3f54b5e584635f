// The scenes of the game as the Unity player would load them, built in code (Unity's own scene
// files are not written): the menu and the two levels.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const float BALL_RADIUS = 0.2f;

	public static void Register()
	{
		Headless.RegisterScene("MainScene", BuildMainScene);
		Headless.RegisterScene("LvFlow1", () => BuildLevel(typeof(LvFlow1CS)));
		Headless.RegisterScene("LvFlow2", () => BuildLevel(typeof(LvFlow2CS)));
	}

	static Text NewText(string name, string text, Transform parent)
	{
		Text t = new GameObject(name).AddComponent<Text>();
		t.text = text;
		t.transform.parent = parent;
		return t;
	}

	static void BuildMainScene()
	{
		GameObject canvas = new GameObject("Canvas");
		Toggle toggle = new GameObject("SoundToggle").AddComponent<Toggle>();
		toggle.transform.parent = canvas.transform;
		MainSceneCS menu = new GameObject("MainSceneCS").AddComponent<MainSceneCS>();
		menu.UI_soundToggle = toggle;
		menu.UI_play1Text = NewText("Play1Text", "PLAY", canvas.transform);
		menu.UI_play2Text = NewText("Play2Text", "PLAY 2", canvas.transform);
		toggle.onValueChanged.AddListener(isOn => menu.DoChangedSoundSetting());
	}

	/// <summary>The ball at the origin, the level's UI and the level script.</summary>
	static void BuildLevel(Type flowType)
	{
		GameObject ball = new GameObject("Ball");
		ball.tag = "Ball";
		ball.AddComponent<SphereCollider>().radius = BALL_RADIUS;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<BallSCS>();

		GameObject canvas = new GameObject("Canvas");
		LvUIManager ui = new GameObject("LvUIManager").AddComponent<LvUIManager>();
		ui.UI_readyText = NewText("ReadyText", "TOUCH TO START", canvas.transform);
		ui.UI_scoreText = NewText("ScoreText", "0", canvas.transform);
		ui.UI_resultPanel = new GameObject("ResultPanel");
		ui.UI_resultPanel.transform.parent = canvas.transform;
		ui.UI_resultText = NewText("ResultText", "", ui.UI_resultPanel.transform);

		new GameObject(flowType.Name).AddComponent(flowType);
	}
}
