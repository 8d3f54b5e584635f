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

	[Theory]
	[InlineData("DoPlay1BtnClick", "LvFlow1")]
	[InlineData("DoPlay2BtnClick", "LvFlow2")]
	public void EachPlayButtonLoadsItsLevelWithTheFirstFootballerHoldingTheBall(string button, string level)
	{
		using (Play play = new Play()) {
			string shown = play.Do("click " + button);
			Assert.Contains("[" + level + "] Ready", shown);
			Assert.Contains("ball PlayerUnitOwned by Players 0", shown);
			Assert.Contains("music: LvMusic1", shown);
		}
	}
}
