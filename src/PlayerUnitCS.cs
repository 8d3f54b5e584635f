/*
 * Drives one player-side unit each frame. UnitCS.Update calls UpdateEach, which runs PresetBehave
 * first to cache the ball distances and the current speed. It then does one of three things. If
 * the opponent owns the ball or it is out, the unit slows to a stop. Otherwise it tries to take
 * the ball and turns toward it. After that it chases a loose ball, carries its own ball forward,
 * or idles, and finally clamps its x velocity at the field edges. FixedUpdate copies _moveVelocity
 * into the Rigidbody. DoMove steers a carried ball sideways through _ballLetPosX, which GetLetPos
 * adds to the ball's position. DoKick starts a coroutine that releases the ball two frames later
 * and leaves KickState after a short recovery.
 */
using UnityEngine;
using System.Collections;

public class PlayerUnitCS : UnitCS
{
	/// <summary>
	/// Constant forward z speed used while carrying the ball in Default and set again by InitGO.
	/// </summary>
	public const float NOMAL_VELOCITY_Z = 2.5f;
	/// <summary>
	/// Used twice in a zone-1 kick: as the horizontal magnitude and as the upward y velocity.
	/// </summary>
	public const float MAX_VELOCITY = 11.0f;
	public const float LAY_POS_Y = 0.5f;
	
	/// <summary>
	/// Catching is blocked until MMSCS reports that at least this many seconds have passed since
	/// the last kick. MoveToCatchBall also adds this value to the squared distance when slowing
	/// under a high ball.
	/// </summary>
	private const float CATCH_DELAY_TIME_FROM_KICK = 0.2f;
	private const float DEFAULT_KICK_SPEED = 12.0f;
	
	private const float ROTATE_SPEED = 8.0f;
	private const float CATCH_RANGE = 1.0f;
	
	private const float SPEED_ACCEL = 8.0f;
	/// <summary>
	/// Limit of _ballLetPosX while dribbling, so the ball stays within ±0.7 of the unit's x.
	/// </summary>
	private const float DIRBBLE_RANGE_X = 0.7f;

	private const string C_RUN = "C_run";
	private const string C_RUSH = "C_fastRun";
	private const string C_STAND = "C_Anim";
	private const string C_KICK = "C_kick";
	private const string C_LEFT_MOVE = "C_leftRun";
	private const string C_RIGHT_MOVE = "C_rightRun";
	
	/// <summary>
	/// Rate in units per second at which _ballLetPosX moves. Going from 0 to the 0.7 limit takes
	/// about 0.12 s.
	/// </summary>
	private const float DIRRIBLE_BALL_ACELL = 6.0f;
	private const float VELOCITY_X_WITH_BALL = 5.5f;
	
	private const float LENGTH_BALL_UNIT = 1.0f;
	
	private Animator _anim;
	private U_AnimationType _currentAnim;
	
	/// <summary>
	/// These four fields are refreshed only by PresetBehave, so every reader must run after it in
	/// the same UpdateEach.
	/// </summary>
	private float _distXWithB;
	private float _distZWithB;
	private float _diffZWithB;
	private float _currSpeed;
	
	private Vector3 _kickV;
	private int _kickReceiveUnit;
	
	/// <summary>
	/// Lateral offset of the carried ball from the unit, kept in [-0.7, 0.7] by DoMove and added in
	/// GetLetPos.
	/// </summary>
	private float _ballLetPosX;
	
	//=======================================================================================
	//=======================================================================================
	void Awake ()
	{
		// FixedUpdate writes _itsR.velocity every physics step, so this object is expected to
		// carry a Rigidbody. _itsT must also be set here before UnitCS.Init reads its forward
		// vector.
		Rigidbody tempR = GetComponent<Rigidbody>();
		
		if (tempR) {
			_itsR = tempR;
			tempR = null;
		}
		
		_itsT = this.transform;
		
		_anim = GetComponent<Animator>();
	}
	
