/*
 * Drives a unit that chases, shadows and slide-tackles the ball. Each frame UpdateEach calls
 * PresetBehave, which caches the facing and the flat squared distance to the ball, and then
 * Behave. Behave is a state machine on _currentBehaviour: it first tries a catch, then turns the
 * unit to face the ball along z, then starts a slide, shadows the ball in x, or runs for a free
 * ball. Behave only writes _moveVelocity, and FixedUpdate copies it into the Rigidbody with y
 * zeroed. A slide starts the ProcessSliding coroutine, which closes the catch window late in the
 * slide and then returns the unit to Default.
 */
using System.Collections;
using UnityEngine;

public class OppUnit1CS : UnitCS
{
	public const float LAY_POS_Y = 0.5f;

	private const float SLIDING_SPEED = 5f;

	/// <summary>
	/// Largest z lead over the ball at which Behave_DecideToSlideZ starts a slide; the smallest
	/// lead is 1.
	/// </summary>
	private const float SLIDING_START_DIST = 4f;

	/// <summary>
	/// Slide length in seconds; ProcessSliding splits it into 0.9375 s with catching allowed and
	/// 0.3125 s without.
	/// </summary>
	private const float ANIM_SLIDING_TIME = 1.25f;

	private const float NOMAL_VELOCITY_DOWN_Z = -0.001f;

	private const float NOMAL_VELOCITY_X = 4.5f;

	private const float NEAR_MARKING_DIST = 5f;

	private const float DEFAULT_ROTATE_SPEED = 10f;

	private const float CATCH_RANGE = 0.6f;

	/// <summary>
	/// Used only while sliding, and measured in 3D from _TSlidingLeg rather than from the unit.
	/// </summary>
	private const float CATCH_RANGE_AT_SLIDING = 0.9f;

	private const string C_RUN = "C_run";

	private const string C_STAND = "C_Anim";

	private const string C_R_SLIDING = "C_rightSliding";

	private const string C_L_SLIDING = "C_leftSliding";

	private const string C_LEFT_MOVE = "C_leftRun";

	private const string C_RIGHT_MOVE = "C_rightRun";

	public Transform _TSlidingLeg;

	private Animator _anim;

	private float _distXWithB;

	/// <summary>
	/// Role offset set by InitGO and added to x in both the blocking target and the slide trigger.
	/// </summary>
	private float _blockOffsetX;

	private float _slidingSpeed;

	private Vector3 _behaviorStartMoveVelocity;

	private bool _disableToCatchBall;

	private Vector3 _originPos;

	private U_AnimationType _currentAnim;

