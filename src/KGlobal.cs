using UnityEngine;

/// <summary>
/// Kept across scenes like SoundManager: the sound setting and the best scores, saved with
/// PlayerPrefs; sign-in, leaderboard and scores through the game service (Social); the
/// interstitial ads.
/// </summary>
public class KGlobal : MonoBehaviour
{
	private const string KEY_SOUND_SET = "SoundSet";
	private const string KEY_LV1_BEST = "Lv1Best";
	private const string KEY_LV2_BEST = "Lv2Best";
	private const string KEY_REQUEST_AD_COUNT = "RequestAdCount";
	private const string LEADERBOARD_LV1 = "LEADERBOARD_LV1";
	private const string LEADERBOARD_LV2 = "LEADERBOARD_LV2";
	private const string INTERSTITIAL_AD_UNIT = "INTERSTITIAL_AD_UNIT";

	private static KGlobal s_Instance = null;
	public static KGlobal instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(KGlobal)) as KGlobal;

				if (s_Instance == null) {
					GameObject go = new GameObject("KGlobal");
					s_Instance = go.AddComponent(typeof(KGlobal)) as KGlobal;
				}
			}
			return s_Instance;
		}
	}

	private bool _authenticated = false;
	private bool _soundSetVal = true;
	private InterstitialAd _interstitialAd = null;

	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

	//##[ Game service ]##---------------------

	public void InitGameSevice()
	{
		Social.localUser.Authenticate(success => {
			_authenticated = success;
		});
	}

	public bool Authenticated {
		get {
			return _authenticated;
		}
	}

	public void ShowLeaderBoard()
	{
		if (_authenticated) {
			Social.ShowLeaderboardUI();
		}
	}

	//##[ Sound setting ]##---------------------

	public bool soundSetVal {
		get {
			return _soundSetVal;
		}
	}

	/// <summary>
	/// Reads the saved setting, on by default, and applies it to SoundManager.
	/// </summary>
	public void LoadUISettingData()
	{
		_soundSetVal = PlayerPrefs.GetInt(KEY_SOUND_SET, 1) == 1;
		SoundManager.instance.MuteSound(!_soundSetVal);
	}

	public void ChangeSoundSetValue(bool val)
	{
		_soundSetVal = val;
		PlayerPrefs.SetInt(KEY_SOUND_SET, val ? 1 : 0);
		PlayerPrefs.Save();
	}

	//##[ Best scores ]##---------------------

	public int LoadLv1Data()
	{
		return PlayerPrefs.GetInt(KEY_LV1_BEST, 0);
	}

	public int LoadLv2Data()
	{
		return PlayerPrefs.GetInt(KEY_LV2_BEST, 0);
	}

	public void SaveLv1Data(int score)
	{
		SaveBestScore(KEY_LV1_BEST, LEADERBOARD_LV1, score);
	}

	public void SaveLv2Data(int score)
	{
		SaveBestScore(KEY_LV2_BEST, LEADERBOARD_LV2, score);
	}

	/// <summary>
	/// Keeps the higher of the saved best and score, and reports it to the leaderboard.
	/// </summary>
	private void SaveBestScore(string key, string leaderboard, int score)
	{
		int bestScore = PlayerPrefs.GetInt(key, 0);
		if (score > bestScore) {
			bestScore = score;
		}
		PlayerPrefs.SetInt(key, bestScore);
		PlayerPrefs.Save();

		if (_authenticated) {
			Social.ReportScore(bestScore, leaderboard, success => { });
		}
	}

	//##[ Ads ]##---------------------

	public void InitAd()
	{
		if (_interstitialAd == null) {
			_interstitialAd = new InterstitialAd(INTERSTITIAL_AD_UNIT);
		}
	}

	public void RequestInterstitalAd()
	{
		if (_interstitialAd != null) {
			_interstitialAd.LoadAd();
		}
	}

	public void IncreaseRequestAdCount()
	{
		PlayerPrefs.SetInt(KEY_REQUEST_AD_COUNT, PlayerPrefs.GetInt(KEY_REQUEST_AD_COUNT, 0) + 1);
		PlayerPrefs.Save();
	}

	public void ShowInterstitalAd()
	{
		if (_interstitialAd != null && _interstitialAd.IsLoaded()) {
			_interstitialAd.Show();
		}
	}
}
