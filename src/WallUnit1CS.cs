/*
 * A breakaway wall unit that sinks when a player runs into it and scores once when the ball first
 * touches it. A player collision sets a downward velocity, which FixedUpdate pushes into the
 * Rigidbody each physics step. Behave clears that velocity once the wall has dropped below -10.
 * The first ball contact raises the score by 1 and energy by 0.2 and shows an effect. Later ball
 * contacts do nothing.
 */
using UnityEngine;

public class WallUnit1CS : UnitCS
{
	private const string PLAYERS_TAG = "Player";
	private const string BALL_TAG = "Ball";
	
	/// <summary>
	/// Reset by InitGO and set on the first ball contact, so score and energy are awarded once per
	/// Init.
	/// </summary>
	private bool _isBallContacted;
	
	//=======================================================================================
	//=======================================================================================
	void Awake ()
	{
		_itsT = this.transform;
		
		Rigidbody tempR = GetComponent <Rigidbody>();
		
		if (tempR) {
			_itsR = tempR;
			tempR = null;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void FixedUpdate ()
	{
		// The velocity is rewritten every physics step, so the downward speed stays constant while
		// the wall sinks.
		_itsR.velocity = _moveVelocity;
	}
	
	//=======================================================================================
	//=======================================================================================
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == PLAYERS_TAG) {
			// The wall sinks at 10 units/s after any player contact.
			_moveVelocity.y = -10.0f;
		} else if (collision.gameObject.tag == BALL_TAG) {
			if (!_isBallContacted) {
				_isBallContacted = true;
				
				BallSCS.instance.DoScoreUp (1);
				BallSCS.instance.DoEnergeUpOrDown (0.2f);
				
				MMSCS.instance.EffectSmallGoal (_itsT.position + new Vector3 (0.0f, 2.0f, 0.0f));
			}
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void Behave ()
	{
		if (_currentBehaviour == BehaviourType.Stoped) {
			return;
		}
		
		// Once below -10 the vertical velocity is cleared, and the wall stays down there.
		if (itsPos.y < -10.0f) {
			_moveVelocity.y = 0.0f;
		}	
		
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override void InitGO ()
	{
		_currentBehaviour = BehaviourType.Default;
		_isBallContacted = false;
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
		Behave ();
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
