/*
 * A wall unit that reacts only to collisions and has no per-frame behaviour. When a player touches
 * it at GoalIn, the wall is removed and a crack effect shows. With a loose ball, it breaks only
 * when the ball and the indicated player unit are on opposite z sides of it. While a player owns
 * the ball, or when the ball hits it, energy drops by 0.05 once per Init. A ball hit also shows an
 * effect every time.
 */
using UnityEngine;

public class WallUnit2CS : UnitCS
{
	private const string PLAYERS_TAG = "Player";
	private const string BALL_TAG = "Ball";
	
	/// <summary>
	/// Reset by InitGO and shared by the player and ball cases, so the 0.05 energy penalty is
	/// applied at most once in total.
	/// </summary>
	private bool _isAppliedPenalty;
	
	//=======================================================================================
	//=======================================================================================
	void Awake ()
	{
		_itsT = this.transform;
	}

	//=======================================================================================
	//=======================================================================================
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == PLAYERS_TAG) {
			Vector3 uPos = _itsT.position;
		
			if (BallSCS.currentState == BallStateType.GoalIn) {
				killObj ();
				MMSCS.instance.EffectCrack (uPos + new Vector3 (0.0f, 1.0f, 0.0f));
			} else if (BallSCS.currentState == BallStateType.NoOneOwned) {
				// Only the z of the indicated player unit's position is used, to find which side
				// of the wall that unit is on.
				float unitInFirst = MMSCS.instance.GetIndicatedPUPos (uPos).z;
				float ballStateZ = BallSCS.instance.currentPos.z;
					
				// Example: wall at z 10, ball at z 15 and indicated unit at z 8 means they are on
				// opposite sides, so the wall breaks. A ball exactly at the wall's z breaks
				// nothing.
				if (ballStateZ > uPos.z) {
					if (unitInFirst < uPos.z) {
						killObj ();
						MMSCS.instance.EffectCrack (uPos + new Vector3 (0.0f, 1.0f, 0.0f));
					}
				}
			
				if (ballStateZ < uPos.z) {
					if (unitInFirst > uPos.z) {
						killObj ();
						MMSCS.instance.EffectCrack (uPos + new Vector3 (0.0f, 1.0f, 0.0f));
					}
				
				}
			} else if (BallSCS.currentState == BallStateType.PlayerUnitOwned) {
				if (!_isAppliedPenalty) {
					BallSCS.instance.DoEnergeUpOrDown (-0.05f);
					_isAppliedPenalty = true;
				}
			}
				
		} else if (collision.gameObject.tag == BALL_TAG) {
			if (!_isAppliedPenalty) {
				BallSCS.instance.DoEnergeUpOrDown (-0.05f);
				_isAppliedPenalty = true;
			}
			
			// The effect plays on every ball contact, while the penalty above applies only once.
			MMSCS.instance.EffectSmallGoal (_itsT.position + new Vector3 (0.0f, 2.0f, 0.0f));
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override void InitGO ()
	{
		_currentBehaviour = BehaviourType.Default;
		_isAppliedPenalty = false;
	}

	//=======================================================================================
	//=======================================================================================
	protected override void CloseGO ()
	{
	}

	//=======================================================================================
	//=======================================================================================
	protected override void UpdateEach ()
	{
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override void OnDestroyEach ()
	{
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override Vector3 GetLetPos ()
	{
		return Vector3.zero;
	}
}
