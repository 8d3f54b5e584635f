/*
 * Serves as the base for level flow components. It holds the shared layout constants, the encoded
 * line kinds read by the derived sequences, and the generation and goal post state that subclasses
 * update while playing. The GenOpp1Unit to GenSpZone helpers turn one line kind at a given z into
 * pooled units through MMSCS, with random x positions inside the field. SpawnGoalPost moves the
 * goal post ahead of the ball at widening gaps. FinishPlay saves the score for the current level
 * and starts a coroutine that requests and shows an ad before the result screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// Level Management (UI-composition ,resource, flow of each level)
///
/// </summary>
public abstract class LvFlowCS : MonoBehaviour
{
	/// <summary>
	/// Static, so the value set by the active level's Start is what FinishPlay reads.
	/// </summary>
	protected static int		_currentLV = 0;
    public static int			currentLv		{ get { return _currentLV; } } 
	
	/// <summary>
	/// Each value packs a base kind above the low four bits and a variant or count in the low four.
	/// Bin_1x20_0x4 keeps only the base and xxxx keeps only the low part. A new kind needs a base
	/// not already used, since GenUnit switches on the masked value.
	/// </summary>
	public enum GLine {
		None		= 0x0,							// 0x0000 0000
		
		// 수평선충 성격
		xxxx		= 0xF,							// 0x0000 1111
		/// <summary>
		/// A space with low nibble n means a gap of n units along z before the next line.
		/// </summary>
		space		= 0x10 | 0x0,					// 0x0001 xxxx
		s1			= 0x10 | 0x1,
		s2			= 0x10 | 0x2,
		s3			= 0x10 | 0x3,
		s4			= 0x10 | 0x4,
		s5			= 0x10 | 0x5,
		s6			= 0x10 | 0x6,
		s7			= 0x10 | 0x7,
		s8			= 0x10 | 0x8,
		s9			= 0x10 | 0x9,

		// 차단선충 성격
		Opp1		= 0x20 | 0x0,
		COpp1		= 0x20 | 0x1,
		LOpp1		= 0x20 | 0x2,
		ROpp1		= 0x20 | 0x3,
		Opp2		= 0x30 | 0x0,
		Opp3		= 0x60 | 0x0,
		Opp4		= 0x80 | 0x0,
		COpp4		= 0x80 | 0x1,
		LOpp4		= 0x80 | 0x2,
		ROpp4		= 0x80 | 0x3,
		
		// 아군선충 성격
		Players		= 0xA0 | 0x0,
		
		// 방어선충 성격
		Block		= 0xC0 | 0x0,
		/// <summary>
		/// Ll and Ls rows end near the right edge; Rl and Rs rows start near the left edge (see
		/// GenBlock).
		/// </summary>
		LlBlock		= 0xC0 | 0x1,
		RlBlock		= 0xC0 | 0x2,
		LsBlock		= 0xC0 | 0x3,
		RsBlock		= 0xC0 | 0x4,
		
		// 애매선충 성격
		SpZone		= 0xE0 | 0x0,
		
		// Operators
		Bin_1x20_0x4  = 0xFFFFF0
	};
	
	public const float	FEILD_HALF_WIDTH				= 13.0f;			// 필드의 넓이의 절반
	public const float 	GROUND_POS_Y					= 0.0f;
	public const float	SHADOW_POS_Y					= GROUND_POS_Y + 0.05f;
	public const float	LIMIT_MIN_PASS_DIST_Z			= 4.0f;
	public const float 	LIMIT_MAX_PASS_DIST_Z			= 35.0f;
	/// <summary>
	/// GenUnit keeps the next generation point between ball + 35 and ball + 55 along z.
	/// </summary>
	protected const float TO_BE_KEPT_MIN_DIST_BALL_AND_LATEST_SPAWN	= LIMIT_MAX_PASS_DIST_Z;
	protected const float TO_BE_KEPT_MAX_DIST_BALL_AND_LATEST_SPAWN	= 55.0f;
	protected const float 	UNIT_LAY_POS_Y				= GROUND_POS_Y + 0.05f;
	/// <summary>
	/// Spacing step for all z offsets in generation; a space entry's count is multiplied by it.
	/// </summary>
	protected const float 	MIN_DIST_BETWEEN_UNIT		= 1.0f;				// 1 unit of z-axis-scale
	protected const float 	INFINITE_LINE_OFFSET		= 0.5f;
	
	/// <summary>
	/// The goal post gap starts at 80, grows by 7 after each post shift and is capped at 160.
	/// </summary>
	protected const float DEFAULT_DIST_Z_BTWEEN_GOALPOSTS	= 80.0f;
	protected const float DELTA_DIST_Z_BTWEEN_GOALPOSTS		= 7.0f;
	protected const float LIMIT_DIST_Z_BTWEEN_GOALPOSTS		= 160.0f;

	/// <summary>
	/// Counts goal post shifts; while it is below 1, SpawnGoalPost re-centres both posts on the
	/// ball's start z.
	/// </summary>
	protected float		_goalPostGenCount;
	protected float		_prevGenPosZ;
	protected float 	_nextGenLinePosZ;									// shared by LvFlow1CS and LvFlow2CS
	protected float 	_currGoalPostPosZ;
	protected float 	_nextGoalPostPosZ;
	protected float 	_distZBetweenGoalPost;
	protected UnitGroupType	_prevGenLineType	= UnitGroupType.None;
	
	//============================================
	//	Protected Utilty Methods
	//============================================
	protected void GenOpp1Unit(GLine newLine, float posZ) {
		// LOpp1 and ROpp1 pick a random x on their side with a matching attacker role; any other
		// value, such as COpp1, places the unit at x 0 with the Nomal role.
		float posX = 0.0f;
		UnitCS.RoleType roleType = UnitCS.RoleType.Nomal;
		switch(newLine) {
		case GLine.LOpp1:
			posX		= UnityEngine.Random.Range(-11.5f, -2.5f);
			roleType	= UnitCS.RoleType.LeftAttacker;
			break;
		case GLine.ROpp1:
			posX = UnityEngine.Random.Range(1.5f, 10.5f);
			roleType	= UnitCS.RoleType.RightAttacker;
			break;
		}
		MMSCS.instance.ActivateUnit(UnitGroupType.Opp1, new Vector3(posX, 0.55f, posZ), roleType);
	}
	
	protected void GenOpp2Unit(float posZ) {
		// The int overload of Random.Range excludes its max, giving 4 to 7 units. The x range
		// leaves room for the row: with 7 units at 1.5 spacing the first x is at most 1.5, so the
		// last is at most 10.5.
		int		count	= UnityEngine.Random.Range(4, 8);
		float	minGap	= 1.5f;
		float	posX	= 0.0f;
		posX = UnityEngine.Random.Range(-12.0f, 12.0f - count * minGap);
		
		float	firstPosX = posX;
		bool	isSignPosted = false;

		for (int i = 0; i < count; i++) {
			int idxActivated = MMSCS.instance.ActivateUnit(UnitGroupType.Opp2, new Vector3(posX, UNIT_LAY_POS_Y, posZ), UnitCS.RoleType.None);
			posX += minGap;
			
			// The sign pair is placed only if at least one activation returned an index of zero or
			// more.
			if (idxActivated >= 0)
				isSignPosted = true;
		}
		
		if (isSignPosted) {
			// After the loop posX is one gap past the last unit, so posX - minGap is the last
			// unit's x; the signs sit 0.5 outside both ends, the right one mirrored.
			MMSCS.instance.ActivateUnit(UnitGroupType.LineSign, new Vector3(firstPosX - INFINITE_LINE_OFFSET, -0.05f, posZ), UnitCS.RoleType.None);
			MMSCS.instance.ActivateUnit(UnitGroupType.LineSign, new Vector3(posX - minGap + INFINITE_LINE_OFFSET, -0.05f, posZ), UnitCS.RoleType.ReverseXScale);
		}
	}
	
	protected void GenOpp3Unit(float posZ) {
		int	count		= 3;
		float minGap	= 2.0f;
		float offset	= 5.0f;
		float posX		= 0.0f;
		// Gives an x range of [-8, 2] for three units 2 apart, keeping the row at least 5 from
		// either edge.
		posX = UnityEngine.Random.Range(-FEILD_HALF_WIDTH + offset, FEILD_HALF_WIDTH - offset - count * minGap);
		
		float	firstPosX = posX;
		bool	isSignPosted = false;

		
		for (int i = 0; i < count; i++) {
			int idxActivated = MMSCS.instance.ActivateUnit(UnitGroupType.Opp3, new Vector3(posX, 0.35f, posZ), UnitCS.RoleType.None);
			posX += minGap;
			
			if (idxActivated >= 0)
				isSignPosted = true;
		}
		
		if (isSignPosted) {
			// Signs sit 5.5 outside the outer units: a first unit at -8 gives units at -8, -6, -4
			// and signs at -13.5 and 1.5.
			MMSCS.instance.ActivateUnit(UnitGroupType.LineSign, new Vector3(firstPosX - offset - INFINITE_LINE_OFFSET, -0.05f, posZ), UnitCS.RoleType.None);
			MMSCS.instance.ActivateUnit(UnitGroupType.LineSign, new Vector3(posX + offset - minGap + INFINITE_LINE_OFFSET, -0.05f, posZ), UnitCS.RoleType.ReverseXScale);
		}
	}
	
	protected void GenOpp4Unit(GLine newLine, float posZ) {
		// Same placement as GenOpp1Unit, for the Opp4 group; COpp4 gets x 0 with the Nomal role.
		float posX = 0.0f;
		UnitCS.RoleType roleType = UnitCS.RoleType.Nomal;
		switch(newLine) {
		case GLine.LOpp4:
			posX		= UnityEngine.Random.Range(-11.5f, -2.5f);
			roleType	= UnitCS.RoleType.LeftAttacker;
			break;
		case GLine.ROpp4:
			posX = UnityEngine.Random.Range(1.5f, 10.5f);
			roleType	= UnitCS.RoleType.RightAttacker;
			break;
		}
		MMSCS.instance.ActivateUnit(UnitGroupType.Opp4, new Vector3(posX, 0.55f, posZ), roleType);
	}

	protected void GenPlayerUnit(float posZ) {
		Vector3 pos = new Vector3(0, 0.55f, posZ);
		// x stays within ±7, narrower than the field's ±13 half width.
		pos.x = UnityEngine.Random.Range(-7.0f, 7.0f);
		int idxActivated = MMSCS.instance.ActivateUnit(UnitGroupType.Players, pos, UnitCS.RoleType.None);

		// A SpZone0 marker is laid just above the ground at the player's x and z only when the
		// player was activated.
		if (idxActivated >= 0) {
			pos.y = 0.001f;
			MMSCS.instance.ActivateUnit(UnitGroupType.SpZone0, pos, UnitCS.RoleType.Nomal);
		}
	}

	protected void GenBlock(GLine newLine, float posZ) {
		float posX		= 0.0f;
		int maxCount	= 1;
		float minGap	= 4.0f;
		
		switch(newLine) {
		case GLine.LsBlock:
			// Random.Range(1, 2) on ints always returns 1.
			maxCount	= UnityEngine.Random.Range(1, 2);
			// The start is chosen so a row stepping right by 4 ends at x 10.8. For example,
			// LlBlock with 4 units starts at 13 - (2.2 + 12) = -1.2, giving -1.2, 2.8, 6.8, 10.8.
			posX = FEILD_HALF_WIDTH - (minGap * 0.5f + 0.2f + minGap * (maxCount - 1));
			break;
		case GLine.RsBlock:
			maxCount	= UnityEngine.Random.Range(1, 4);
			// Rs and Rl rows start at x -10.8 and run right; RsBlock yields 1 to 3 units and
			// RlBlock 4 or 5.
			posX = -FEILD_HALF_WIDTH + minGap * 0.5f + 0.2f;
			break;
		case GLine.LlBlock:
			maxCount	= UnityEngine.Random.Range(4, 6);
			posX = FEILD_HALF_WIDTH - (minGap * 0.5f + 0.2f + minGap * (maxCount - 1));
			break;
		case GLine.RlBlock:
			maxCount	= UnityEngine.Random.Range(4, 6);
			posX = -FEILD_HALF_WIDTH + minGap * 0.5f + 0.2f;
			break;
		}

		// A plain Block entry keeps the defaults: one unit at x 0.
		for (int i = 0; i < maxCount; i++) {
			MMSCS.instance.ActivateUnit(UnitGroupType.Block2, new Vector3(posX, UNIT_LAY_POS_Y, posZ), UnitCS.RoleType.None);
			posX += minGap;
		}
	}
	
	protected void GenSpZone(float posZ) {
		// Two zones mirrored at x ±6.5 on the same z.
		MMSCS.instance.ActivateUnit(UnitGroupType.SpZone1, new Vector3(-6.5f, 0.001f, posZ), UnitCS.RoleType.None);
		MMSCS.instance.ActivateUnit(UnitGroupType.SpZone1, new Vector3(6.5f, 0.001f, posZ), UnitCS.RoleType.None);
	}
	

	protected void SpawnGoalPost(float ballPosZ) {
		// Posts stay where they are until the goal line flag is set.
		if (GoalPostCS.isOverGoalLine == false)
			return;
			
		// Before the first shift both posts are recomputed on every call from the ball's start z;
		// with the default gap, a start of 0 gives -80 and 80.
		if (_goalPostGenCount < 1) {
			_currGoalPostPosZ	= BallSCS.instance.ballStartPosZ - _distZBetweenGoalPost;
			_nextGoalPostPosZ	= BallSCS.instance.ballStartPosZ + _distZBetweenGoalPost;
		}

		// Once the ball is 20 past the current post, the next post becomes current and a new next
		// post is set one gap ahead. In the example, the post moves to 80, next becomes 160 and
		// the gap becomes 87; after the ball passes 100 they become 160, 247 and 94.
		if (ballPosZ > _currGoalPostPosZ + 20.0f)
		{
			float tmpPos = _nextGoalPostPosZ;
			_currGoalPostPosZ	= tmpPos;
			MMSCS.instance.ResetGoalPost(new Vector3(0.0f, 0.01f, tmpPos));
			// An Opp0 unit is placed 2 units before each relocated post.
			MMSCS.instance.ActivateUnit(UnitGroupType.Opp0, new Vector3(0.0f, OppUnit0CS.OPP0_LAY_POS_Y, tmpPos - 2.0f), UnitCS.RoleType.None);
			
			_nextGoalPostPosZ	= tmpPos + _distZBetweenGoalPost;
			_distZBetweenGoalPost += DELTA_DIST_Z_BTWEEN_GOALPOSTS;
			if (_distZBetweenGoalPost > LIMIT_DIST_Z_BTWEEN_GOALPOSTS)
				_distZBetweenGoalPost = LIMIT_DIST_Z_BTWEEN_GOALPOSTS;
			
			_goalPostGenCount++;
		}
	}

	//============================================
	//	Private Methods
	//============================================
	protected void FinishPlay() {
		// Returns early once the state is End, so later calls neither save again nor restart the
		// end sequence.
		if (LvUIManager.LvState == PlayingState.End)
			return;
		
		LvUIManager.instance.DoStopPlay();

		// The static level number set in Start selects which save routine receives the current
		// score.
		if (currentLv == LvFlow1CS.CurrentLvNum)
			KGlobal.instance.SaveLv1Data(LvUIManager.instance.currentScore);
			
		if (currentLv == LvFlow2CS.CurrentLvNum)
			KGlobal.instance.SaveLv2Data(LvUIManager.instance.currentScore);
		
		StartCoroutine( ProcessEndGamePlay() );
		MMSCS.instance.HideUnitSign();
	}
	
	IEnumerator ProcessEndGamePlay() {
		// Waits one frame before requesting the interstitial ad. The 0.1 s and 0.2 s waits then
		// space out the request, the show call and the result screen; WaitForSeconds uses scaled
		// time.
		yield return null;
		
		KGlobal.instance.RequestInterstitalAd();
		KGlobal.instance.IncreaseRequestAdCount();

		yield return new WaitForSeconds(0.1f);

		KGlobal.instance.ShowInterstitalAd();

		yield return new WaitForSeconds(0.2f);
		
		LvUIManager.instance.ShowPlayResult();
	}
}
