/*
 * Moves the unit back and forth in x within 5 of its starting x at speed 6. It stops for good when
 * it catches the ball or when the ball becomes OppUnitOwned. A catch is a box test against the
 * BoxCollider's size, with the ball no higher than 1.8. FixedUpdate applies _moveVelocity to the
 * Rigidbody with y zeroed.
 */
using UnityEngine;

public class OppUnit3CS : UnitCS
{
	public const float RALLY_DIST = 10f;

	public const float LAY_POS_Y = 0.3f;

	private const float VELOCITY_X = 6f;

	private const string C_LEFT_GO = "LeftGo";

	private const string C_RIGHT_GO = "RightGo";

	private const string C_STAND = "AnimOpp3";

	private Vector3 _colliderSize;

	private Vector3 _colliderCenter;

	private float _startPosX;

	private U_AnimationType _currentAnim;

	private Animator _anim;

	private void Awake()
	{
		_itsT = transform;
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb)
		{
			_itsR = rb;
			rb = null;
		}
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		// Fallback size used when there is no BoxCollider.
		_colliderSize = new Vector3(1f, 2f, 1f);
		_colliderCenter = Vector3.zero;
		if (boxCollider)
		{
			_colliderCenter = boxCollider.center;
			_colliderSize = boxCollider.size;
			boxCollider = null;
		}
		_anim = GetComponent<Animator>();
	}

	private void FixedUpdate()
	{
		_moveVelocity.y = 0f;
		_itsR.velocity = _moveVelocity;
	}

	private void Behave()
	{
		// Nothing here clears Stoped; only InitGO sets Default again.
		if (_currentBehaviour == BehaviourType.Stoped)
		{
			return;
		}
		if (BallSCS.currentState == BallStateType.OppUnitOwned)
		{
			_moveVelocity = Vector3.zero;
			_currentBehaviour = BehaviourType.Stoped;
			return;
		}
		if (CheckCatchedBall())
		{
			_moveVelocity = Vector3.zero;
			_currentBehaviour = BehaviourType.Stoped;
			return;
		}
		float x = _itsT.position.x;
		// Direction flips only at the edges, so between them the last direction continues.
		// Starting at x 0, the unit goes right until x reaches 5, then left until x reaches -5.
		if (x >= _startPosX + 5f)
		{
			_moveVelocity = new Vector3(-VELOCITY_X, 0f, 0f);
		}
		if (x <= _startPosX - 5f)
		{
			_moveVelocity = new Vector3(VELOCITY_X, 0f, 0f);
		}
		if (_moveVelocity.x < 0f)
		{
			if (_currentAnim != U_AnimationType.LeftMoving)
			{
				_anim.Play(C_LEFT_GO);
				_currentAnim = U_AnimationType.LeftMoving;
			}
		}
		else if (_moveVelocity.x > 0f)
		{
			if (_currentAnim != U_AnimationType.RightMoving)
			{
				_anim.Play(C_RIGHT_GO);
				_currentAnim = U_AnimationType.RightMoving;
			}
		}
		else if (_currentAnim != U_AnimationType.Default)
		{
			_anim.Play(C_STAND);
			_currentAnim = U_AnimationType.Default;
		}
	}

	private bool CheckCatchedBall()
	{
		if (BallSCS.currentState != BallStateType.PlayerUnitOwned && BallSCS.currentState != BallStateType.Free)
		{
			return false;
		}
		bool result = false;
		Vector3 currentPos = BallSCS.instance.currentPos;
		if (currentPos.y > 1.8f)
		{
			return false;
		}
		Vector3 position = _itsT.position;
		float distX = Mathf.Abs(position.x - currentPos.x);
		// The ball must lie within half the box width in x and half its depth in z of the unit.
		if (distX < _colliderSize.x * 0.5f && currentPos.z >= position.z - _colliderSize.z * 0.5f && currentPos.z <= position.z + _colliderSize.z * 0.5f)
		{
			// A ball in the box but above NOMAL_UNIT_RADIUS is knocked down, not caught.
			if (currentPos.y > NOMAL_UNIT_RADIUS)
			{
				BallSCS.instance.DoDropDown();
				return false;
			}
			BallSCS.instance.DoOwnBall(_groupId, _unitId);
			result = true;
		}
		return result;
	}

	protected override void InitGO()
	{
		// The unit starts moving toward +x and faces 180 degrees about y.
		_moveVelocity = new Vector3(VELOCITY_X, 0f, 0f);
		_startPosX = _itsT.position.x;
		_currentBehaviour = BehaviourType.Default;
		_currentAnim = U_AnimationType.None;
		_itsT.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
	}

	protected override void CloseGO()
	{
	}

	protected override void UpdateEach()
	{
		Behave();
	}

	protected override void OnDestroyEach()
	{
		_anim = null;
	}

	protected override Vector3 GetLetPos()
	{
		Vector3 position = _itsT.position;
		position += new Vector3(0f, 0f, -0.9f);
		position.y = LvFlowCS.GROUND_POS_Y + BallSCS.instance.itsRadius;
		// Places the ball 0.9 toward -z, at the ball's current x.
		position.x = BallSCS.instance.currentPos.x;
		return position;
	}
}
