/*
 * Places walls and kick zones near the ball through Play.Place, or from a prefab for Block1. It
 * checks the energy walls cost, the point a Block1 gives, the footballers who break walls, and the
 * kick zones' answers from MMSCS. Energy starts at 1, so 0.95 after one wall is a cost of 0.05.
 */
using UnityEngine;
using Xunit;

/// <summary>The walls (WallUnit1CS, WallUnit2CS) and the kick zones.</summary>
public class WallTests
{
	[Fact]
	public void AWallCostsEnergyOnceWhenTheBallAndItsCarrierGoThrough()
	{
		using (Play play = new Play().StartLevel("DoPlay2BtnClick")) {
			WallUnit2CS wall = Play.Place<WallUnit2CS>(UnitGroupType.Block2, 0f, 0.05f, 2f);
			play.StepUntil(() => Play.Unit<PlayerUnitCS>(0).itsPos.z > wall.itsPos.z + 1f, 300);
			// Energy is charged once as the carrier passes, and the wall is left standing.
			Assert.Equal(0.95f, BallSCS.instance.currentEnerge, 3);
			Assert.True(wall.gameObject.activeSelf);
			Play.Place<WallUnit2CS>(UnitGroupType.Block2, 0f, 0.05f, 2f);
			// A second wall at the same distance costs another 0.05, down to 0.90.
			Assert.Contains("energy 0.90", play.Do("step 120"));
		}
	}

	[Fact]
	public void AFootballerBreaksAWallBetweenHimAndTheLooseBall()
	{
		using (Play play = new Play().StartLevel("DoPlay2BtnClick")) {
			WallUnit2CS wall = Play.Place<WallUnit2CS>(UnitGroupType.Block2, 0f, 0.05f, 3f);
			play.Do("press 360 300", "drag 360 420", "release");
			play.StepUntil(() => !wall.gameObject.activeSelf, 120);
			Assert.True(BallSCS.instance.currentPos.z > wall.itsPos.z);
			// Only one wall's cost, 0.05, is taken while the ball goes past and the wall breaks.
			Assert.Equal(0.95f, BallSCS.instance.currentEnerge, 3);
		}
	}

	[Fact]
	public void AfterAGoalAFootballerBreaksAWall()
	{
		using (Play play = new Play().StartLevel("DoPlay2BtnClick")) {
			MMSCS.instance.ResetGoalPost(new Vector3(0f, 0.01f, 8f));
			play.Do("press 360 300", "drag 360 500", "release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.GoalIn, 60);
			PlayerUnitCS kicker = Play.Unit<PlayerUnitCS>(0);
			// The wall is placed 1.5 ahead of the kicker in z, at his x, while the ball is in the
			// goal.
			WallUnit2CS wall = Play.Place<WallUnit2CS>(UnitGroupType.Block2, kicker.itsPos.x, 0.05f, kicker.itsPos.z - BallSCS.instance.currentPos.z + 1.5f);
			play.StepUntil(() => !wall.gameObject.activeSelf, 120);
			Assert.Equal(BallStateType.GoalIn, BallSCS.currentState);
		}
	}

	[Fact]
	public void ABlock1WallScoresOnceForTheBallAndSinksUnderAFootballer()
	{
		using (Play play = new Play().StartLevel()) {
			// Block1's pool is empty, so no level places it: one is made from its prefab.
			GameObject block = (GameObject)Object.Instantiate(Resources.Load("UNIT/Block1"));
			// Set 0.2 below the ball and 2 ahead of it, in the carrier's path.
			block.transform.position = BallSCS.instance.currentPos + new Vector3(0f, -0.2f, 2f);
			block.GetComponent<WallUnit1CS>().Init(UnitGroupType.Block1, 0, UnitCS.RoleType.None);
			BallSCS.instance.DoEnergeUpOrDown(-0.5f);
			play.StepUntil(() => LvUIManager.instance.currentScore > 0, 120);
			// After the -0.5 the energy is 0.5; passing the block raises it by 0.2 along with the
			// point.
			Assert.Equal(0.7f, BallSCS.instance.currentEnerge, 3);
			play.StepUntil(() => block.transform.position.y < -1f, 120);
			play.Do("step 60");
			Assert.Equal(1, LvUIManager.instance.currentScore);
			// Sinking and 60 more frames change neither the score nor the energy.
			Assert.Equal(0.7f, BallSCS.instance.currentEnerge, 3);
		}
	}

	[Fact]
	public void TheKickZonesAnswerWhetherAPointLiesInAnActiveOne()
	{
		using (Play play = new Play().StartLevel()) {
			SpZone0CS zone0 = Play.Place<SpZone0CS>(UnitGroupType.SpZone0, 3f, 0.001f, 10f);
			SpZone1CS zone1 = Play.Place<SpZone1CS>(UnitGroupType.SpZone1, -6.5f, 0.001f, 10f);
			Vector3 at = zone0.itsPos;
			// The point 0.5 right, 1 up and 2.4 ahead of zone 0's centre answers 0.5; 2.6 ahead is
			// outside and answers -1.
			Assert.Equal(0.5f, MMSCS.instance.VerifyInSpZone0(at + new Vector3(0.5f, 1f, 2.4f)), 3);
			Assert.Equal(-1f, MMSCS.instance.VerifyInSpZone0(at + new Vector3(0f, 0f, 2.6f)));
			// A point 4 right and 4 behind zone 1's centre answers 4, while zone 0's centre lies
			// in no SpZone1.
			Assert.Equal(4f, MMSCS.instance.VerifyInSpZone1(zone1.itsPos + new Vector3(4f, 0f, -4f)), 3);
			Assert.Equal(-1f, MMSCS.instance.VerifyInSpZone1(at));
			// Killing zone 0 takes it out of the check, so its own centre answers -1.
			zone0.killObj();
			Assert.Equal(-1f, MMSCS.instance.VerifyInSpZone0(at));
		}
	}
}
