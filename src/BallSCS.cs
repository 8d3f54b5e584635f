using UnityEngine;

/// <summary>
/// The ball of a level. Owned, it stands where its owner lets it and moves as the owner does;
/// loose, it flies under gravity, bounces and slows as it rolls. A loose ball that crosses the goal
/// line inside the goal mouth is a goal; one beyond a side line is out, and so is the ball whose
/// energy runs out. Out, or taken by an opponent, it moves no more.
/// </summary>
public class BallSCS : MonoBehaviour
{
	/// <summary>
	/// The highest ball that any unit can reach; a lob from a kick zone is loose again below it.
	/// </summary>
	public const float REACH_HEIGHT = 1.8f;
	private const float GRAVITY = 9.81f;
	private const float BOUNCE_RATE = 0.5f;
	private const float MIN_BOUNCE_SPEED = 1.0f;
	private const float ROLLING_DRAG = 0.7f;
	private const float DEFAULT_RADIUS = 0.2f;

	public static BallStateType currentState = BallStateType.NoOneOwned;
	/// <summary>
	/// The group and the index of the unit that last owned the ball.
	/// </summary>
	public static UnitGroupType occupationSide = UnitGroupType.None;
	public static int occupationUnit = -1;

	/// <summary>
	/// Found like MMSCS's; Awake is called by hand on a found instance so its state resets before
	/// first use.
	/// </summary>
	private static BallSCS s_Instance = null;
	public static BallSCS instance {
		get {
			if (s_Instance == null) {
				BallSCS instance = FindObjectOfType(typeof(BallSCS)) as BallSCS;
				if (instance != null) {
					instance.Awake();
				}
				s_Instance = instance;
			}
			if (s_Instance == null) {
				GameObject obj = new GameObject("BallSCS");
				s_Instance = obj.AddComponent(typeof(BallSCS)) as BallSCS;
			}
			return s_Instance;
		}
	}

	private Transform _itsT;
	private Rigidbody _itsR;
	private Vector3 _velocity;
	private Vector3 _prevPos;
	private float _itsRadius = DEFAULT_RADIUS;
	private float _ballStartPosZ;
	private float _energe;

	private void Awake()
	{
		_itsT = transform;
		_itsR = GetComponent<Rigidbody>();
		SphereCollider sphere = GetComponent<SphereCollider>();
		if (sphere) {
			_itsRadius = sphere.radius;
		}

		_ballStartPosZ = _itsT.position.z;
		_prevPos = _itsT.position;
		_velocity = Vector3.zero;
		_energe = 1.0f;

		currentState = BallStateType.NoOneOwned;
		occupationSide = UnitGroupType.None;
		occupationUnit = -1;
	}

	public Vector3 currentPos {
		get {
			return _itsT.position;
		}
	}

	public float ballStartPosZ {
		get {
			return _ballStartPosZ;
		}
	}

	public float itsRadius {
		get {
			return _itsRadius;
		}
	}

	public float currentEnerge {
		get {
			return _energe;
		}
	}

	public Vector3 GetVelocity()
	{
		return _velocity;
	}

	private bool isLoose {
		get {
			return currentState == BallStateType.NoOneOwned || currentState == BallStateType.Receive_IdleAir || currentState == BallStateType.GoalIn;
		}
	}

	public void DoOwnBall(UnitGroupType groupId, int unitId)
	{
		currentState = (groupId == UnitGroupType.Players) ? BallStateType.PlayerUnitOwned : BallStateType.OppUnitOwned;
		occupationSide = groupId;
		occupationUnit = unitId;

		StandAtOwner();
		if (currentState == BallStateType.OppUnitOwned) {
			_velocity = Vector3.zero;
		}
	}

	private void StandAtOwner()
	{
		_itsT.position = MMSCS.instance.GetLetPos(occupationSide, occupationUnit, _itsT.position);
		_velocity = MMSCS.instance.GetUnitVelocity(occupationSide, occupationUnit);
		_prevPos = _itsT.position;
	}

	/// <summary>
	/// A kick from a kick zone is a lob that nobody can reach until it comes back down.
	/// </summary>
	public void DoKick(int unit, Vector3 kickV, bool hasAFromZone)
	{
		occupationUnit = unit;
		currentState = hasAFromZone ? BallStateType.Receive_IdleAir : BallStateType.NoOneOwned;
		_velocity = kickV;
	}

	public void DoDropDown()
	{
		_velocity.x = 0.0f;
		_velocity.z = 0.0f;
		if (_velocity.y > 0.0f) {
			_velocity.y = 0.0f;
		}
	}

	public void DoScoreUp(int score)
	{
		LvUIManager.instance.currentScore += score;
	}

	public void DoEnergeUpOrDown(float val)
	{
		_energe += val;
		if (_energe > 1.0f) {
			_energe = 1.0f;
		}
		if (_energe <= 0.0f) {
			_energe = 0.0f;
			currentState = BallStateType.OutEnerge;
			_velocity = Vector3.zero;
		}
	}

	private void FixedUpdate()
	{
		if (!isLoose) {
			_itsR.velocity = Vector3.zero;
			return;
		}

		float deltaTime = Time.deltaTime;
		Vector3 pos = _itsT.position;

		_velocity.y -= GRAVITY * deltaTime;
		if (pos.y <= _itsRadius && _velocity.y < 0.0f) {
			pos.y = _itsRadius;
			_itsT.position = pos;
			// A bounce too weak to lift the ball leaves it rolling.
			_velocity.y = -_velocity.y * BOUNCE_RATE;
			if (_velocity.y < MIN_BOUNCE_SPEED) {
				_velocity.y = 0.0f;
			}
		}
		if (pos.y <= _itsRadius && _velocity.y == 0.0f) {
			_velocity.x -= _velocity.x * ROLLING_DRAG * deltaTime;
			_velocity.z -= _velocity.z * ROLLING_DRAG * deltaTime;
		}

		_itsR.velocity = _velocity;
	}

	private void Update()
	{
		Vector3 pos = _itsT.position;

		if (currentState == BallStateType.PlayerUnitOwned) {
			StandAtOwner();
			return;
		}

		if (currentState == BallStateType.Receive_IdleAir && _velocity.y < 0.0f && pos.y <= REACH_HEIGHT) {
			currentState = BallStateType.NoOneOwned;
		}

		if (currentState == BallStateType.NoOneOwned) {
			CheckGoalIn(pos);
		}

		if (isLoose && Mathf.Abs(pos.x) > LvFlowCS.FEILD_HALF_WIDTH) {
			currentState = BallStateType.OutLined;
			_velocity = Vector3.zero;
		}

		_prevPos = pos;
	}

	private void CheckGoalIn(Vector3 pos)
	{
		float goalLinePosZ = MMSCS.instance.GetGoalLinePos().z;
		if (_prevPos.z >= goalLinePosZ || pos.z <= goalLinePosZ) {
			return;
		}

		if (MMSCS.instance.GetCheckIsGoalZoneDir(_prevPos, pos - _prevPos, pos.z)) {
			currentState = BallStateType.GoalIn;
			DoScoreUp(1);
			MMSCS.instance.EffectDebris(pos);
			SoundManager.instance.SoundCheer1();
		}
	}
}
