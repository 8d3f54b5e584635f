/*
 * Drives a unit that shadows and chases the ball without sliding. Each frame UpdateEach runs
 * PresetBehave, which caches the facing and the flat squared distance to the ball, then Behave.
 * Behave tries a catch, turns the unit to face the ball along z, then shadows a PlayerUnitOwned
 * ball in x or runs to intercept a Free one. Behave only writes _moveVelocity, which FixedUpdate
 * applies to the Rigidbody with y zeroed. Sideways speed is 6, and outward x motion is cancelled
 * beyond 12 either side.
 */
using UnityEngine;

public class OppUnit4CS : UnitCS
{
	public const float LAY_POS_Y = 0.5f;

	private const float NOMAL_VELOCITY_DOWN_Z = -0.001f;

	private const float NOMAL_VELOCITY_X = 6f;

	private const float NEAR_MARKING_DIST = 5f;

	private const float DEFAULT_ROTATE_SPEED = 10f;

	private const float CATCH_RANGE = 0.6f;

	private const string C_RUN = "C_run";

	private const string C_STAND = "C_Anim";

	private const string C_LEFT_MOVE = "C_leftRun";

	private const string C_RIGHT_MOVE = "C_rightRun";

	private Animator _anim;

	private float _distXWithB;

	/// <summary>
	/// Role offset of -0.9 or 0.9 from InitGO, added to the ball's x as the blocking target.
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
		_moveVelocity.y = 0f;
		// Velocity is kept on the ground plane and overwritten on every physics step.
		_itsR.velocity = _moveVelocity;
	}

	private void Behave()
	{
		// Reseting lasts one call, because BehaveReseting sets Default.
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
		// An OutLined ball halts the unit before any catch is tried.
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
			BallSCS.instance.DoOwnBall(_groupId, _unitId);
			if (_currentAnim != U_AnimationType.Sliding && _currentAnim != U_AnimationType.Stoped)
			{
				_anim.Play(C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
		}
		else
		{
			// Rotation steps before the goal check, so a turn that finishes here can reach the
			// Default branch in the same call.
			if (_currentBehaviour == BehaviourType.RotatingDownward || _currentBehaviour == BehaviourType.RotatingUpward)
			{
				BehaveRotating();
			}
			Behave_IFGoaled();
			if (_currentBehaviour == BehaviourType.Default)
			{
				// Facing must be +z when the ball is further along z and -z otherwise; a partial
				// facing starts a turn and ends the call.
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
				// A PlayerUnitOwned ball is shadowed and a Free ball is chased; in other states
				// the existing velocity is kept.
				if (BallSCS.currentState == BallStateType.PlayerUnitOwned)
				{
					Behave_Blocking(currentPos, position);
					ResetAnimation();
				}
				else
				{
					if (BallSCS.currentState == BallStateType.Free)
					{
						BehaveRunForBall(position, currentPos);
					}
					ResetAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Returns true only for a Free or PlayerUnitOwned ball that is no higher than 1.8 and at or
	/// below NOMAL_UNIT_RADIUS within the flat radius. A higher ball in range is knocked down
	/// instead and the unit stops.
	/// </summary>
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
		// CATCH_RANGE is squared to meet the squared flat distance from PresetBehave.
		if (_currSqdLenBUFront <= CATCH_RANGE * CATCH_RANGE)
		{
			if (ballPos.y > NOMAL_UNIT_RADIUS)
			{
				BallSCS.instance.DoDropDown();
				_moveVelocity = Vector3.zero;
				return false;
			}
			result = true;
			// On a catch only z changes; the x velocity is left as it was.
			_moveVelocity.z = NOMAL_VELOCITY_DOWN_Z;
		}
		return result;
	}

	/// <summary>
	/// The clip follows x velocity with a 0.1 dead zone, and Play runs only when the state changes.
	/// </summary>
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
	/// Turns by up to 10 rad/s times deltaTime toward -z or +z, and ends the turn at a z of -1 or
	/// 1.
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
	/// GoalIn holds the unit in Stoped, and a Free or PlayerUnitOwned ball releases it to Default.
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

	private void Behave_Blocking(Vector3 ballPos, Vector3 itsPos)
	{
		// Acts only when the ball is behind by more than 0 and at most 25 in z.
		if (ballPos.z + 25f < itsPos.z || ballPos.z >= itsPos.z)
		{
			return;
		}
		_moveVelocity.x = 0f;
		// A negative result clears the offset, and only InitGO sets it again, so from then on the
		// unit lines up directly on the ball's x.
		if (MMSCS.instance.FindInActiveUnit(UnitGroupType.Opp4, itsPos.z, ballPos.z) < 0)
		{
			_blockOffsetX = 0f;
		}
		float gapZ = itsPos.z - ballPos.z - 1.5f;
		if (gapZ < 1f)
		{
			gapZ = 1f;
		}
		if (gapZ > 11f)
		{
			gapZ = 11f;
		}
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
		// A z gap of 10 or less gives a factor of 1, and 20 gives 0.5. For example, a gap of 10
		// and an x gap of 2 give 6, while an x gap of 20 gives 3.
		float closeness = (20f - (itsPos.z - ballPos.z)) * 0.05f + 0.5f;
		if (closeness > 1f)
		{
			closeness = 1f;
		}
		if (diffX <= 15f && diffX >= -15f)
		{
			_moveVelocity.x = dirX * NOMAL_VELOCITY_X * closeness;
		}
		else
		{
			_moveVelocity.x = dirX * NOMAL_VELOCITY_X * 0.5f * closeness;
		}
		RestrictPosX(itsPos.x);
	}

	private void BehaveRunForBall(Vector3 itsPos, Vector3 ballPos)
	{
		// Chases only a ball behind by more than 0 and at most 15 in z, and waits 0.15 s after a
		// kick.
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
		// With a z speed of at least 1, the aim moves to the crossing point. For example, a gap of
		// 4 and a velocity of (1, 0, 2) give 2 s and an aim 2 further along x.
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
		// More than 15 away in x, the unit stops chasing sideways.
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

	private void RestrictPosX(float posX)
	{
		// Only motion pushing further past -12 or 12 is cancelled, so moving back inward is
		// allowed.
		if (posX <= -12f && _moveVelocity.x <= 0f)
		{
			_moveVelocity.x = 0f;
		}
		if (posX >= 12f && _moveVelocity.x >= 0f)
		{
			_moveVelocity.x = 0f;
		}
	}

	private void PresetBehave()
	{
		// Must run before Behave, and the distance ignores height, which BehaveAttemptCatch checks
		// on its own.
		_cachedForward = _itsT.forward;
		Vector3 toBallDir = BallSCS.instance.currentPos - _itsT.position;
		toBallDir.y = 0f;
		_distXWithB = Mathf.Abs(toBallDir.x);
		_currSqdLenBUFront = Vector3.SqrMagnitude(toBallDir);
	}

	protected override void InitGO()
	{
		_originPos = _itsT.position;
		// Reseting makes the next Behave face the unit toward -z.
		_currentBehaviour = BehaviourType.Reseting;
		_moveVelocity = Vector3.zero;
		_disableToCatchBall = false;
		_blockOffsetX = 0f;
		if (_playingState == RoleType.LeftAttacker)
		{
			_blockOffsetX = -0.9f;
		}
		if (_playingState == RoleType.RightAttacker)
		{
			_blockOffsetX = 0.9f;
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
		// Places the ball 0.6 ahead along the facing, at ball-radius height above the ground.
		position += _cachedForward * 0.6f;
		position.y = LvFlowCS.GROUND_POS_Y + BallSCS.instance.itsRadius;
		return position;
	}
}
