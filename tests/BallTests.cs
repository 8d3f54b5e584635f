/*
 * Drives a running level through Play and checks how the ball's state ends: a goal, a kick past a
 * side line, energy run out, a defender's take, a lob from a kick zone, and the post moving on.
 * Each test starts level 1 with its first touch, places or moves units through MMSCS, then steps
 * frames until a state is reached. It then reads the printed lines for the score, energy and
 * sounds.
 */
using UnityEngine;
using Xunit;

/// <summary>The ball and the goal post in a running level.</summary>
public class BallTests
{
	[Fact]
	public void AForwardDragAtAnOpenGoalShootsAndTheGoalAddsAPoint()
	{
		using (Play play = new Play().StartLevel()) {
			// Moving the post to 15 puts the goal within one shot, and the 200-pixel drag up the
			// screen shows a red trail before release.
			MMSCS.instance.ResetGoalPost(new Vector3(0f, 0.01f, 15f));
			Assert.Contains("trail red", play.Do("press 360 300", "drag 360 500"));
			play.Do("release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.GoalIn, 120);
			// The score and the cheer are read from the frame after GoalIn.
			string shown = play.Do("step 1");
			Assert.Contains("score 1", shown);
			Assert.Contains("sound: Cheer1", shown);
		}
	}

	[Fact]
	public void ABallKickedOutPastASideLineEndsTheLevelWithTheWhistle()
	{
		using (Play play = new Play().StartLevel()) {
			play.Do("press 360 300", "drag 660 310", "release");
			play.StepUntil(() => LvUIManager.LvState == PlayingState.End, 120);
			Assert.Equal(BallStateType.OutLined, BallSCS.currentState);
			// The ball must end beyond the half width on one side, not just stop.
			Assert.True(Mathf.Abs(BallSCS.instance.currentPos.x) > LvFlowCS.FEILD_HALF_WIDTH);
			Assert.Contains("sound: Ref_Whistle_01", play.Do("step 1"));
		}
	}

	[Fact]
	public void EnergyTakenToZeroEndsTheLevel()
	{
		using (Play play = new Play().StartLevel()) {
			// Energy starts at 1, so 1 - 0.6 prints 0.40; a second -0.6 would give -0.2, which is
			// shown as 0.00 with the level ended.
			BallSCS.instance.DoEnergeUpOrDown(-0.6f);
			Assert.Contains("energy 0.40", play.Do("step 1"));
			BallSCS.instance.DoEnergeUpOrDown(-0.6f);
			string shown = play.Do("step 1");
			Assert.Contains("End", shown);
			Assert.Contains("energy 0.00  ball OutEnerge", shown);
			Assert.Contains("sound: Ref_Whistle_01", shown);
		}
	}

	[Fact]
	public void ABallTakenByADefenderEndsTheLevelWithTheCrowdsMiss()
	{
		using (Play play = new Play().StartLevel()) {
			// An Opp2 placed 2 ahead of the ball lies in the carrier's path, so running on is
			// enough for it to take the ball.
			MMSCS.instance.ActivateUnit(UnitGroupType.Opp2, new Vector3(0f, 0.05f, BallSCS.instance.currentPos.z + 2f), UnitCS.RoleType.None);
			play.StepUntil(() => LvUIManager.LvState == PlayingState.End, 120);
			Assert.Equal(BallStateType.OppUnitOwned, BallSCS.currentState);
			Assert.Equal(UnitGroupType.Opp2, BallSCS.occupationSide);
			Assert.Contains("sound: Crowd_Miss", play.Do("step 1"));
		}
	}

	[Fact]
	public void AKickFromAKickZoneLobsOutOfReachWithTheYellowSignUntilItComesBackDown()
	{
		using (Play play = new Play().StartLevel()) {
			// The kick zone is laid at the ball's z, so the kick starts inside it.
			MMSCS.instance.ActivateUnit(UnitGroupType.SpZone1, new Vector3(0f, 0.001f, BallSCS.instance.currentPos.z), UnitCS.RoleType.None);
			play.Do("press 360 300", "drag 360 400", "release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.Receive_IdleAir, 10);
			IndexUnitSignCS sign = (IndexUnitSignCS)Object.FindObjectOfType(typeof(IndexUnitSignCS));
			// Above 4 the ball is out of reach: it stays Receive_IdleAir and the sign shows
			// yellow.
			play.StepUntil(() => BallSCS.instance.currentPos.y > 4f, 60);
			Assert.Equal(BallStateType.Receive_IdleAir, BallSCS.currentState);
			Assert.True(sign.yellowSign.activeSelf);
			Assert.False(sign.greenSign.activeSelf);
			play.StepUntil(() => BallSCS.currentState != BallStateType.Receive_IdleAir, 180);
			Assert.Equal(BallStateType.NoOneOwned, BallSCS.currentState);
			// Once down it is loose again, at a height from 1.5 to REACH_HEIGHT.
			Assert.InRange(BallSCS.instance.currentPos.y, 1.5f, BallSCS.REACH_HEIGHT);
		}
	}

	[Fact]
	public void ThePostMovesAheadWithAKeeperOnceTheBallIsTwentyPastIt()
	{
		using (Play play = new Play().StartLevel()) {
			// The level's first post goes 80 ahead of the ball's start, with its keeper.
			GoalPostCS post = (GoalPostCS)Object.FindObjectOfType(typeof(GoalPostCS));
			Assert.Equal(new Vector3(0f, 0.01f, 80f), post.GetCachedPosition());
			Assert.Equal(new Vector3(0f, 0.5f, 78f), MMSCS.instance.GetUnitPos(UnitGroupType.Opp0, 0, Vector3.zero));

			// The carrier, taken past the post, runs on with the ball.
			PlayerUnitCS carrier = (PlayerUnitCS)Object.FindObjectOfType(typeof(PlayerUnitCS));
			carrier.transform.position = new Vector3(0f, 0.55f, 95f);
			// At 95 the carrier is 15 past the post at 80; the ball above 99.9 is about 20 past
			// it, yet the post stays put until a later frame.
			play.StepUntil(() => BallSCS.instance.currentPos.z > 99.9f, 200);
			Assert.Equal(80f, post.GetCachedPosition().z);
			play.StepUntil(() => post.GetCachedPosition().z > 80f, 10);
			Assert.True(BallSCS.instance.currentPos.z > 100f);
			// The post moves 80 further, from 80 to 160, and its keeper again stands 2 before it.
			Assert.Equal(new Vector3(0f, 0.01f, 160f), post.GetCachedPosition());
			Assert.Equal(new Vector3(0f, 0.5f, 158f), MMSCS.instance.GetUnitPos(UnitGroupType.Opp0, 0, Vector3.zero));
		}
	}
}
