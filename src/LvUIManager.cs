using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's UI: the ready text, the score, the result panel, and the touch that MMSCS.Dictate
/// turns into steering, passes and shots. The level waits, Ready, until the first touch.
/// </summary>
public class LvUIManager : MonoBehaviour
{
	public static PlayingState LvState = PlayingState.Ready;

	public Text UI_readyText;
	public Text UI_scoreText;
	public GameObject UI_resultPanel;
	public Text UI_resultText;

	private bool _isBtned = false;
	private bool _isTouching = false;
	private Vector2 _touchStartPos;
	private int _currentScore = 0;

	private static LvUIManager s_Instance = null;
	public static LvUIManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(LvUIManager)) as LvUIManager;
			}
			if (s_Instance == null) {
				GameObject obj = new GameObject("LvUIManager");
				s_Instance = obj.AddComponent(typeof(LvUIManager)) as LvUIManager;
			}
			return s_Instance;
		}
	}

	public int currentScore {
		get {
			return _currentScore;
		}
		set {
			_currentScore = value;
		}
	}

	public void DoReady()
	{
		LvState = PlayingState.Ready;
		_currentScore = 0;
		Time.timeScale = 0f;

		if (UI_readyText) {
			UI_readyText.gameObject.SetActive(true);
		}
		if (UI_resultPanel) {
			UI_resultPanel.SetActive(false);
		}
	}

	private void Update()
	{
		if (UI_scoreText) {
			UI_scoreText.text = _currentScore.ToString();
		}

		if (LvState == PlayingState.Ready) {
			// The first touch starts play; it is not taken as a drag.
			if (Input.GetMouseButtonDown(0)) {
				LvState = PlayingState.Playing;
				Time.timeScale = 1f;
				if (UI_readyText) {
					UI_readyText.gameObject.SetActive(false);
				}
			}
			return;
		}

		if (LvState == PlayingState.Playing) {
			DictateTouch();
		}
	}

	/// <summary>
	/// One Dictate a frame. The drag is measured from the press point in screen pixels; it is valid
	/// when it points forward, and only a valid drag kicks on release.
	/// </summary>
	private void DictateTouch()
	{
		Vector2 touchPos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			_isTouching = true;
			_touchStartPos = touchPos;
		}

		if (!_isTouching) {
			MMSCS.instance.Dictate(Vector2.zero, false, false, true);
			return;
		}

		Vector2 swipeV = touchPos - _touchStartPos;
		bool isValidTrail = swipeV.y > 0;
		if (Input.GetMouseButtonUp(0)) {
			_isTouching = false;
			MMSCS.instance.Dictate(swipeV, isValidTrail, false, isValidTrail);
			return;
		}
		MMSCS.instance.Dictate(swipeV, false, true, isValidTrail);
	}

	public void DoStopPlay()
	{
		LvState = PlayingState.End;
		_isTouching = false;
	}

	public void ShowPlayResult()
	{
		int bestScore = KGlobal.instance.LoadLv2Data();
		if (LvFlowCS.currentLv == LvFlow1CS.CurrentLvNum) {
			bestScore = KGlobal.instance.LoadLv1Data();
		}

		if (UI_resultText) {
			UI_resultText.text = "SCORE " + _currentScore + "  BEST " + bestScore;
		}
		if (UI_resultPanel) {
			UI_resultPanel.SetActive(true);
		}
	}

	/// <summary>
	/// The result panel's button, back to the menu.
	/// </summary>
	public void DoBtnMenu()
	{
		if (!UI_resultPanel || !UI_resultPanel.activeSelf) {
			return;
		}

		if (_isBtned) {
			return;
		}
		_isBtned = true;
		SoundManager.instance.SoundButtonTap();
		Resources.UnloadUnusedAssets();
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
	}
}
