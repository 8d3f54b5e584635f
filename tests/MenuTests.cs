/*
 * Goes through the menu's services: the saved sound toggle, the rank and rate buttons, and the
 * best scores and ad count kept when a level ends. Restart makes a new Play on the same settings
 * folder, so whatever is checked after it must have been saved.
 */
using UnityEngine;
using Xunit;

/// <summary>The menu's services through KGlobal: sound setting, best scores, leaderboard, ads, rating.</summary>
public class MenuTests
{
	[Fact]
	public void ASavedSoundOffStaysOffAndMutedAfterARestart()
	{
		using (Play play = new Play()) {
			Assert.Contains("sound on  music Choose your Team playing", play.Shown);
			play.Do("toggle");
			// The restarted game reads the saved toggle, so the menu music plays muted.
			using (Play again = play.Restart()) {
				Assert.Contains("sound off  music Choose your Team playing (muted)", again.Shown);
				Assert.Contains("music: Choose your Team (muted)", again.Shown);
			}
		}
	}

	[Fact]
	public void FlippingTheToggleMutesOrUnmutesMusicAndEffectsAndSavesIt()
	{
		using (Play play = new Play()) {
			Assert.Contains("sound off  music Choose your Team playing (muted)", play.Do("toggle"));
			// The default of 1 means the check can only pass if 0 was written; the later check
			// uses 0 for the same reason.
			Assert.Equal(0, PlayerPrefs.GetInt("SoundSet", 1));
			Assert.Contains("sound on  music Choose your Team playing", play.Do("toggle"));
			Assert.DoesNotContain("(muted)", play.Shown);
			Assert.Equal(1, PlayerPrefs.GetInt("SoundSet", 0));
			play.Do("toggle");
			// Once muted, effects still play but are marked muted, as the click sound shows.
			Assert.Contains("sound: COMMON_Click (muted)", play.Do("click DoPlay1BtnClick"));
		}
	}

	[Fact]
	public void TheRankButtonShowsTheLeaderboardOnceASecond()
	{
		using (Play play = new Play()) {
			KGlobal.instance.SaveLv1Data(7);
			Assert.Contains("leaderboard: LEADERBOARD_LV1 7", play.Do("click DoBtnRank"));
			// A click 30 frames after the first shows nothing; after 60 frames in all it shows
			// again.
			Assert.DoesNotContain("leaderboard", play.Do("step 30", "click DoBtnRank"));
			Assert.Contains("leaderboard: LEADERBOARD_LV1 7", play.Do("step 30", "click DoBtnRank"));
		}
	}

	[Fact]
	public void TheRateButtonOpensTheRatingPage()
	{
		using (Play play = new Play()) {
			Assert.Contains("open url: market://details?id=" + Application.identifier, play.Do("click DoBtnRate"));
		}
	}

	[Fact]
	public void ALevelsEndKeepsTheHigherBestScoreAndShowsAnInterstitial()
	{
		using (Play play = new Play().StartLevel()) {
			BallSCS.instance.DoScoreUp(3);
			BallSCS.instance.DoEnergeUpOrDown(-1f);
			string shown = play.Do("step 30");
			Assert.Contains("ad: interstitial INTERSTITIAL_AD_UNIT loaded", shown);
			Assert.Contains("ad: interstitial INTERSTITIAL_AD_UNIT shown", shown);
			Assert.Contains("result SCORE 3  BEST 3", shown);
			// Each level end adds one to RequestAdCount.
			Assert.Equal(1, PlayerPrefs.GetInt("RequestAdCount", 0));

			play.Do("click DoBtnMenu");
			play.StartLevel();
			BallSCS.instance.DoScoreUp(1);
			BallSCS.instance.DoEnergeUpOrDown(-1f);
			// A lower score, 1, leaves the best at 3.
			Assert.Contains("result SCORE 1  BEST 3", play.Do("step 30"));
			Assert.Equal(2, PlayerPrefs.GetInt("RequestAdCount", 0));
		}
	}

	[Fact]
	public void TheBestScoreComesBackAfterARestart()
	{
		using (Play play = new Play().StartLevel("DoPlay2BtnClick")) {
			BallSCS.instance.DoScoreUp(4);
			BallSCS.instance.DoEnergeUpOrDown(-1f);
			play.Do("step 30");
			using (Play again = play.Restart()) {
				// Best scores are kept per level: level 2 holds 4 while level 1 still answers 0.
				Assert.Equal(4, KGlobal.instance.LoadLv2Data());
				Assert.Equal(0, KGlobal.instance.LoadLv1Data());
			}
		}
	}
}
