/*
 * Checks what the program shows on start: the menu and its music, its labels in Korean, and the
 * level each play button loads.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MenuStartsWithItsMusicPlaying()
	{
		using (Play play = new Play()) {
			Assert.Contains("[MainScene]", play.Shown);
			Assert.Contains("music Choose your Team playing", play.Shown);
		}
	}

	[Fact]
	public void TheMenuSpeaksKoreanWhenTheSystemDoes()
	{
		// LANG is restored in finally so later tests start with the system's own language.
		string lang = System.Environment.GetEnvironmentVariable("LANG");
		System.Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
		try {
			using (Play play = new Play()) {
				Assert.Contains("play1 \"시작\"  play2 \"PLAY 2\"", play.Shown);
			}
		} finally {
			System.Environment.SetEnvironmentVariable("LANG", lang);
		}
	}

	[Theory]
	[InlineData("DoPlay1BtnClick", "LvFlow1")]
	[InlineData("DoPlay2BtnClick", "LvFlow2")]
	public void EachPlayButtonLoadsItsLevelWithTheFirstFootballerHoldingTheBall(string button, string level)
	{
		using (Play play = new Play()) {
			string shown = play.Do("click " + button);
			// Before the first touch each level is Ready, with the ball held by footballer 0.
			Assert.Contains("[" + level + "] Ready", shown);
			Assert.Contains("ball PlayerUnitOwned by Players 0", shown);
			Assert.Contains("music: LvMusic1", shown);
		}
	}
}
