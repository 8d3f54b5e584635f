/*
 * Moves the ball-carrying footballer near the keeper, who stands at z 78 in level 1, and checks
 * how the keeper follows, swoops, leaps and quits. Carry sets the carrier's position directly, and
 * the ball, held 1 ahead of him, goes with him.
 */
using UnityEngine;
using Xunit;

/// <summary>The goalkeeper, OppUnit0CS, 2 in front of the post at 80.</summary>
public class KeeperTests
{
	static OppUnit0CS Keeper { get { return Play.Unit<OppUnit0CS>(0); } }

	/// <summary>Takes the carrier, and so the ball, to a point on the field.</summary>
	static void Carry(float x, float z)
	{
		Play.Unit<PlayerUnitCS>(0).transform.position = new Vector3(x, 0.55f, z);
	}

	[Fact]
	public void TheKeeperFollowsTheBallsXInFrontOfHisGoal()
	{
		using (Play play = new Play().StartLevel()) {
			Carry(6f, 60f);
			play.Do("step 60");
			// The ball 15 or more away counts for 1.75 times less: x 6 is kept at about 3.4.
			Assert.Equal(6f / 1.75f, Keeper.itsPos.x, 1);
			Assert.Equal(78f, Keeper.itsPos.z, 3);
		}
	}

	[Fact]
	public void TheKeeperSwoopsForAShotAtHimAndTakesIt()
	{
		using (Play play = new Play().StartLevel()) {
			Carry(0f, 66f);
			// From z 66 the straight drag is a shot at the keeper's x, shown by the red trail.
			Assert.Contains("trail red", play.Do("step 1", "press 360 300", "drag 360 420"));
			play.Do("release");
			play.StepUntil(() => Keeper.currentBehaviour == UnitCS.BehaviourType.Swooping, 60);
			Assert.Equal("swoop", Keeper.GetComponent<Animator>().playedState);
			play.StepUntil(() => LvUIManager.LvState == PlayingState.End, 60);
			Assert.Equal(UnitGroupType.Opp0, BallSCS.occupationSide);
		}
	}

	[Fact]
	public void TheKeeperLeapsTowardAShotBesideHim()
	{
		using (Play play = new Play().StartLevel()) {
			Carry(0f, 66f);
			// The drag ends 35 pixels further right than the straight shot, so the ball passes
			// beside him and he leaps toward +x.
			Assert.Contains("trail red", play.Do("step 1", "press 360 300", "drag 395 420"));
			play.Do("release");
			play.StepUntil(() => Keeper.currentBehaviour == UnitCS.BehaviourType.Leaping, 60);
			Assert.True(Keeper.unitVelocity.x > 0f);
			Assert.Equal("LLJump", Keeper.GetComponent<Animator>().playedState);
		}
	}

	[Fact]
	public void TheKeeperStopsForGoodOnceTheBallIsPastHim()
	{
		using (Play play = new Play().StartLevel()) {
			// With the carrier at 78 the ball is at about 79, already past the keeper at 78.
			Carry(3f, 78f);
			play.Do("step 2");
			Assert.Equal(UnitCS.BehaviourType.Quiting, Keeper.currentBehaviour);
			Vector3 at = Keeper.itsPos;
			// Bringing the ball back in front of him does not undo Quiting, and he stays where he
			// was.
			Carry(3f, 70f);
			play.Do("step 60");
			Assert.Equal(UnitCS.BehaviourType.Quiting, Keeper.currentBehaviour);
			Assert.Equal(at, Keeper.itsPos);
		}
	}
}
