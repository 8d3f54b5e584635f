/*
 * Drives the main menu: Start sets up services, sound and ads and applies the saved sound setting,
 * and then button handlers switch scenes or open the leaderboard or rating prompt. Every handler
 * is ignored until Start has finished. A shared flag blocks repeated taps: it stays set for the
 * scene loads and is cleared after one second for the rank and rate buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainSceneCS : MonoBehaviour
{
    private bool _isBtned = false;
    private bool _isReadyToGetInput = false;
    
    public Toggle UI_soundToggle;
    public Text UI_play1Text;
    public Text UI_play2Text;

    private void Awake()
    {
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
    }

    private void Start ()
    {
        KGlobal.instance.InitGameSevice();
        SoundManager.instance.Init();

        // Settings are loaded before soundSetVal is read below.
        KGlobal.instance.LoadUISettingData();

        // Toggle state by UI UI_soundToggle.isOn
        if (UI_soundToggle)
        {
            bool val = KGlobal.instance.soundSetVal;
            UI_soundToggle.isOn = val;
        }

        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            UI_play1Text.text = "시작"; //Korean                
        }

        KGlobal.instance.InitAd();

        // Stops any looping sound left playing before the menu music starts.
        SoundManager.instance.StopLoopPlay();
        SoundManager.instance.PlayMenuMusic();
        
        // Set last, so handlers triggered during Start do nothing.
        _isReadyToGetInput = true;
    }

    /// <summary>
    /// Toggle isOn means sound on: the sound manager receives its inverse as the mute flag, and
    /// isOn itself is stored as the setting.
    /// </summary>
    public void DoChangedSoundSetting()
    {

        if (!_isReadyToGetInput) {
            return;
        }

        if (UI_soundToggle) {
            bool val = UI_soundToggle.isOn;
            val = !val;
            SoundManager.instance.MuteSound(val);
            val = !val;
            KGlobal.instance.ChangeSoundSetValue(val);
        }
    }

    public void DoPlay1BtnClick()
    {
        if (!_isReadyToGetInput) {
            return;
        }

        // The flag is never cleared on this path, because the scene is replaced.
        if (_isBtned)
            return;
        _isBtned = true;
        SoundManager.instance.SoundButtonTap();
        Resources.UnloadUnusedAssets();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LvFlow1");
    }

    public void DoPlay2BtnClick() {
        if (!_isReadyToGetInput) {
            return;
        }

        if (_isBtned) {
            return;
        }
        _isBtned = true;
        SoundManager.instance.SoundButtonTap();
        Resources.UnloadUnusedAssets();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LvFlow2");
    }

    public void DoUniformBtnClick()
    {
    }
    
    public void DoBtnRank()
    {
        if (!_isReadyToGetInput) {
            return;
        }

        if (_isBtned)
            return;
        // When the player is not signed in, the method returns without setting the flag, so the
        // button stays usable.
        if (!KGlobal.instance.Authenticated)
            return;

        _isBtned = true;
        // Invoke uses the method name as a string, so renaming ReSetBtn stops the flag from ever
        // being cleared.
        Invoke("ReSetBtn", 1f);
        KGlobal.instance.ShowLeaderBoard();
    }

    public void DoBtnRate()
    {
        if (!_isReadyToGetInput) {
            return;
        }

        if (_isBtned)
            return;
        _isBtned = true;
        Invoke("ReSetBtn", 1f);
        UniRate.Instance.RateIfNetworkAvailable();
    }

    private void ReSetBtn()
    {
        _isBtned = false;
    }
}
