using UnityEngine;

/// <summary>
/// 
/// [Lv2 or Lv3] Initial Flow of Game-play
///
/// </summary>
public class LvFlow2CS : LvFlowCS
{
	/// <summary>
	/// Static level number that FinishPlay checks to route the score to SaveLv2Data.
	/// </summary>
	public const int	CurrentLvNum		= 3;
	/// <summary>
	/// Has to match the initializer's element count; C# reports an error otherwise, and the index
	/// wraps on this value.
	/// </summary>
	private const int	GLINE_LEN			= 129;
	private int			_indexGLine;
	/// <summary>
	/// Mixes block rows (LlBlock, RlBlock, LsBlock, RsBlock) and COpp1 with the opponent and player
	/// lines; consecutive non-space entries such as ROpp4, LOpp4 land 1 unit apart.
	/// </summary>
	private GLine[]		_genTypeArray = new GLine[GLINE_LEN] {
		GLine.Opp3, GLine.s5, GLine.Opp3, GLine.s7, GLine.Players, GLine.s7,
		GLine.SpZone, GLine.s5, GLine.LlBlock, GLine.s3, GLine.RlBlock, GLine.s8, GLine.Players,
		GLine.s7, GLine.ROpp4, GLine.s4, GLine.LOpp4, GLine.s5, GLine.Opp3, GLine.s7,
		GLine.RsBlock, GLine.s2, GLine.LsBlock, GLine.s2, GLine.Players, GLine.s5,
		GLine.COpp1, GLine.s4, GLine.Opp3, GLine.s4, GLine.LOpp1, GLine.ROpp1, GLine.s5,
		GLine.Opp2, GLine.s3, GLine.RsBlock, GLine.s2, GLine.LsBlock, GLine.s2,
		GLine.Players, GLine.s7, GLine.ROpp4, GLine.LOpp4, GLine.s3, GLine.Opp2, GLine.s5,
		GLine.Opp3, GLine.s5, GLine.ROpp4, GLine.LOpp4, GLine.s3, GLine.RsBlock, GLine.s2,
		GLine.LsBlock, GLine.s2, GLine.Players, GLine.s7, GLine.ROpp1, GLine.LOpp1, GLine.s7,
		GLine.Opp3, GLine.s5, GLine.ROpp1, GLine.LOpp1, GLine.s5, GLine.Opp3, GLine.s5,
		GLine.LsBlock, GLine.s2, GLine.RsBlock, GLine.s2, GLine.Players, GLine.s7, GLine.Opp3,
		GLine.s5, GLine.Opp2, GLine.s5, GLine.Opp3, GLine.s5, GLine.Players, GLine.s7,
		GLine.SpZone, GLine.s5, GLine.LsBlock, GLine.s5, GLine.RlBlock, GLine.s7, GLine.Players,
		GLine.s7, GLine.ROpp1, GLine.s4, GLine.LOpp1, GLine.s5, GLine.LOpp1, GLine.s4, GLine.ROpp1,
		GLine.s5, GLine.Opp3, GLine.s5, GLine.Players, GLine.s7, GLine.LOpp4, GLine.ROpp4,
		GLine.s5, GLine.Opp3, GLine.s5, GLine.ROpp4, GLine.LOpp4, GLine.s5, GLine.Players,
		GLine.s7, GLine.SpZone, GLine.s7, GLine.Opp2, GLine.s5, GLine.LOpp1, GLine.s4,
		GLine.ROpp1, GLine.s5, GLine.Players, GLine.s7, GLine.Opp3, GLine.s5, GLine.LOpp1,
		GLine.ROpp1, GLine.s7, GLine.s5, GLine.Players, GLine.s7
	};
	
	//============================================
	//	MonoBehaviour
	//============================================
	void Start()
	{
		_currentLV = CurrentLvNum;
		KGlobal.instance.LoadLv2Data();

		MMSCS.instance.LoadPrefabs();
		MMSCS.instance.PreAllocate();
		SoundManager.instance.Init();
		
		Vector3 currPos = new Vector3(0, 0.55f, BallSCS.instance.currentPos.z - 1.0f);
		// The starting player is placed at ball z - 1 with the First role, and its pool index is
		// passed on to be marked.
		int idxActivated = MMSCS.instance.ActivateUnit(UnitGroupType.Players, currPos, UnitCS.RoleType.First);
		
		MMSCS.instance.ResetIndicatedUnit(idxActivated);		// Indicated
		
		_prevGenPosZ		= currPos.z;
		// GenUnit may later push this first line further out so it starts at least 35 ahead of the
		// ball.
		_nextGenLinePosZ	= currPos.z + 17.5f;
		_indexGLine			= 0;
		_goalPostGenCount	= 0;
		_distZBetweenGoalPost = DEFAULT_DIST_Z_BTWEEN_GOALPOSTS;

		SoundManager.instance.PlayLvLoop();
		LvUIManager.instance.DoReady();
	}
	