	//=======================================================================================
	//=======================================================================================
	void AttemptOwnBall ()
	{
		// No catch is allowed while this unit is still in the middle of its own kick.
		if (_currentBehaviour == BehaviourType.KickState) {
			return;
		}
		
		// キック直後は、キャッチをさせない。
		if (MMSCS.instance.timeFromKicked < CATCH_DELAY_TIME_FROM_KICK) {
			return;
		}
		// Only a loose ball or a ball in GoalIn can be taken.
		if ((BallSCS.currentState == BallStateType.NoOneOwned) || (BallSCS.currentState == BallStateType.GoalIn)) {
			Vector3 ballPos = BallSCS.instance.currentPos;
			
			// A ball above 1.8 is out of reach, so the unit does nothing.
			if (ballPos.y > 1.8f) {
				return;
			}
			
			// A ball in the air above the unit radius (0.4) but within the catch window is made to
			// drop, and the unit halts. The actual catch can then happen on a later frame, once
			// the ball is low.
			if ((ballPos.y > NOMAL_UNIT_RADIUS) && (_distZWithB <= 1.2f) && (_distXWithB <= 0.35f)) {
				BallSCS.instance.DoDropDown ();
				_moveVelocity = Vector3.zero;
				return;
			}
			
			// If the ball is loose and tagged for this player unit, the tighter 0.35 x window
			// applies. Every other case, including GoalIn, uses the wider 1.0 x window in the else
			// branch.
			if ((BallSCS.occupationSide == UnitGroupType.Players) && (BallSCS.occupationUnit == _unitId) && (BallSCS.currentState == BallStateType.NoOneOwned)) {
				if ((_distZWithB <= 1.2f) && (_distXWithB <= 0.35f)) {
					// Received makes BehaveWithBall turn the unit back toward +z before it runs
					// with the ball.
					_currentBehaviour = BehaviourType.Received;
					
					BallSCS.instance.DoOwnBall (_groupId, _unitId);
					MMSCS.instance.ResetIndicatedUnit (_unitId);
					// Above 1 unit/s, a catch trims the velocity by 5%.
					if (_currSpeed >= 1.0f) {
						_moveVelocity *= 0.95f;	
					}
					SoundManager.instance.SoundCatchBall ();
					
					_playingState = RoleType.Nomal;
				}
			} else if ((_distZWithB <= 1.2f) && (_distXWithB <= 1.0f)) {
				_currentBehaviour = BehaviourType.Received;
				
				BallSCS.instance.DoOwnBall (_groupId, _unitId);
				MMSCS.instance.ResetIndicatedUnit (_unitId);
				
				_playingState = RoleType.Nomal;
					
				if (_currSpeed >= 1.0f) {
					_moveVelocity *= 0.95f;	
				}
				SoundManager.instance.SoundCatchBall ();
			}
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void FixedUpdate ()
	{
		// Vertical velocity is dropped every physics step, so the body moves only in the x-z
		// plane.
		_moveVelocity.y = 0.0f;
		
		_itsR.velocity = _moveVelocity;
	}
	
	//=======================================================================================
	//=======================================================================================
	public void BehaveWithBall ()
	{
		// After a catch, the forward vector turns toward +z at 15 rad/s. Once its z reaches 0.9 it
		// snaps to exact forward and switches to Default.
		if (_currentBehaviour == BehaviourType.Received) {
			if (_cachedForward.z >= 0.9f) {
				_currentBehaviour = BehaviourType.Default;
				_cachedForward = Vector3.forward;
				_itsT.forward = _cachedForward;
			} else {
				_cachedForward = Vector3.RotateTowards(_cachedForward, Vector3.forward, 15.0f * Time.deltaTime, 0.0f);
				_itsT.forward = _cachedForward;
			}
		}
		
		if (_currentBehaviour == BehaviourType.Default) {
			// Only z is set here. In Default the x component comes from DoMove.
			_moveVelocity.z = NOMAL_VELOCITY_Z;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	bool CheckToRotateForBall ()
	{
		// Turns the unit to face along z toward the ball: +z if the ball is level or ahead, -z if
		// it is behind. It returns true while turning, and UpdateEach then zeroes velocity. For
		// example, a half turn from -z at 60 fps moves 0.25 rad per frame and takes about 13
		// frames.
		bool isRotating = false;
		
		Vector3 ballPos = BallSCS.instance.currentPos;
		Vector3 uPos = _itsT.position;
		
		//////////////////////////////////////////////////////////
		if (ballPos.z >= uPos.z) {
			// A forward already within the 0.9 band is snapped to exact +z, and this does not
			// count as rotating.
			if ((_cachedForward.z < 1.0f) && (_cachedForward.z >= 0.9f)) {
				_cachedForward = Vector3.forward;
				_itsT.forward = _cachedForward;
			}
			if (_cachedForward.z < 0.9f) {
				_cachedForward = Vector3.RotateTowards(_cachedForward, Vector3.forward, 15.0f * Time.deltaTime, 0.0f);
				isRotating = true;
			}
		} else {
			if ((_cachedForward.z > -1.0f) && (_cachedForward.z <= -0.9f)) {
				_cachedForward = -Vector3.forward;
				_itsT.forward = _cachedForward;
			}
			if (_cachedForward.z > -0.9f) {
				_cachedForward = Vector3.RotateTowards(_cachedForward, -Vector3.forward, 15.0f * Time.deltaTime, 0.0f);
				isRotating = true;
			}
		}
		if (isRotating) {
			_itsT.forward = _cachedForward;
		}
		
		return isRotating;
	}
	
	//=======================================================================================
	//=======================================================================================
	void MoveToCatchBall ()
	{
		float deltaTime = Time.deltaTime;
		
		Vector3 needV;
		
		Vector3 ballPos = BallSCS.instance.currentPos;
		Vector3 uPos = _itsT.position;
		
		Vector3 nPos;
		
		// The unit is ahead of the ball, and the ball is coming toward it faster than 2 on z. In
		// that case the unit only sidesteps to block instead of closing in.
		if (uPos.z > ballPos.z) {
			// ボールが迫ってきて、出力が大きければ、若干斜めに出てブロックする。
			if (BallSCS.instance.GetVelocity().z > 2.0f) {
				nPos = ballPos;
				
				Vector3 ballV = BallSCS.instance.GetVelocity();
				if (ballV.z > 0.0f) {
					// t is the time the ball needs to reach the unit's z, and nPos is where the
					// ball will be then. For example, unit z 10, ball z 4, ball velocity (0.5, 0,
					// 3) gives t = 2, so a ball at x 1 is predicted at x 2.
					float t = (uPos.z - ballPos.z) / ballV.z;
					
					nPos = ballPos + ballV * t;	
				}
				
				
				// The x error is clamped to ±1, so the sidestep speed is at most 8 with no z
				// motion.
				float diffX = nPos.x - uPos.x;
				if (diffX > 1.0f) {
					diffX = 1.0f;
				}
				if (diffX < -1.0f) {
					diffX = -1.0f;
				}
				
				_moveVelocity = new Vector3(diffX * SPEED_ACCEL, 0.0f, 0.0f);
				return;
			}
		}
		
		// The target is half a ball-unit length behind the ball on the side the unit faces, so the
		// unit arrives behind the ball.
		if (_cachedForward.z >= 0.0f) {
			// ゴール方向に攻めている。
			nPos = ballPos + new Vector3(0.0f, 0.0f, -LENGTH_BALL_UNIT * 0.5f);
		} else {
			nPos = ballPos + new Vector3(0.0f, 0.0f, LENGTH_BALL_UNIT * 0.5f);
		}
		
		needV = nPos - uPos;
		needV.y = 0.0f;
		
		float len2 = needV.sqrMagnitude;
		// Normalize yields a zero vector when the target is already reached, which stops the unit.
		needV.Normalize();

		// Speed grows from the current speed by 60 per second, which is about +1 per frame at 60
		// fps, and is capped at 13.
		float newSpeed = _currSpeed + deltaTime * 60.0f;
		
		if (newSpeed > 13.0f) {
			newSpeed = 13.0f;
		}
		
		// When the unit is close (squared distance under 0.5) and the ball is high, speed is
		// scaled by that distance plus 0.2 so the unit eases in. For example, 13 × (0.3 + 0.2) =
		// 6.5.
		if ((len2 < 0.5f) && (ballPos.y > 1.8f)) {
			len2 += CATCH_DELAY_TIME_FROM_KICK;
			_moveVelocity = needV * newSpeed * len2;
		} else {
			_moveVelocity = needV * newSpeed;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void CheckTooFarToCatchBall ()
	{
		// The indication is handed to another player unit in two cases. The first is a ball more
		// than 5 ahead. The second is a ball more than 5 behind that is not moving forward. The
		// new unit comes from MMSCS, given the ball's z and this unit's squared ball distance less
		// 2. A negative result means no unit was found, and the indication stays as it is.
		float ballPosZ = BallSCS.instance.currentPos.z;
		float uPosZ = _itsT.position.z;
		
		if (ballPosZ > uPosZ + 5.0f) {
			int playerUnit4Z = MMSCS.instance.FindUnitNearestFromUpB (UnitGroupType.Players, _currSqdLenBUFront - 2.0f, ballPosZ);
			if (playerUnit4Z >= 0) {
				MMSCS.instance.ResetIndicatedUnit (playerUnit4Z);
			}
		}
		
		if (ballPosZ < (uPosZ - 5.0f)) {
			if (BallSCS.instance.GetVelocity().z <= 0.0f) {
				int playerUnit4Z = MMSCS.instance.FindUnitNearestFromUpB (UnitGroupType.Players, _currSqdLenBUFront - 2.0f, ballPosZ);
				if (playerUnit4Z >= 0) {
					MMSCS.instance.ResetIndicatedUnit (playerUnit4Z);
				}
			}
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void BehaveWithoutBall (int indicatingIndex)
	{
		_moveVelocity = Vector3.zero;
	}
	
	//======================================================================================
	//======================================================================================
	public void ResetChar (int UniformNum)
	{
	}
	
	//======================================================================================
	//======================================================================================
	void RestrictPosX ()
	{
		// Within one ball radius of either side edge, x motion toward that edge is cancelled,
		// while moving back inward stays allowed. It runs last in UpdateEach, so it overrides any
		// x velocity set earlier.
		float uPosX = _itsT.position.x;
		
		if ((uPosX <= -LvFlowCS.FEILD_HALF_WIDTH + BallSCS.instance.itsRadius) && (_moveVelocity.x <= 0.0f)) {
			_moveVelocity.x = 0.0f;
		}
		if ((uPosX >= LvFlowCS.FEILD_HALF_WIDTH - BallSCS.instance.itsRadius) && (_moveVelocity.x >= 0.0f)) {
			_moveVelocity.x = 0.0f;
		}
	}

	//=======================================================================================
	public void DoMove (float dirX)
	{
		// Input is applied only in Default, that is, while carrying the ball and facing forward.
		if (_currentBehaviour != BehaviourType.Default) {
			return;
		}
		
		float deltaTime = Time.deltaTime;
		
		float uPosX =  _itsT.position.x;

		if (dirX > 0.0f) {
			// Near the right edge, moving right no longer pushes the ball outward. Instead the
			// offset is drawn back toward 0 from whichever side it is on.
			if (uPosX >= 11.8f) {
				// いでこみを左によせる。
				if (_ballLetPosX >= 0.0f) { // (イーブンボール
					_ballLetPosX -= DIRRIBLE_BALL_ACELL * deltaTime;
					if (_ballLetPosX <= 0.0f) {
						_ballLetPosX = 0.0f;
					}
				} else {	// イーブンボールもしくは右ずればの時
					_ballLetPosX += DIRRIBLE_BALL_ACELL * deltaTime;
					if (_ballLetPosX >= 0.0f) {
						_ballLetPosX = 0.0f;
					}
				}
			} else {
				// ボールを右にずらす。
				_ballLetPosX += DIRRIBLE_BALL_ACELL * deltaTime;
				if (_ballLetPosX >= DIRBBLE_RANGE_X) {
					_ballLetPosX = DIRBBLE_RANGE_X;
				}
			}
			
			// Carrying sideways always uses the fixed 5.5 x speed, whatever the size of dirX.
			_moveVelocity.x = VELOCITY_X_WITH_BALL;
		} else if (dirX < 0.0f) {
			if (uPosX <= -11.8f) {
				// いでこみを右によせる。
				if (_ballLetPosX <= 0.0f) { // (イーブンボールないしは左ずれボール
					_ballLetPosX += DIRRIBLE_BALL_ACELL * deltaTime;
					if (_ballLetPosX >= 0.0f) {
						_ballLetPosX = 0.0f;
					}
				} else {	// イーブンボールもしくは左ずれボール時
					_ballLetPosX -= DIRRIBLE_BALL_ACELL * deltaTime;
					if (_ballLetPosX <= 0.0f) {
						_ballLetPosX = 0.0f;
					}
				}
			} else {
				// ボールを左にずらす。
				_ballLetPosX -= DIRRIBLE_BALL_ACELL * deltaTime;
				if (_ballLetPosX <= -DIRBBLE_RANGE_X) {
					_ballLetPosX = -DIRBBLE_RANGE_X;
				}
			}

			_moveVelocity.x = -VELOCITY_X_WITH_BALL;
		} else {
			// いでこみを左によせる。
			if (_ballLetPosX > 0.0f) {
				_ballLetPosX -= DIRRIBLE_BALL_ACELL * deltaTime;
				if (_ballLetPosX < 0.0f) {
					_ballLetPosX = 0.0f;
				}
			}
			// いでこみを右によせる。
			if (_ballLetPosX < 0.0f) {
				_ballLetPosX += DIRRIBLE_BALL_ACELL * deltaTime;
				if (_ballLetPosX > 0.0f) {
					_ballLetPosX = 0.0f;
				}
			}
			_moveVelocity.x = 0.0f;
		}
	}
	
	//======================================================================================
	//======================================================================================
	public void DoKick (Vector3 kickV, int kickReceiveUnit)
	{
		// A kick needs a player unit to own the ball and this unit not to be kicking already.
		// Ownership by this unit is checked later, in ProcessKick1.
		if (BallSCS.currentState != BallStateType.PlayerUnitOwned) {
			return;
		}
		
		if (_currentBehaviour == BehaviourType.KickState) {
			return;
		}
		
		_kickV = kickV;
		_kickReceiveUnit = kickReceiveUnit;
		
		// Kicking slows the unit by 20% on x and z.
		_moveVelocity.z *= 0.8f;
		_moveVelocity.x *= 0.8f;
		
		_currentBehaviour = BehaviourType.KickState;
		
		StartCoroutine (ProcessKick ());
	}
	
	//======================================================================================
	//======================================================================================
	IEnumerator ProcessKick ()
	{
		// The kick takes effect two frames after DoKick. The state is re-checked then because the
		// ball may have changed hands in between.
		yield return null;
		yield return null;
		ProcessKick1 ();
		yield return new WaitForSeconds (RECOVERY_TIME_TO_RE_KICK);
		
		// After the recovery time the unit goes to None unless something changed its state.
		// BehaveWithBall and DoMove ignore None, so the unit stays idle until it catches again.
		if (_currentBehaviour == BehaviourType.KickState) {
			_currentBehaviour = BehaviourType.None;
		}
	}
	
	//=======================================================================================
	//=======================================================================================
	void ProcessKick1()
	{
		// The kick goes ahead only if this unit is still kicking and still holds the ball.
		if ((_currentBehaviour == BehaviourType.KickState) && (BallSCS.currentState == BallStateType.PlayerUnitOwned) && (BallSCS.occupationUnit == _unitId)) {
			Vector3 nDir = _kickV.normalized;
			
			bool hasAFromZone = false;
			// A non-negative result from VerifyInSpZone1 is treated as inside zone 1.
			float	inZone1 = MMSCS.instance.VerifyInSpZone1 (BallSCS.instance.currentPos);
			
			// With no receiver (-1), the kick keeps 29% of the input plus 15 along its direction,
			// with y 4, or 7 in zone 1. For example, (0,0,10) becomes (0,4,17.9). The receiver
			// then becomes this unit, so no indication is passed on.
			if (_kickReceiveUnit == -1) {
				_kickV = _kickV * 0.29f + nDir * 15.0f;
				_kickV.y = 4.0f;
				
				if (inZone1 >= 0.0f) {
					_kickV.y = 7.0f;
				}
				
				_kickReceiveUnit = _unitId;
			} else if (inZone1 >= 0.0f) {
				// ゾーン１のキック
				_kickV = _kickV * 0.12f + nDir * MAX_VELOCITY;
				_kickV.y = MAX_VELOCITY;
				hasAFromZone = true;
			} else {
				// インァーであって、リターンキックの時
				_kickV = _kickV * 0.29f + nDir * 10.0f;
			}
			
			BallSCS.instance.DoKick (_unitId, _kickV, hasAFromZone);
			MMSCS.instance.ResetPlayerUnitKickTime ();
		
			// The indication moves to the receiving unit, so that unit chases the pass.
			if (_kickReceiveUnit != _unitId) {
				MMSCS.instance.ResetIndicatedUnit (_kickReceiveUnit);
			}
			
			// Random.Range on ints excludes the upper bound, so one of three kick sounds is
			// picked.
			int kickSoundNo = Random.Range (0, 3);
			if (kickSoundNo == 0) {
				SoundManager.instance.SoundBallKick03 ();
			} else if (kickSoundNo == 1) {
				SoundManager.instance.SoundBallKick02 ();
			} else {
				SoundManager.instance.SoundBallKick01 ();
			}
		}
	}
	
	//=====================================================================================
	//=====================================================================================
	void StopRuning ()
	{
		float deltaTime = Time.deltaTime;
		
		// Each frame this removes a fraction dt of the velocity, for example keeping 98% at dt
		// 0.02, so the unit slows roughly exponentially.
		_moveVelocity -= _moveVelocity * deltaTime;
		ResetAnimCaseNoIndicated ();
	}
	
	//=====================================================================================
	//=====================================================================================
	void ResetAnimCaseNoIndicated ()
	{
		// The clip is chosen from x velocity with a ±0.2 dead zone. Play is called only on a
		// change, so a running clip is not restarted every frame.
		if (_moveVelocity.x > 0.2f) {
			if (_currentAnim != U_AnimationType.RightMoving) {
				_anim.Play (C_RIGHT_MOVE);
				_currentAnim = U_AnimationType.RightMoving;
			}
		} else if (_moveVelocity.x < -0.2f) {
			if (_currentAnim != U_AnimationType.LeftMoving) {
				_anim.Play (C_LEFT_MOVE);
				_currentAnim = U_AnimationType.LeftMoving;
			}
		} else {
			if (_currentAnim != U_AnimationType.Stoped) {
				_anim.Play (C_STAND);
				_currentAnim = U_AnimationType.Stoped;
			}
		}
	}
	
	//=====================================================================================
	//=====================================================================================
	void ResetAnimCaseIndicated ()
	{
		// For a loose ball, the unit the ball is tagged for rushes. Other units pick a side-step
		// clip from their x velocity, mirrored by whether the ball is behind them. For a carried
		// ball, the clip follows the lateral ball offset beyond ±0.5.
		if (BallSCS.currentState == BallStateType.NoOneOwned) {
			if (BallSCS.occupationUnit == _unitId) {
				if (_currentAnim != U_AnimationType.Rushing) {
					_anim.Play (C_RUSH);
					_currentAnim = U_AnimationType.Rushing;
				}
			} else {
				if (_moveVelocity.x > 0.2f) {
					if (_diffZWithB < 0.0f) {
						if (_currentAnim != U_AnimationType.RightMoving) {
							_anim.Play (C_RIGHT_MOVE);
							_currentAnim = U_AnimationType.RightMoving;
						}
					} else {
						if (_currentAnim != U_AnimationType.LeftMoving) {
							_anim.Play (C_LEFT_MOVE);
							_currentAnim = U_AnimationType.LeftMoving;
						}
					}
					
				} else if (_moveVelocity.x < -0.2f) {
					if (_diffZWithB < 0.0f) {
						if (_currentAnim != U_AnimationType.LeftMoving) {
							_anim.Play (C_LEFT_MOVE);
							_currentAnim = U_AnimationType.LeftMoving;
						}
					} else {
						if (_currentAnim != U_AnimationType.RightMoving) {
							_anim.Play (C_RIGHT_MOVE);
							_currentAnim = U_AnimationType.RightMoving;
						}
					}
				} else {
					if (_currentAnim != U_AnimationType.Stoped) {
						_anim.Play (C_STAND);
						_currentAnim = U_AnimationType.Stoped;
					}
				}
			}
		} else {
			if (_ballLetPosX > 0.5f) {
				if (_currentAnim != U_AnimationType.RightMoving) {
					_anim.Play (C_LEFT_MOVE);
					_currentAnim = U_AnimationType.RightMoving;
				}
			} else if (_ballLetPosX < -0.5f) {
				if (_currentAnim != U_AnimationType.LeftMoving) {
					_anim.Play (C_RIGHT_MOVE);
					_currentAnim = U_AnimationType.LeftMoving;
				}
			} else {
				if (_currentAnim != U_AnimationType.Running) {
					_anim.Play (C_RUN);
					_currentAnim = U_AnimationType.Running;
				}
			}
		}
	}
	
	//=====================================================================================
	//=====================================================================================
	void PresetBehave ()
	{
		// Must run first in UpdateEach. It caches the facing, the absolute x and z gaps, the
		// signed z gap and the speed. It also stores the squared planar distance in the base field
		// that currSqdLenBUFront exposes.
		_cachedForward = _itsT.forward;
		
		Vector3 ballPos = BallSCS.instance.currentPos;
		Vector3 uPos = _itsT.position;
		
		Vector3 toBallDir = ballPos - uPos;
		toBallDir.y = 0.0f;
			
		_distXWithB = Mathf.Abs (toBallDir.x);
		_diffZWithB = toBallDir.z;
		_distZWithB = Mathf.Abs (toBallDir.z);
		
		_currSqdLenBUFront = Vector3.SqrMagnitude (toBallDir);
		_currSpeed = _moveVelocity.magnitude;
	}

	//=======================================================================================
	//=======================================================================================
	protected override void InitGO ()
	{
		// Called from UnitCS.Init after id, group and role are set. A unit with the First role
		// takes the ball and the indication at once and starts running.
		_ballLetPosX = 0.0f;
		_currentBehaviour = BehaviourType.None;
		_moveVelocity.z = NOMAL_VELOCITY_Z;
		
		_kickV = new Vector3 (0.0f, 0.0f, 1.0f);
		_kickReceiveUnit = _unitId;
		
		if (_playingState == RoleType.First) {
			_currentBehaviour = BehaviourType.Received;
					
			BallSCS.instance.DoOwnBall (_groupId, _unitId);
			MMSCS.instance.ResetIndicatedUnit (_unitId);
			
			_playingState = RoleType.Nomal;
					
			_anim.Play (C_RUN);
			_currentAnim = U_AnimationType.Running;
		} else {
			_anim.Play (C_STAND);
			_currentAnim = U_AnimationType.Stoped;
		}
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
		PresetBehave ();
		
		// While the opponent owns the ball or play is out, the unit only decelerates and skips
		// every other step, including RestrictPosX.
		if ((BallSCS.currentState == BallStateType.OppUnitOwned) || (BallSCS.currentState == BallStateType.OutLined) || (BallSCS.currentState == BallStateType.OutEnerge)) {
			StopRuning ();
			return;
		}
		
		AttemptOwnBall ();
		
		bool isRotating = false;
		// The indicated unit carrying the ball is excluded, because it turns through
		// BehaveWithBall instead.
		if ((BallSCS.currentState != BallStateType.PlayerUnitOwned) || (MMSCS.instance.indicatedPlayerIndex != _unitId)) {
			isRotating = CheckToRotateForBall ();
		}
		
		// A turning unit stands still and does not chase or carry in that frame.
		if (isRotating) {
			_moveVelocity = Vector3.zero;
			
			ResetAnimCaseNoIndicated ();
		} else {
			int indicatedUnit = MMSCS.instance.indicatedPlayerIndex;
			if (indicatedUnit == _unitId) {
				if ((BallSCS.currentState == BallStateType.NoOneOwned) || (BallSCS.currentState == BallStateType.GoalIn)) {
					MoveToCatchBall ();
					// At GoalIn the hand-off check is skipped, so the current unit keeps the
					// indication.
					if (BallSCS.currentState != BallStateType.GoalIn) {
						CheckTooFarToCatchBall ();
					}
					
					ResetAnimCaseIndicated ();
				} else if (BallSCS.currentState == BallStateType.PlayerUnitOwned) {
					BehaveWithBall ();
					
					ResetAnimCaseIndicated ();
				}
			} else {
				BehaveWithoutBall (indicatedUnit);
				
				ResetAnimCaseNoIndicated ();
			}
		}
		
		RestrictPosX ();
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override void OnDestroyEach ()
	{
		_anim = null;
	}
	
	//=======================================================================================
	//=======================================================================================
	protected override Vector3 GetLetPos ()
	{
		// The distance ahead is 0.5 × (forward.z + 1), with a minimum of 0.5. Facing +z gives 1.0,
		// while facing sideways or backward gives 0.5. The lateral offset is then added, and y
		// sits the ball on the ground.
		Vector3 cdPos = _itsT.position;
		float sz = 0.5f * (_cachedForward.z + 1.0f) * LENGTH_BALL_UNIT;
		if (sz < 0.5f) {
			sz = 0.5f;
		}
		
		cdPos += _cachedForward * sz;
		cdPos.x += _ballLetPosX;
		cdPos.y = LvFlowCS.GROUND_POS_Y + BallSCS.instance.itsRadius;
		return cdPos;
	}
}
