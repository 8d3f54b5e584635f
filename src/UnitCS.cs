/*
 * Shared base for the field units. Init stores id, group and role, resets velocity and forward,
 * then calls the subclass InitGO. Init reads _itsT, so a subclass must set it in Awake first. Each
 * Update skips destroyed units and removes any unit that has fallen too far behind the ball.
 * Otherwise it calls UpdateEach. killObj runs once, calling CloseGO and then MMSCS.DeactivateUnit.
 * VerifyInZone and CheckProjetileHit test positions against a box of _halfBoxSize around the unit.
 */
using UnityEngine;

public abstract class UnitCS : MonoBehaviour 
{
	public const float NOMAL_UNIT_RADIUS = 0.4f;
	public const float LIMIT_DIST_OF_PASS = 35.0f;
	public const float NOMAL_UNIT_HALF_BULK = 0.24f;
	public const float NOMAL_UNIT_HALF_HEIGHT = 1.0f;
	public const float RECOVERY_TIME_TO_RE_KICK = 0.1F;
	
	/// <summary>
	/// A unit whose z trails the ball by more than 15 is removed by CheckLagBehind.
	/// </summary>
	private const float LAG_LIMIT_DIFF_Z = 15.0f;
	
	/// <summary>
	/// States are only compared for equality, so the numeric values carry no ordering.
	/// </summary>
	public enum BehaviourType
	{
		Reseting = -1,
		None = 0,
		
		Default = 16,
		KickState = 32,
		RotatingUpward = 65,
		RotatingDownward = 66,
		
		Stoped = 128,
		RunWithoutBall = 256,
		Rushing = 512,
		Received = 1024,
		
		Tackle = 2048,
		Sliding = 2049,
		
		RunForBall = 4096,
		RunToStop = 8192,
	
		Quiting = 9002,
		Leaping = 9003,
		Swooping = 9004,
		
		Bin_1x20_0x4 = 0x0FFFFF0,
	}

	public enum RoleType
	{
		None = 0,
	
		Nomal = 1,
		
		First = 2,	// これ以下は実装しない。
		Catching = 3,
		ReverseXScale = 4,
		LeftAttacker = 5,
		RightAttacker = 6,
		Obsolete = 7,
	}
	
	//AnimationState
	protected enum U_AnimationType
	{
		None = 0,
		Default,
		Running,
		Rushing,
		Sliding,
		Tackle,
		Stoped,
		Kick,
		Leaping,
		Swooping,
		LeftMoving,
		RightMoving,
		passing,
	}
	
	/// <summary>
	/// Stays -1 until Init supplies the spawn number.
	/// </summary>
	protected int		_unitId = -1;
	
	protected UnitGroupType _groupId;
	
	protected Transform	_itsT;
	
	protected Rigidbody _itsR;
	
	/// <summary>
	/// Subclasses with a Rigidbody copy this into its velocity in FixedUpdate.
	/// </summary>
	protected Vector3 _moveVelocity;
	
	protected Vector3	_cachedForward = Vector3.forward;
	
	/// <summary>
	/// Squared planar distance to the ball, written by PlayerUnitCS each frame and read through
	/// currSqdLenBUFront.
	/// </summary>
	protected float			_currSqdLenBUFront = 1.0f;
	protected float			_delayTimeToOwnBall;
	
	protected RoleType	_playingState;
	
	protected BehaviourType _currentBehaviour;
	
	/// <summary>
	/// Half extents in x and z of the box used by VerifyInZone and CheckProjetileHit.
	/// </summary>
	protected Vector3 _halfBoxSize;
	
	/// <summary>
	/// Makes killObj run only once and stops Update after removal.
	/// </summary>
	private bool _isDestroyed;

	//=======================================================================================
	//=======================================================================================
	protected abstract void UpdateEach ();
	
	//=======================================================================================
	//=======================================================================================
	protected abstract void InitGO ();
	protected abstract void CloseGO ();
	
	//=======================================================================================
	//=======================================================================================
	protected abstract void OnDestroyEach ();
	
	//=======================================================================================
	//=======================================================================================
	protected abstract Vector3 GetLetPos ();
	
	//=======================================================================================
	//=======================================================================================
	public void Init (UnitGroupType groupId, int spawnNo, RoleType playingState)
	{
		_isDestroyed = false;
		_unitId = spawnNo;
		
		_groupId = groupId;
		_playingState = playingState;
		
		_moveVelocity = Vector3.zero;
		
		_delayTimeToOwnBall = 0.0f;
		
		// The cached forward starts from the transform's current facing, so subclass rotation
		// logic begins from it.
		_cachedForward = _itsT.forward;
		
		InitGO ();
	}

	//=======================================================================================
	//=======================================================================================
	void Update()
	{
		if (_isDestroyed) {
			return;
		}
		
		// A lagging unit is removed and does not update in that frame.
		if (CheckLagBehind ()) {
			killObj ();
			return;
		}
	
		UpdateEach ();
	}
	
	//=======================================================================================
	//=======================================================================================
	void OnDestroy ()
	{
		OnDestroyEach ();
	
		_itsT = null;
		_itsR = null;
	}
	
	//=======================================================================================
	//=======================================================================================
	public void killObj ()
	{
		// Repeat calls return at once, so CloseGO and DeactivateUnit happen only once per Init.
		if (_isDestroyed) {
			return;
		}
	
		_isDestroyed = true;
		
		CloseGO ();
		
		MMSCS.instance.DeactivateUnit (_groupId, _unitId);
	}
	
