/*
 * Places single defenders of each kind near the ball in a running level and checks how they move
 * and take it: turning, shifting to block, sliding, running for a loose ball, knocking a high ball
 * down, patrolling and stopping. Play.Place puts each unit at the ball's z plus an offset, so the
 * z numbers below are distances from the ball.
 */
using UnityEngine;
using Xunit;

/// <summary>The defenders: OppUnit1CS to OppUnit4CS.</summary>
public class DefenderTests
{
	[Fact]
	public void AnOpp1DefenderTurnsToTheBallBehindHim()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit1CS opp = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, 8f, 0.55f, -3f, UnitCS.RoleType.Nomal);
			play.Do("step 2");
			// Placed 3 behind the ball, he first turns; when done he is back to Default, facing +z
			// to three decimals.
			Assert.Equal(UnitCS.BehaviourType.RotatingUpward, opp.currentBehaviour);
			play.StepUntil(() => opp.currentBehaviour == UnitCS.BehaviourType.Default, 60);
			Assert.Equal(1f, opp.transform.forward.z, 3);
		}
	}

	[Fact]
	public void AnOpp1DefenderShiftsToBlockTheCarrier()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit1CS opp = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, 5f, 0.55f, 10f, UnitCS.RoleType.RightAttacker);
			play.Do("step 60");
			// Toward the ball's x plus his side's offset, 0.5.
			Assert.InRange(opp.itsPos.x, 0.5f, 4f);
			// After 60 frames he is still on his way; after 180 in all he holds 0.5, to one
			// decimal.
			play.Do("step 120");
			Assert.Equal(0.5f, opp.itsPos.x, 1);
		}
	}

	/// <summary>
	/// Both levels use the same placement; only the sliding speed differs, 5 in level 1 and 6 in
	/// level 2.
	/// </summary>
	[Theory]
	[InlineData("DoPlay1BtnClick", 5f)]
	[InlineData("DoPlay2BtnClick", 6f)]
	public void AnOpp1DefenderSlidesAtTheCarrierInFrontOfHimAndTakesTheBall(string level, float slidingSpeed)
	{
		using (Play play = new Play().StartLevel(level)) {
			OppUnit1CS opp = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, 0f, 0.55f, 8f, UnitCS.RoleType.Nomal);
			play.StepUntil(() => opp.currentBehaviour == UnitCS.BehaviourType.Sliding, 300);
			// The gap is measured in the frame the slide starts and must be 1 to 4 ahead of the
			// ball.
			float gap = opp.itsPos.z - BallSCS.instance.currentPos.z;
			Assert.InRange(gap, 1f, 4f);
			Assert.Equal(slidingSpeed, opp.unitVelocity.magnitude, 3);
			Assert.Equal("C_rightSliding", opp.GetComponent<Animator>().playedState);
			play.StepUntil(() => BallSCS.currentState == BallStateType.OppUnitOwned, 60);
			Assert.Equal(UnitGroupType.Opp1, BallSCS.occupationSide);
		}
	}

	[Fact]
	public void AnOpp1DefenderWhoseSlideMissedTakesTheBallWithHisNextSlide()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit1CS opp = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, 0f, 0.55f, 8f, UnitCS.RoleType.Nomal);
			Transform carrier = Play.Unit<PlayerUnitCS>(0).transform;
			play.StepUntil(() => opp.currentBehaviour == UnitCS.BehaviourType.Sliding, 300);
			// Moving the carrier 8 sideways during the slide makes it miss, so the ball stays with
			// the player's side.
			carrier.position += new Vector3(8f, 0f, 0f);
			play.StepUntil(() => opp.currentBehaviour != UnitCS.BehaviourType.Sliding, 90);
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
			// The carrier is set 4 behind the defender, in front of him again, to start a second
			// slide.
			carrier.position = opp.itsPos + new Vector3(0f, 0f, -4f);
			play.StepUntil(() => opp.currentBehaviour == UnitCS.BehaviourType.Sliding, 60);
			// The wait ends on either the take or the slide's end, so a second miss is caught by
			// the side check below.
			play.StepUntil(() => BallSCS.currentState == BallStateType.OppUnitOwned || opp.currentBehaviour != UnitCS.BehaviourType.Sliding, 90);
			Assert.Equal(UnitGroupType.Opp1, BallSCS.occupationSide);
		}
	}

	[Fact]
	public void AnOpp1DefenderRunsForALooseBall()
	{
		using (Play play = new Play().StartLevel()) {
			// He stands 4 to the right and 14 ahead; the short kick leaves the ball loose in front
			// of him.
			OppUnit1CS opp = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, 4f, 0.55f, 14f, UnitCS.RoleType.Nomal);
			play.Do("step 10", "press 360 300", "drag 360 420", "release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.NoOneOwned, 5);
			play.Do("step 20");
			// After 20 frames his x speed is negative, moving toward smaller x.
			Assert.True(opp.unitVelocity.x < 0f);
			play.StepUntil(() => BallSCS.currentState != BallStateType.NoOneOwned, 120);
			Assert.Equal(UnitGroupType.Opp1, BallSCS.occupationSide);
		}
	}

	[Fact]
	public void AnOpp2RowKnocksAHigherBallDownThenTakesIt()
	{
		using (Play play = new Play().StartLevel()) {
			// With the post at 20 the long drag is a shot, shown by the red trail, and the row 6
			// ahead stands in its path.
			MMSCS.instance.ResetGoalPost(new Vector3(0f, 0.01f, 20f));
			OppUnit2CS row = Play.Place<OppUnit2CS>(UnitGroupType.Opp2, 0f, 0.05f, 6f);
			Assert.Contains("trail red", play.Do("press 360 300", "drag 360 600"));
			play.Do("release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.NoOneOwned, 5);
			// A z speed of zero means the row has stopped the ball, which is still above
			// NOMAL_UNIT_RADIUS and loose; the row takes it afterwards.
			play.StepUntil(() => BallSCS.instance.GetVelocity().z == 0f, 60);
			Assert.True(BallSCS.instance.currentPos.y > UnitCS.NOMAL_UNIT_RADIUS);
			Assert.Equal(BallStateType.NoOneOwned, BallSCS.currentState);
			play.StepUntil(() => BallSCS.currentState == BallStateType.OppUnitOwned, 60);
			Assert.Equal(UnitGroupType.Opp2, BallSCS.occupationSide);
		}
	}

	[Fact]
	public void AnOpp3DefenderPatrolsFiveEitherSideOfWhereHeWasPlaced()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit3CS opp = Play.Place<OppUnit3CS>(UnitGroupType.Opp3, 1f, 0.35f, 20f);
			// min and max start at the placed x, 1, and follow the extremes over 240 frames;
			// rounded to whole numbers they are 1 - 5 and 1 + 5.
			float min = 1f, max = 1f;
			for (int i = 0; i < 240; i++) {
				play.Do("step 1");
				min = System.Math.Min(min, opp.itsPos.x);
				max = System.Math.Max(max, opp.itsPos.x);
			}
			Assert.Equal(-4f, min, 0);
			Assert.Equal(6f, max, 0);
		}
	}

	[Fact]
	public void AnOpp3DefenderTakesTheBallInsideHisColliderAndEveryOpp3StopsForGood()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit3CS other = Play.Place<OppUnit3CS>(UnitGroupType.Opp3, -8f, 0.35f, 20f);
			// The second Opp3 is placed almost on the ball, so the first frame gives him the ball.
			OppUnit3CS opp = Play.Place<OppUnit3CS>(UnitGroupType.Opp3, -0.3f, 0.35f, 0.2f);
			play.Do("step 1");
			Assert.Equal(UnitGroupType.Opp3, BallSCS.occupationSide);
			play.Do("step 1");
			// The far one's position is taken a frame later, and 60 frames after that he must not
			// have moved at all.
			Vector3 at = other.itsPos;
			play.Do("step 60");
			Assert.Equal(UnitCS.BehaviourType.Stoped, other.currentBehaviour);
			Assert.Equal(at, other.itsPos);
		}
	}

	[Fact]
	public void AnOpp4DefenderBlocksFasterThanAnOpp1AndTakesTheBallWithoutSliding()
	{
		using (Play play = new Play().StartLevel()) {
			OppUnit1CS opp1 = Play.Place<OppUnit1CS>(UnitGroupType.Opp1, -5f, 0.55f, 12f, UnitCS.RoleType.Nomal);
			OppUnit4CS opp4 = Play.Place<OppUnit4CS>(UnitGroupType.Opp4, 5f, 0.55f, 12f, UnitCS.RoleType.Nomal);
			play.Do("step 30");
			// Both start 5 from the middle on opposite sides; after 30 frames Opp4 has covered
			// more of that distance than Opp1.
			Assert.True(5f - opp4.itsPos.x > opp1.itsPos.x + 5f);
			// Removing Opp1 leaves Opp4 the only one who can take the ball.
			opp1.killObj();
			play.StepUntil(() => BallSCS.currentState == BallStateType.OppUnitOwned, 600);
			Assert.Equal(UnitGroupType.Opp4, BallSCS.occupationSide);
			Assert.NotEqual(UnitCS.BehaviourType.Sliding, opp4.currentBehaviour);
		}
	}
}
