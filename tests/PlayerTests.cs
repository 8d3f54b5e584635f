/*
 * Checks the player's footballers in level 1: the carrier running on with the ball, the controlled
 * one chasing a loose ball, and control passing on after a long kick.
 */
using UnityEngine;
using Xunit;

/// <summary>The footballers of the player's side.</summary>
public class PlayerTests
{
	[Fact]
	public void TheCarrierRunsUpTheFieldWithTheBall()
	{
		using (Play play = new Play().StartLevel()) {
			float startZ = BallSCS.instance.currentPos.z;
			play.Do("step 120");
			Assert.Equal(startZ + 5f, BallSCS.instance.currentPos.z, 1);
			// The ball is held 1 ahead of the controlled footballer, checked to two decimals.
			Assert.Equal(1f, BallSCS.instance.currentPos.z - MMSCS.instance.GetIndicatedPUPos(Vector3.zero).z, 2);
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
		}
	}

	[Fact]
	public void TheControlledFootballerRunsDownALooseBallAndCatchesIt()
	{
		using (Play play = new Play().StartLevel()) {
			play.Do("press 360 300", "drag 360 450", "release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.NoOneOwned, 5);
			PlayerUnitCS kicker = Play.Unit<PlayerUnitCS>(0);
			// While chasing, his z speed goes above twice NOMAL_VELOCITY_Z.
			play.StepUntil(() => kicker.unitVelocity.z > PlayerUnitCS.NOMAL_VELOCITY_Z * 2f, 30);
			play.StepUntil(() => BallSCS.currentState == BallStateType.PlayerUnitOwned, 300);
			Assert.Equal(0, BallSCS.occupationUnit);
			Assert.Contains("sound: CatchBall", play.Do("step 1"));
		}
	}

	[Fact]
	public void WhenTheBallIsFarPastHimControlPassesToTheNearestTeammateBelowIt()
	{
		using (Play play = new Play().StartLevel()) {
			PlayerUnitCS mate = Play.Place<PlayerUnitCS>(UnitGroupType.Players, -3f, 0.55f, 10f);
			PlayerUnitCS far = Play.Place<PlayerUnitCS>(UnitGroupType.Players, 9f, 0.55f, 3f);
			Assert.Contains("trail green", play.Do("press 360 300", "drag 360 700"));
			play.Do("release");
			play.StepUntil(() => MMSCS.instance.indicatedPlayerIndex != 0, 60);
			// Index 1 is mate, 10 ahead of the start, rather than far at 3.
			Assert.Equal(1, MMSCS.instance.indicatedPlayerIndex);
			Assert.True(BallSCS.instance.currentPos.z > mate.itsPos.z);
		}
	}
}