	void Update()
	{
		// No end checks or generation run outside the Playing state.
		if (LvUIManager.LvState != PlayingState.Playing)
			return;
			
		if (BallSCS.currentState == BallStateType.OutLined ||
			BallSCS.currentState == BallStateType.OutEnerge)
		{
			FinishPlay();
			SoundManager.instance.SoundWhistle01();
			return;
		}
		
		// Losing the ball to an opponent ends play with the crowd miss sound instead of the
		// whistle.
		if (BallSCS.currentState == BallStateType.OppUnitOwned)
		{
			FinishPlay();
			SoundManager.instance.SoundCrowd_Miss();
			return;
		}
		
		GenUnit();
	}
	
	//============================================
	//	Gen Creatures
	//============================================
	private void GenUnit()
	{
		// The index only advances through SetNextGenLine, so an entry skipped by the distance
		// check below is reused.
		GLine newLine = _genTypeArray[_indexGLine];
		float genPosZ = _nextGenLinePosZ;
		float ballPosZ = BallSCS.instance.currentPos.z;
		
		SpawnGoalPost(ballPosZ);
		
		// Lines more than 55 ahead of the ball wait; the entry is retried on a later frame as the
		// ball advances.
		if (ballPosZ + TO_BE_KEPT_MAX_DIST_BALL_AND_LATEST_SPAWN < genPosZ)
			return;
		
		// Lines closer than 35 jump forward in whole units. Example: ball 40, genPosZ 60 gives
		// target 75, delta 15, and genPosZ becomes 60 + 16 = 76.
		if (ballPosZ + TO_BE_KEPT_MIN_DIST_BALL_AND_LATEST_SPAWN > genPosZ)
		{
			float minGenPosZBehindTheBall = ballPosZ + TO_BE_KEPT_MIN_DIST_BALL_AND_LATEST_SPAWN;
			float nDelta = Mathf.Round((minGenPosZBehindTheBall - genPosZ) / MIN_DIST_BETWEEN_UNIT);
			
			genPosZ += (nDelta + 1) * MIN_DIST_BETWEEN_UNIT;
		}
		
		// The band is symmetric here, 10.68 on both sides of each post: a line at post - 5 moves
		// to post + 11.68.
		if (genPosZ >= (_currGoalPostPosZ - 10.68f) && genPosZ < (_currGoalPostPosZ + 10.68f))
			genPosZ = _currGoalPostPosZ + 10.68f + MIN_DIST_BETWEEN_UNIT;
			
		if (genPosZ >= (_nextGoalPostPosZ - 10.68f) && genPosZ < (_nextGoalPostPosZ + 10.68f))
			genPosZ = _nextGoalPostPosZ + 10.68f + MIN_DIST_BETWEEN_UNIT;
		
		// Only the bits above the low nibble select the case, so all Block variants reach the
		// Block branch and all Opp1 variants the Opp1 branch.
		switch (newLine & GLine.Bin_1x20_0x4)
		{
		case GLine.space:
			// Gap example: s7 at z 90 sets the next line at 98 (90 + 7 + 1).
			newLine &= GLine.xxxx;
			SetNextGenLine(genPosZ + MIN_DIST_BETWEEN_UNIT * (int)newLine);
			break;
		case GLine.Players:
			GenPlayerUnit(genPosZ);
			SetNextGenLine(genPosZ);
			_prevGenPosZ = genPosZ;
			_prevGenLineType = UnitGroupType.Players;
			break;
		case GLine.Opp1:
			GenOpp1Unit(newLine, genPosZ);
			_prevGenLineType = UnitGroupType.Opp1;
			_prevGenPosZ = genPosZ;
			SetNextGenLine(genPosZ);
			break;
		case GLine.Opp2:
			GenOpp2Unit(genPosZ);
			SetNextGenLine(genPosZ);
			_prevGenLineType = UnitGroupType.Opp2;
			_prevGenPosZ = genPosZ;
			break;
		case GLine.Opp3:
			GenOpp3Unit(genPosZ);
			SetNextGenLine(genPosZ);
			_prevGenLineType = UnitGroupType.Opp3;
			_prevGenPosZ = genPosZ;
			break;
		case GLine.Opp4:
			GenOpp4Unit(newLine, genPosZ);
			SetNextGenLine(genPosZ);
			_prevGenLineType = UnitGroupType.Opp4;
			_prevGenPosZ = genPosZ;
			break;
		case GLine.Block:
			// Every block variant records Block2 as the previous line type.
			GenBlock(newLine, genPosZ);
			_prevGenLineType = UnitGroupType.Block2;
			_prevGenPosZ = genPosZ;
			SetNextGenLine(genPosZ);
			break;
		case GLine.SpZone:
			GenSpZone(genPosZ);
			SetNextGenLine(genPosZ);
			_prevGenLineType = UnitGroupType.SpZone1;
			_prevGenPosZ = genPosZ;
			break;
		// Entries whose masked value has no case spawn nothing but still move the sequence on.
		default:
			SetNextGenLine(genPosZ);
			break;
		}
	}
	
	//============================================
	//	Private Methods
	//============================================
	private void SetNextGenLine(float genedPosZ)
	{
		// Wrapping to 0 loops the 129 entries indefinitely.
		_indexGLine++;
		if (_indexGLine >= GLINE_LEN)
			_indexGLine = 0;

		// Unit lines leave a one-unit step before the next line.
		_nextGenLinePosZ = genedPosZ + MIN_DIST_BETWEEN_UNIT;
	}
}