	//=======================================================================================
	//=======================================================================================
	public float VerifyInZone (Vector3 aPos)
	{
		// Returns -1 for a point outside the box, edges included as inside. Otherwise it returns
		// the absolute x distance. For example, a box with half extents (1, 2) at the origin gives
		// 0.5 for (0.5, 0, -2).
		float retDist = -1.0f;
		Vector3 uPos =  _itsT.position;
		
		if ((aPos.x >= uPos.x - _halfBoxSize.x) && (aPos.x <= uPos.x + _halfBoxSize.x) && 
		(aPos.z >= uPos.z - _halfBoxSize.z) && (aPos.z <= uPos.z + _halfBoxSize.z)) {
			retDist = Mathf.Abs (uPos.x - aPos.x);
		}		
		
		return retDist;
	}
	
	//=======================================================================================
	//=======================================================================================
	public float GetDistX (float fromPosX)
	{
		return Mathf.Abs (_itsT.position.x - fromPosX);
	}
	
	//=======================================================================================
	//=======================================================================================
	public BehaviourType currentBehaviour {
		get {
			return _currentBehaviour;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	public Vector3 itsPos {
		get {
			return _itsT.position;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	public Vector3 unitVelocity {
		get {
			return _moveVelocity;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	public Vector3 unitRight {
		get {
			return _itsT.right;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	public float currSqdLenBUFront {
		get {
			return _currSqdLenBUFront;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	public Vector3 GetBallLetPos ()
	{
		return GetLetPos ();
	}

	//=======================================================================================
	//=======================================================================================
	bool CheckLagBehind ()
	{
		bool isLagBehind = false;
		
		// In the group whose enum value is 0, only non-indicated units behind the indicated unit's
		// z can lag out. Every unit of any other group lags out once the ball is more than 15
		// ahead. For example, ball z 40 and unit z 20 gives a lag.
		if (_groupId == 0) {
			if (MMSCS.instance.indicatedPlayerIndex != _unitId) {
				Vector3 indicatedPUZ = MMSCS.instance.GetIndicatedPUPos (_itsT.position);
				if (indicatedPUZ.z > _itsT.position.z) {
					if (BallSCS.instance.currentPos.z - _itsT.position.z > LAG_LIMIT_DIFF_Z) {
						isLagBehind = true;
					}
				}
			}
		} else {
			if (BallSCS.instance.currentPos.z - _itsT.position.z > LAG_LIMIT_DIFF_Z) {	
				isLagBehind = true;
			}
		}
		
		return isLagBehind;	
	}
	
	//=======================================================================================
	//=======================================================================================
	public bool CheckProjetileHit (Vector3 fromPos, Vector3 nDir, float speed, float dt, float size)
	{
		// This is a swept test for one step of length speed × dt. For each direction component
		// larger than 0.43 in size, it checks whether the step crosses the near face of the box.
		// If so, it finds where the path meets that face on the other axis and tests overlap,
		// widened by size. For example, a box half-width 0.5 at x 5 is hit from x 4 with nDir.x 1,
		// speed 10 and dt 0.1, because the step ends at 5, past the face at 4.5.
		bool isHitted = false;
		Vector3 uPos =  _itsT.position;
		
		if (nDir.x > 0.43f) {
			float pickUpPosX = uPos.x - _halfBoxSize.x;
			if (fromPos.x <= pickUpPosX && fromPos.x + nDir.x * speed * dt > pickUpPosX) {
				float pickUpPosZ = fromPos.z     + nDir.z * (pickUpPosX - fromPos.x) / nDir.x;
				if (pickUpPosZ + size >= uPos.z - _halfBoxSize.z && pickUpPosZ - size <= uPos.z + _halfBoxSize.z) {
					isHitted = true;
				}
			}
		}
		
		if (nDir.x < -0.43f) {
			float	pickUpPosX = uPos.x + _halfBoxSize.x;
			if (fromPos.x >= pickUpPosX && fromPos.x + nDir.x * speed * dt < pickUpPosX) {
				float pickUpPosZ = fromPos.z     + nDir.z * (pickUpPosX - fromPos.x) / nDir.x;
				if (pickUpPosZ + size >= uPos.z - _halfBoxSize.z && pickUpPosZ - size <= uPos.z + _halfBoxSize.z) {
					isHitted = true;
				}
			}
		}
		
		if (nDir.z > 0.43f) {
			float	pickUpPosZ = uPos.z - _halfBoxSize.z;
			if (fromPos.z <= pickUpPosZ && fromPos.z + nDir.z * speed * dt > pickUpPosZ) {
				float pickUpPosX = fromPos.x     + nDir.x * (pickUpPosZ - fromPos.z) / nDir.z;
				if (pickUpPosX + size >= uPos.x - _halfBoxSize.x && pickUpPosX - size <= uPos.x + _halfBoxSize.x) {
					isHitted = true;
				}
			}	
		}
		
		if (nDir.z < -0.43f) {
			float	pickUpPosZ = uPos.z + _halfBoxSize.z;
			if (fromPos.z >= pickUpPosZ && fromPos.z + nDir.z * speed * dt < pickUpPosZ) {
				float pickUpPosX = fromPos.x     + nDir.x * (pickUpPosZ - fromPos.z) / nDir.z;
				if (pickUpPosX + size >= uPos.x - _halfBoxSize.x && pickUpPosX - size <= uPos.x + _halfBoxSize.x) {
					isHitted = true;
				}
			}	
		}
		
		return isHitted;
	}
}
