/*
 * Checks how the two level scripts place their lines of units ahead of the ball, how MMSCS's pools
 * refuse or recall units, and where line signs stand. PlacedLines starts a level and steps it
 * frame by frame. In each frame it checks the newly active units against that frame's ball and
 * goal post, so its list gives the order in which lines were placed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level scripts' lines, MMSCS's pools, and the line signs.</summary>
public class LevelTests
{
	/// <summary>
	/// Steps frame by frame and names each line placed, its groups joined with '+', checking that it
	/// stands 35 to 55 ahead of the ball, or just past the band kept clear around a goal post.
	/// </summary>
	static List<string> PlacedLines(Play play, string playButton, int frames, float band)
	{
		play.Do("click " + playButton);
		List<string> lines = new List<string>();
		// Footballers already active before the first frame are not counted as a placed line.
		HashSet<UnitCS> seen = new HashSet<UnitCS>(Play.Units(UnitGroupType.Players));
		for (int f = 0; f < frames; f++) {
			// The first two frames press and release to start the level; after that each frame is
			// a plain step.
			play.Do(f == 0 ? "press 360 300" : f == 1 ? "release" : "step 1");
			// The ball as the level script saw it in that frame's Update.
			float ballZ = BallSCS.instance.currentPos.z;
			// Read every frame, since the post moves on during the run.
			float postZ = MMSCS.instance.GetGoalLinePos().z;
			List<string> groups = new List<string>();
			// Covers each group whose enum value lies from Opp1 to SpZone1; a unit counts only in
			// the frame where seen.Add first succeeds.
			for (UnitGroupType g = UnitGroupType.Opp1; g <= UnitGroupType.SpZone1; g++) {
				foreach (UnitCS u in Play.Units(g).Where(u => seen.Add(u))) {
					if (!groups.Contains(g.ToString()))
						groups.Add(g.ToString());
					float z = u.itsPos.z;
					// Allows 0.05 of slack around 35 and 55.
					Assert.True(z >= ballZ + 34.95f, g + " at " + z + " with the ball at " + ballZ);
					// The one exception to 55 is a line exactly 1 past the band's end at postZ +
					// 10.68.
					Assert.True(z <= ballZ + 55.05f || z == postZ + 10.68f + 1f, g + " at " + z + " with the ball at " + ballZ);
					// band is how far before the post the clear zone starts: 7.12 for level 1,
					// 10.68 for level 2.
					Assert.False(z >= postZ - band && z < postZ + 10.68f, g + " at " + z + " in the post's band");
				}
			}
			// Each new footballer puts Players at the front of the name, as in Players+SpZone0.
			foreach (UnitCS u in Play.Units(UnitGroupType.Players).Where(u => seen.Add(u)))
				groups.Insert(0, "Players");
			if (groups.Count > 0)
				lines.Add(string.Join("+", groups));
		}
		return lines;
	}

	[Fact]
	public void LvFlow1PlacesItsLinesInItsOrderAheadOfTheBall()
	{
		using (Play play = new Play()) {
			Assert.Equal(new[] {
				"Opp2+LineSign", "Opp1", "Opp1", "Opp3+LineSign", "Players+SpZone0", "Opp3+LineSign",
			}, PlacedLines(play, "DoPlay1BtnClick", 900, 7.12f));
			// LOpp1, then ROpp1: each starts on its side.
			List<UnitCS> opp1 = Play.Units(UnitGroupType.Opp1).OrderBy(u => u.itsPos.z).ToList();
			// Ordered by z, the first Opp1 has the smaller x.
			Assert.True(opp1[0].itsPos.x < opp1[1].itsPos.x);
		}
	}

	[Fact]
	public void LvFlow2PlacesItsWallsAndKickZones()
	{
		using (Play play = new Play()) {
			Assert.Equal(new[] {
				"Opp3+LineSign", "Opp3+LineSign", "Players+SpZone0", "SpZone1", "Block2", "Block2",
			}, PlacedLines(play, "DoPlay2BtnClick", 700, 10.68f));
			// Level 2's kick zones stand one on each side, at -6.5 and 6.5.
			Assert.Equal(new[] { -6.5f, 6.5f }, Play.Units(UnitGroupType.SpZone1).Select(u => u.itsPos.x).OrderBy(x => x));
			List<Vector3> walls = Play.Units(UnitGroupType.Block2).Select(u => u.itsPos).ToList();
			// LlBlock: four or five walls 4 apart, the last 0.2 inside the right side line; RlBlock
			// from the left one.
			float[] left = walls.Where(w => w.z == walls.Min(v => v.z)).Select(w => w.x).OrderBy(x => x).ToArray();
			// The row at the largest z is the right one, checked from its leftmost wall.
			float[] right = walls.Where(w => w.z == walls.Max(v => v.z)).Select(w => w.x).OrderBy(x => x).ToArray();
			Assert.InRange(left.Length, 4, 5);
			Assert.Equal(10.8f, left.Last(), 3);
			Assert.InRange(right.Length, 4, 5);
			Assert.Equal(-10.8f, right.First(), 3);
		}
	}

	[Fact]
	public void AFullPoolAnswersMinusOneAndPlacesNothing()
	{
		using (Play play = new Play().StartLevel()) {
			Assert.Equal(1, MMSCS.instance.GetGenedUnitNum(UnitGroupType.Opp0));
			// Level 1 has already made its one keeper, so a second activation is refused with -1
			// and the count stays 1; Block1 is refused in the same way.
			Assert.Equal(-1, MMSCS.instance.ActivateUnit(UnitGroupType.Opp0, new Vector3(0f, 0.5f, 30f), UnitCS.RoleType.None));
			Assert.Equal(1, MMSCS.instance.GetGenedUnitNum(UnitGroupType.Opp0));
			Assert.Equal(-1, MMSCS.instance.ActivateUnit(UnitGroupType.Block1, new Vector3(0f, 0f, 30f), UnitCS.RoleType.None));
		}
	}

	[Fact]
	public void UnitsFifteenBehindTheBallGoBackToTheirPoolButATeammateOnlyWhenBehindTheControlledOne()
	{
		using (Play play = new Play().StartLevel()) {
			play.Do("press 360 300", "drag 360 400", "release");
			play.StepUntil(() => BallSCS.currentState == BallStateType.NoOneOwned, 5);
			// The kicker, still the controlled footballer, left 17 behind the loose ball.
			PlayerUnitCS kicker = Play.Unit<PlayerUnitCS>(0);
			// Distances from the ball: the kicker is at -17, the recalled row at -16 and teammate
			// at -18, the kept row at -14 and teammate at -16.5. That last teammate is ahead of
			// the kicker though more than 15 behind the ball.
			kicker.transform.position = new Vector3(0f, 0.55f, BallSCS.instance.currentPos.z - 17f);
			OppUnit2CS row = Play.Place<OppUnit2CS>(UnitGroupType.Opp2, 8f, 0.05f, -16f);
			PlayerUnitCS behind = Play.Place<PlayerUnitCS>(UnitGroupType.Players, -8f, 0.55f, -18f);
			PlayerUnitCS ahead = Play.Place<PlayerUnitCS>(UnitGroupType.Players, -10f, 0.55f, -16.5f);
			OppUnit2CS near = Play.Place<OppUnit2CS>(UnitGroupType.Opp2, 10f, 0.05f, -14f);
			play.Do("step 2");
			Assert.False(row.gameObject.activeSelf);
			Assert.False(behind.gameObject.activeSelf);
			Assert.True(near.gameObject.activeSelf);
			Assert.True(ahead.gameObject.activeSelf);
			Assert.True(kicker.gameObject.activeSelf);
			// Control stays with the kicker, and only he and the teammate ahead remain as
			// footballers.
			Assert.Equal(0, MMSCS.instance.indicatedPlayerIndex);
			Assert.Equal(2, MMSCS.instance.GetGenedUnitNum(UnitGroupType.Players));
		}
	}

	[Fact]
	public void OnlyTheLineSignAtARowsRightEndIsMirrored()
	{
		using (Play play = new Play().StartLevel()) {
			play.Do("step 1");
			List<UnitCS> signs = Play.Units(UnitGroupType.LineSign).OrderBy(s => s.itsPos.x).ToList();
			Assert.Equal(2, signs.Count);
			// The left sign stands 0.5 left of the row's lowest x at scale 1; the right one stands
			// 0.5 past its highest x, mirrored with scale -1.
			Assert.Equal(1f, signs[0].transform.localScale.x);
			Assert.Equal(-1f, signs[1].transform.localScale.x);
			List<float> row = Play.Units(UnitGroupType.Opp2).Select(u => u.itsPos.x).ToList();
			Assert.Equal(row.Min() - 0.5f, signs[0].itsPos.x, 3);
			Assert.Equal(row.Max() + 0.5f, signs[1].itsPos.x, 3);
		}
	}
}
