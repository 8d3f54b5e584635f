/*
 * Drives level 1 with press, drag and release, and reads the trail colour, the ball's owner and
 * the controlled footballer from the printed lines and from BallSCS and MMSCS. The trail colour
 * tells what a release will do: grey kicks nothing, green keeps the ball and white passes. The
 * level's end and the results button are checked at the close.
 */
using UnityEngine;
using Xunit;

/// <summary>The level's UI and the touch that steers, passes and shoots.</summary>
public class TouchTests
{
	[Fact]
	public void TheLevelWaitsUntilTheFirstTouchWhichIsNoDrag()
	{
		using (Play play = new Play()) {
			Assert.Contains("Ready", play.Do("click DoPlay1BtnClick", "step 60"));
			// Sixty frames of Ready leave the ball at z 0.
			Assert.Equal(0f, BallSCS.instance.currentPos.z);
			Assert.Contains("Playing", play.Do("press 360 300"));
			// The drag after the level's opening press is no kick: the ball stays owned and moves
			// on with the carrier.
			play.Do("drag 360 600", "release", "step 5");
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
			Assert.True(BallSCS.instance.currentPos.z > 0f);
		}
	}

	[Fact]
	public void ASidewaysDragTakesTheCarrierAndTheBallToThatSideAndKicksNothing()
	{
		using (Play play = new Play().StartLevel()) {
			Assert.Contains("trail grey", play.Do("press 360 300", "drag 560 300", "step 20"));
			Vector3 carrier = MMSCS.instance.GetIndicatedPUPos(Vector3.zero);
			// Dragging right holds the ball 0.7 to the carrier's right; dragging left later gives
			// -0.7.
			Assert.Equal(0.7f, BallSCS.instance.currentPos.x - carrier.x, 3);
			// The carrier runs sideways at 5.5 a second.
			Assert.Equal(5.5f * 20f / 60f, carrier.x, 1);
			play.Do("drag 160 300", "step 30");
			carrier = MMSCS.instance.GetIndicatedPUPos(Vector3.zero);
			Assert.Equal(-0.7f, BallSCS.instance.currentPos.x - carrier.x, 3);
			// At the same speed, 30 frames take about 2.75 off about 1.83, giving near -0.92,
			// inside this range.
			Assert.InRange(carrier.x, -1f, -0.5f);
			play.Do("release", "step 10");
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
		}
	}

	[Fact]
	public void AForwardDragTowardATeammateAheadPassesToHim()
	{
		using (Play play = new Play().StartLevel()) {
			float ballZ = BallSCS.instance.currentPos.z;
			// The teammate stands 2 to the right and 15 ahead, and the drag of 18 right and 135 up
			// points at him.
			int mate = MMSCS.instance.ActivateUnit(UnitGroupType.Players, new Vector3(2f, 0.55f, ballZ + 15f), UnitCS.RoleType.None);
			Assert.Contains("trail white", play.Do("press 360 300", "drag 378 435"));
			play.Do("release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.NoOneOwned, 5);
			// Control passes to him at the kick, before he has the ball.
			Assert.Equal(mate, MMSCS.instance.indicatedPlayerIndex);
			play.StepUntil(() => BallSCS.currentState != BallStateType.NoOneOwned, 120);
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
			Assert.Equal(mate, BallSCS.occupationUnit);
		}
	}

	[Fact]
	public void AShortForwardDragKeepsAGreenTrailAndTheBall()
	{
		using (Play play = new Play().StartLevel()) {
			// A drag of only 40 keeps the ball with footballer 0 and control with him.
			Assert.Contains("trail green", play.Do("press 360 300", "drag 360 340"));
			play.Do("release", "step 10");
			Assert.Equal(0, BallSCS.occupationUnit);
			Assert.Equal(0, MMSCS.instance.indicatedPlayerIndex);
		}
	}

	[Fact]
	public void ABackwardDragHasAGreyTrailAndKicksNothing()
	{
		using (Play play = new Play().StartLevel()) {
			Assert.Contains("trail grey", play.Do("press 360 300", "drag 360 100"));
			play.Do("release", "step 10");
			Assert.Equal(BallStateType.PlayerUnitOwned, BallSCS.currentState);
		}
	}

	[Fact]
	public void WhenTheLevelEndsTheSignHidesAndTheResultShowsTheScoreAndBest()
	{
		using (Play play = new Play().StartLevel()) {
			BallSCS.instance.DoScoreUp(2);
			BallSCS.instance.DoEnergeUpOrDown(-1f);
			string shown = play.Do("step 1");
			Assert.Contains("trail hidden", shown);
			// On the ending frame the sign hides and the result is still a dash; the score and
			// best show 30 frames later.
			Assert.Contains("result -", shown);
			IndexUnitSignCS sign = (IndexUnitSignCS)Object.FindObjectOfType(typeof(IndexUnitSignCS));
			Assert.False(sign.greenSign.activeSelf || sign.yellowSign.activeSelf);
			Assert.Contains("result SCORE 2  BEST 2", play.Do("step 30"));
		}
	}

	[Fact]
	public void TheResultsButtonBringsBackTheMenu()
	{
		using (Play play = new Play().StartLevel()) {
			// While playing, the button does not leave the level; after the end it goes back to
			// the menu.
			Assert.Contains("[LvFlow1] Playing", play.Do("click DoBtnMenu"));
			BallSCS.instance.DoEnergeUpOrDown(-1f);
			play.Do("step 30");
			Assert.Contains("[MainScene]", play.Do("click DoBtnMenu"));
		}
	}
}