	private void Awake()
	{
		_itsT = transform;
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb)
		{
			_itsR = rb;
			rb = null;
		}
		_anim = GetComponent<Animator>();
	}

	private void FixedUpdate()
	{
		// Vertical speed is dropped so the unit moves only across the ground plane; the Rigidbody
		// velocity is overwritten on every physics step.
		_moveVelocity.y = 0f;
		_itsR.velocity = _moveVelocity;
	}

	private void Behave()
	{
		// Reseting lasts a single call, because BehaveReseting switches to Default.
		if (_currentBehaviour == BehaviourType.Reseting)
		{
			BehaveReseting();
			return;
		}
		switch (_currentBehaviour)
		{
		case BehaviourType.None:
			return;
		}
		Vector3 currentPos = BallSCS.instance.currentPos;
		Vector3 position = _itsT.position;
		if (BallSCS.currentState == BallStateType.OutLined)
		{
			StopMoving();
			if (_currentAnim != U_AnimationType.Stoped)
			{
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
		}
		else if (BehaveAttemptCatch(currentPos, position))
		{
			// Ownership passes to this unit, and a running slide animation is left to finish.
			BallSCS.instance.DoOwnBall(_groupId, _unitId);
			if (_currentAnim != U_AnimationType.Sliding && _currentAnim != U_AnimationType.Stoped)
			{
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
		}
		else
		{
			if (_currentBehaviour == BehaviourType.RotatingDownward || _currentBehaviour == BehaviourType.RotatingUpward)
			{
				BehaveRotating();
			}
			Behave_IFGoaled();
			if (_currentBehaviour == BehaviourType.Default)
			{
				// The unit must face +z when the ball is further along z, and -z otherwise. Any
				// partial facing starts a turn and ends this call, and BehaveRotating zeroes the
				// velocity from the next frame.
				if (position.z < currentPos.z && _cachedForward.z < 1f)
				{
					_currentBehaviour = BehaviourType.RotatingUpward;
					ResetAnimation();
					return;
				}
				if (position.z >= currentPos.z && _cachedForward.z > -1f)
				{
					_currentBehaviour = BehaviourType.RotatingDownward;
					ResetAnimation();
					return;
				}
				// With the ball PlayerUnitOwned, a slide takes priority; the unit shadows the ball
				// only when no slide starts.
				if (BallSCS.currentState == BallStateType.PlayerUnitOwned)
				{
					if (Behave_DecideToSlideZ(currentPos, position))
					{
						return;
					}
					Behave_Blocking(currentPos, position);
					ResetAnimation();
				}
				else
				{
					// A Free ball is chased; in any other ball state the existing velocity is kept
					// and only the clip is refreshed.
					if (BallSCS.currentState == BallStateType.Free)
					{
						BehaveRunForBall(position, currentPos);
					}
					ResetAnimation();
				}
			}
		}
	}

	private bool BehaveAttemptCatch(Vector3 ballPos, Vector3 itsPos)
	{
		if (BallSCS.currentState != BallStateType.PlayerUnitOwned && BallSCS.currentState != BallStateType.Free)
		{
			return false;
		}
		if (ballPos.y > 1.8f)
		{
			return false;
		}
		bool result = false;
		if (_currentBehaviour == BehaviourType.Sliding)
		{
			// While sliding, a ball above NOMAL_UNIT_RADIUS is ignored rather than knocked down.
			if (ballPos.y > NOMAL_UNIT_RADIUS)
			{
				return false;
			}
			Vector3 position = _TSlidingLeg.position;
			// A leg 0.8 from the ball gives 0.64 <= 0.81, which is a catch unless the slide is in
			// its last quarter.
			float sqrDist = Vector3.SqrMagnitude(position - ballPos);
			if (sqrDist <= CATCH_RANGE_AT_SLIDING * CATCH_RANGE_AT_SLIDING && !_disableToCatchBall)
			{
				result = true;
			}
		}
		else if (_currSqdLenBUFront <= CATCH_RANGE * CATCH_RANGE)
		{
			// A high ball inside the normal range is knocked down and the unit stops. For example,
			// a ball 0.5 away gives 0.25 <= 0.36.
			if (ballPos.y > NOMAL_UNIT_RADIUS)
			{
				BallSCS.instance.DoDropDown();
				_moveVelocity = Vector3.zero;
				return false;
			}
			result = true;
			_moveVelocity.z = NOMAL_VELOCITY_DOWN_Z;
		}
		return result;
	}

	private void ResetAnimation()
	{
		if (_moveVelocity.x > 0.1f)
		{
			if (_currentAnim != U_AnimationType.RightMoving)
			{
				_anim.Play(C_RIGHT_MOVE);
				_currentAnim = U_AnimationType.RightMoving;
			}
		}
		else if (_moveVelocity.x < -0.1f)
		{
			if (_currentAnim != U_AnimationType.LeftMoving)
			{
				_anim.Play(C_LEFT_MOVE);
				_currentAnim = U_AnimationType.LeftMoving;
			}
		}
		else if (_currentAnim != U_AnimationType.Stoped)
		{
			_anim.Play(C_STAND);
			_currentAnim = U_AnimationType.Stoped;
		}
	}

	private void BehaveReseting()
	{
		_itsT.forward = new Vector3(0f, 0f, -0.001f);
		_moveVelocity = new Vector3(0f, 0f, NOMAL_VELOCITY_DOWN_Z);
		_currentBehaviour = BehaviourType.Default;
		_anim.Play(C_STAND);
		_currentAnim = U_AnimationType.Stoped;
	}

	/// <summary>
	/// Turns toward -z or +z by at most 10 rad/s times deltaTime per call, and ends the turn once z
	/// reaches -1 or 1. At 60 fps each step is about 0.17 rad, so a half turn takes about 19
	/// frames.
	/// </summary>
	private void BehaveRotating()
	{
		_moveVelocity = Vector3.zero;
		if (_currentBehaviour == BehaviourType.RotatingDownward)
		{
			_cachedForward = Vector3.RotateTowards(_cachedForward, -Vector3.forward, DEFAULT_ROTATE_SPEED * Time.deltaTime, 0f);
			_cachedForward.y = 0f;
			_itsT.forward = _cachedForward;
			if (_cachedForward.z <= -1f)
			{
				_currentBehaviour = BehaviourType.Default;
			}
		}
		if (_currentBehaviour == BehaviourType.RotatingUpward)
		{
			_cachedForward = Vector3.RotateTowards(_cachedForward, Vector3.forward, DEFAULT_ROTATE_SPEED * Time.deltaTime, 0f);
			_cachedForward.y = 0f;
			_itsT.forward = _cachedForward;
			if (_cachedForward.z >= 1f)
			{
				_currentBehaviour = BehaviourType.Default;
			}
		}
	}

	private void StopMoving()
	{
		_moveVelocity = Vector3.zero;
	}

	/// <summary>
	/// GoalIn stops the unit and its clip once and holds it in Stoped. A Free or PlayerUnitOwned
	/// ball releases it to Default, and other states leave it Stoped.
	/// </summary>
	private void Behave_IFGoaled()
	{
		if (BallSCS.currentState == BallStateType.GoalIn)
		{
			if (_currentBehaviour != BehaviourType.Stoped)
			{
				_moveVelocity = Vector3.zero;
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
			_currentBehaviour = BehaviourType.Stoped;
		}
		else if ((BallSCS.currentState == BallStateType.Free || BallSCS.currentState == BallStateType.PlayerUnitOwned) && _currentBehaviour == BehaviourType.Stoped)
		{
			_currentBehaviour = BehaviourType.Default;
		}
	}

	/// <summary>
	/// Acts only when the ball is behind the unit by more than 0 and at most 25 in z.
	/// </summary>
	private void Behave_Blocking(Vector3 ballPos, Vector3 itsPos)
	{
		if (ballPos.z + 25f < itsPos.z || ballPos.z >= itsPos.z)
		{
			return;
		}
		_moveVelocity.x = 0f;
		float diffX = ballPos.x + _blockOffsetX - itsPos.x;
		float dirX = diffX;
		if (dirX > 1f)
		{
			dirX = 1f;
		}
		if (dirX < -1f)
		{
			dirX = -1f;
		}
		// Speed factor from the z gap: a gap of 25 gives 0.25, 20 gives 0.5, and 10 or less gives
		// 1 after the cap.
		float closeness = (20f - (itsPos.z - ballPos.z)) * 0.05f + 0.5f;
		if (closeness > 1f)
		{
			closeness = 1f;
		}
		// Beyond 15 in x the speed is halved. For example, a z gap of 10 and an x gap of 3 give
		// 4.5, while an x gap of 20 gives 2.25.
		if (diffX <= 15f && diffX >= -15f)
		{
			_moveVelocity.x = dirX * NOMAL_VELOCITY_X * closeness;
		}
		else
		{
			_moveVelocity.x = dirX * NOMAL_VELOCITY_X * 0.5f * closeness;
		}
	}

	/// <summary>
	/// Needs the unit to lead the ball by 1 to 4 in z and to be within three ball radii in x;
	/// returning true makes Behave skip blocking this frame.
	/// </summary>
	private bool Behave_DecideToSlideZ(Vector3 ballPos, Vector3 itsPos)
	{
		if (itsPos.z < ballPos.z + 1f || itsPos.z > ballPos.z + SLIDING_START_DIST)
		{
			return false;
		}
		if (Mathf.Abs(itsPos.x + _blockOffsetX - ballPos.x) <= BallSCS.instance.itsRadius * 3f)
		{
			// Leads the target using the owning player unit's velocity. slideTime is the z gap
			// over the closing speed, so a gap of 3, a slide speed of 5 and a player z speed of 1
			// give 0.5 s and move the aim 0.5 along z.
			Vector3 unitVelocity = MMSCS.instance.GetUnitVelocity(UnitGroupType.Players, BallSCS.occupationUnit);
			float slideTime = (itsPos.z - ballPos.z) / (_slidingSpeed + unitVelocity.z);
			Vector3 aimPos = ballPos;
			aimPos.z += unitVelocity.z * slideTime;
			aimPos.x += unitVelocity.x * slideTime;
			Vector3 slideDir = aimPos - itsPos;
			slideDir.y = 0f;
			slideDir.Normalize();
			_moveVelocity = slideDir * _slidingSpeed;
			if (_playingState == RoleType.LeftAttacker)
			{
				_anim.Play(C_L_SLIDING);
			}
			else
			{
				_anim.Play(C_R_SLIDING);
			}
			_currentAnim = U_AnimationType.Sliding;
			_disableToCatchBall = false;
			StartCoroutine(ProcessSliding());
			SoundManager.instance.SoundSliding2();
			// Sliding keeps Behave out of the Default branch until ProcessSliding or a goal ends
			// it. Only an OutLined ball rewrites the slide velocity before then.
			_currentBehaviour = BehaviourType.Sliding;
			return true;
		}
		return false;
	}

	private void BehaveRunForBall(Vector3 itsPos, Vector3 ballPos)
	{
		if (ballPos.z + 15f < itsPos.z || ballPos.z >= itsPos.z)
		{
			return;
		}
		if (MMSCS.instance.timeFromKicked <= 0.15f)
		{
			_moveVelocity = Vector3.zero;
			return;
		}
		Vector3 aimPos = ballPos;
		Vector3 velocity = BallSCS.instance.GetVelocity();
		// With a z speed of at least 1, the aim moves to where the ball crosses the unit's z. For
		// example, a gap of 6 and a velocity of (2, 0, 3) give 2 s and an aim 4 further along x.
		if (velocity.z >= 1f)
		{
			float crossTime = (itsPos.z - ballPos.z) / velocity.z;
			aimPos = ballPos + velocity * crossTime;
		}
		float diffX = aimPos.x - itsPos.x;
		float dirX = diffX;
		if (diffX > 1f)
		{
			dirX = 1f;
		}
		if (diffX < -1f)
		{
			dirX = -1f;
		}
		if (diffX <= 15f && diffX >= -15f)
		{
			_moveVelocity.x = dirX * NOMAL_VELOCITY_X;
		}
		else
		{
			_moveVelocity.x = 0f;
		}
		RestrictPosX(itsPos.x);
	}

	/// <summary>
	/// Keeps the unit within x from -12 to 12 by cancelling only motion that would carry it further
	/// out.
	/// </summary>
	private void RestrictPosX(float posX)
	{
		if (posX <= -12f && _moveVelocity.x <= 0f)
		{
			_moveVelocity.x = 0f;
		}
		if (posX >= 12f && _moveVelocity.x >= 0f)
		{
			_moveVelocity.x = 0f;
		}
	}

	/// <summary>
	/// Each wait is followed by a check that the unit is still Sliding, so a slide already ended by
	/// a goal is left alone.
	/// </summary>
	private IEnumerator ProcessSliding()
	{
		yield return new WaitForSeconds(ANIM_SLIDING_TIME * 0.75f);
		if (_currentBehaviour == BehaviourType.Sliding)
		{
			_disableToCatchBall = true;
		}
		yield return new WaitForSeconds(ANIM_SLIDING_TIME * 0.25f);
		if (_currentBehaviour == BehaviourType.Sliding)
		{
			// Only an OppUnitOwned ball also stops the unit; otherwise the slide velocity stays
			// until Behave next writes one.
			if (BallSCS.currentState == BallStateType.OppUnitOwned)
			{
				_currentBehaviour = BehaviourType.Default;
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
				StopMoving();
			}
			else
			{
				_currentBehaviour = BehaviourType.Default;
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
		}
	}

	/// <summary>
	/// Must run before Behave, and the squared distance ignores height, which is why
	/// BehaveAttemptCatch checks the ball's height separately.
	/// </summary>
	private void PresetBehave()
	{
		_cachedForward = _itsT.forward;
		Vector3 toBallDir = BallSCS.instance.currentPos - _itsT.position;
		toBallDir.y = 0f;
		_distXWithB = Mathf.Abs(toBallDir.x);
		_currSqdLenBUFront = Vector3.SqrMagnitude(toBallDir);
	}

	/// <summary>
	/// Reseting makes the next Behave face the unit toward -z.
	/// </summary>
	protected override void InitGO()
	{
		_originPos = _itsT.position;
		_currentBehaviour = BehaviourType.Reseting;
		_moveVelocity = Vector3.zero;
		_disableToCatchBall = false;
		_blockOffsetX = 0f;
		if (_playingState == RoleType.LeftAttacker)
		{
			_blockOffsetX = -0.5f;
		}
		if (_playingState == RoleType.RightAttacker)
		{
			_blockOffsetX = 0.5f;
		}
		_slidingSpeed = SLIDING_SPEED;
		// Every level other than LvFlow1CS's slides one unit faster.
		if (LvFlowCS.currentLv != LvFlow1CS.CurrentLvNum)
		{
			_slidingSpeed += 1f;
		}
	}

	protected override void CloseGO()
	{
	}

	protected override void UpdateEach()
	{
		PresetBehave();
		Behave();
	}

	protected override void OnDestroyEach()
	{
		_anim = null;
	}

	protected override Vector3 GetLetPos()
	{
		Vector3 position = _itsT.position;
		position += _cachedForward * 0.6f;
		position.y = LvFlowCS.GROUND_POS_Y + BallSCS.instance.itsRadius;
		return position;
	}
}
