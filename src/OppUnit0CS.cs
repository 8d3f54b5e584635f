using UnityEngine;
using System.Collections;


/// <summary>
/// Opposing goalkeeper: follows the ball along X in front of the goal line, then commits to a leap,
/// jump or swoop when a shot will reach it, and takes the ball when it comes within catch range.
/// </summary>
public class OppUnit0CS : UnitCS {

	#region const fields

	// 처리하기 귀찮아서 단순히 이렇게 했음.. 2013.7.29
	public const float OPP0_LAY_POS_Y = 0.5f;		//unit 0 layer position between player 0 ~ 10 (type of plyer)

	/// <summary>
	/// Base sideways speed, also used as the shot-speed threshold for predicting the ball's
	/// crossing point.
	/// </summary>
	const float NOMAL_VELOCITY = 5.5f;
	const float LEAP_SPEED = 6f;
	const float ANIM_LEAP_TIME = 0.74f;
	/// <summary>
	/// Used both as a forward Z offset of the catch point and as a look-ahead time in seconds for
	/// the ball.
	/// </summary>
	const float ESTIMATE_TIME_TP_PASS_X_LINE = 0.2f;
	const float CATCH_RANGE_ON_LEAPING = 0.9f;
	const float CATCH_RANGE = 0.9f;
	const string C_Standing = "stand";
	const string C_Right = "right";
	const string C_Left = "left";
	const string C_Swoop = "swoop";
	const string C_Jump = "jump";
	const string C_LeftHighJump = "LHJump";
	const string C_RightHighJump = "RHJump";
	const string C_LeftLowJump = "LLJump";
	const string C_RightLowJump = "RLJump";

	#endregion



	#region Properties

	public Transform T_body;

	#endregion



	#region Fields

	Animator _anim;
	U_AnimationType _currentAnim;


	// cache
	float _goalPostLinePosZ;

	#endregion


	#region System Event

	void Awake(){
		// (needed to share the same script) the Rigidbody of this GameObject should be deactivated in txt file
		_itsT = transform;
		Rigidbody rb = GetComponent<Rigidbody>();
		if( rb ){
			_itsR = rb;		//the field, _itsR is defined in the parent class, UnitCS
			rb = null; 
		}

		//animator
		_anim = GetComponent<Animator>();
	}//------------------------
	
	void FixedUpdate(){

		//control moving
		_moveVelocity.y = 0;
		_itsR.velocity = _moveVelocity;

	}//-------------------------

	#endregion
	

	#region Special Methods

	void Behave(){
		if( _currentBehaviour == BehaviourType.Stoped ) return;

		// Quiting still falls through to the checks below, so a quitting keeper can still catch
		// the ball.
		Vector3 ballPos = BallSCS.instance.currentPos;

		if( _currentBehaviour == BehaviourType.Quiting ){
			BehaveQuiting();
		}

		//special case - before ball come on destined P-Zone ( it will make stop player )
		//OppGoalKeeper move Only Front On 
		if( ballPos.z > _goalPostLinePosZ + 1f || ballPos.z > _itsT.position.z + 1f){
			// Once the ball is more than 1 unit past the goal line or the keeper in Z, a default
			// keeper stops for good and only turns to face the ball.
			if( _currentBehaviour == BehaviourType.Default ){
				_currentBehaviour = BehaviourType.Quiting;
				return;
			}
		}

		//skip another behaves
		if( BallSCS.currentState == BallStateType.OppUnitOwned ) return;

		//if it is near ball, to catch ball
		if( BehaveToCatchBall() ) return;
		// While a leap or swoop runs, its coroutine owns the movement; new decisions wait until it
		// returns to Default.
		if( 
		   _currentBehaviour == BehaviourType.Leaping 
		   || _currentBehaviour == BehaviourType.Swooping 
		) return;


		//~ behave ~ to decide to Catch form
		Behave_DecideToCatchForm(ballPos);
		
		//~ behave ~ to ANY EternalMovePZone
		if( _currentBehaviour == BehaviourType.Default ){
			// Only a Default keeper repositions; a catch form chosen just above has already set
			// its own velocity.
			Behave_ForBall(ballPos);
		}
	}//-------------------------

	bool BehaveToCatchBall(){
		bool result = false;

		if( BallSCS.currentState == BallStateType.PlayerUnitOwned 
		   || BallSCS.currentState == BallStateType.Default
		){
			Vector3 headPos = T_body.position;
			// Catch point sits slightly ahead of the body in Z so the ball is taken before it
			// reaches the keeper.
			headPos.z += ESTIMATE_TIME_TP_PASS_X_LINE;
			
			Vector3 ballPos = BallSCS.instance.currentPos;
			if( 
			   _currentBehaviour == BehaviourType.Leaping 
			){
				//need to be caught a lot higher

				headPos += T_body.up * 0.5f;
				// While leaping, the test is a full 3D sphere 0.9 around a point raised 0.5 along
				// the body's up.
				float sqrMagnitude = (ballPos - headPos).sqrMagnitude;
				if( sqrMagnitude <= CATCH_RANGE_ON_LEAPING*CATCH_RANGE_ON_LEAPING ){
					// duplicated skills need logic for dealing
					BallSCS.instance.DoOwnBall( _groupId, _unitId );
					result = true;
				}
			}
			else{
				// Ball height is flattened into the catch point, so the reach is measured on the
				// ground plane; the height test then allows up to 1.35 above the catch point.
				ballPos.y = headPos.y;

				float sqr_distance = (ballPos - headPos).sqrMagnitude;
				if( sqr_distance <= CATCH_RANGE*CATCH_RANGE && BallSCS.instance.currentPos.y <= headPos.y + 1.35f ){

					BallSCS.instance.DoOwnBall(_groupId, _unitId);
					result = true;
				}
			}
		}

		return result;
	}//-------------------------

	void BehaveQuiting(){

		_moveVelocity = Vector3.zero;
		// Yaw is flattened so the keeper turns only about the vertical axis.
		Vector3 diff = BallSCS.instance.currentPos - _itsT.position;
		// make this unit be uphill
		diff.y = 0;
		// Turns at most 10 radians per second toward the ball.
		Vector3 facePos = Vector3.RotateTowards(_itsT.forward, diff, 10f*Time.deltaTime, 0f);

		// make y as 0
		facePos.y = 0f;
		_itsT.forward = facePos;

		if( _currentAnim != U_AnimationType.Default ){
			_anim.Play(C_Standing);
			_currentAnim = U_AnimationType.Default;
		}
	}//-------------------------

	void Behave_ForBall(Vector3 ballPos){
		Vector3 pos = _itsT.position;
		float differ = pos.z - ballPos.z;
		
		// predict the positon when ball pass on the unit
		Vector3 ballVelocity = BallSCS.instance.GetVelocity();
		
		// if ball passed z line 
		if( ballPos.z <= _goalPostLinePosZ && differ >= 0 ){
			float dist = 0;

			if( BallSCS.currentState == BallStateType.Default
			   && ballVelocity.z >= NOMAL_VELOCITY
			   && differ >= 1f
			){
				//estimate x position
				float estimate_x = ballPos.x + (ballVelocity.x * differ / ballVelocity.z);
				if( estimate_x > pos.x ){
					dist = estimate_x - pos.x;
					// A gap above 0.5 jumps to full speed, so small gaps are closed gently and
					// large ones at NOMAL_VELOCITY.
					if( dist > 0.5f ) dist = 1;
				}
				if( estimate_x < pos.x ){
					dist = estimate_x - pos.x;
					if( dist < -0.5f ) dist = -1;
				}
				
				_moveVelocity.x = dist * NOMAL_VELOCITY;
			}
			//just move follow ball
			else{
				
				if( differ > 15f ) differ = 15f;
				// Far balls are scaled toward the center so the keeper guards the middle; at 10
				// units away x 6 becomes 6/1.5 = 4. Differ is capped at 15, giving at most /1.75.
				float estimatePos = ballPos.x / (1f + differ * 0.05f); 
				if( estimatePos > pos.x ){
					dist = estimatePos - pos.x;
					if( dist > 1f ) dist = 1;
				}
				if( estimatePos < pos.x ){
					dist = estimatePos - pos.x;
					if( dist < -1f ) dist = -1;
				}
				
				if( differ < 4f && BallSCS.currentState == BallStateType.PlayerUnitOwned ){
					// A close dribbler doubles the speed, up to twice NOMAL_VELOCITY.
					dist *= 2;
				}
				
				_moveVelocity.x = dist * NOMAL_VELOCITY;
			}
			
			// Beyond 7 on either side the keeper does not follow further outward.
			if( ballPos.x > 7f && ballPos.x >= pos.x ) _moveVelocity.x = 0f;
			if( ballPos.x < -7f && ballPos.x <= pos.x ) _moveVelocity.x = 0f;
		}
		
		_moveVelocity.z = 0f;
		
		//animation
		if(_moveVelocity.x > 1){
			if( _currentAnim != U_AnimationType.RightMoving ){
				_anim.Play(C_Right);
				_currentAnim = U_AnimationType.RightMoving;
			}
		}
		else if( _moveVelocity.x < -1 ){
			if( _currentAnim != U_AnimationType.LeftMoving ){
				_anim.Play(C_Left);
				_currentAnim = U_AnimationType.LeftMoving;
			}
		}
		else{
			if( _currentAnim != U_AnimationType.Default ){
				_anim.Play(C_Standing);
				_currentAnim = U_AnimationType.Default;
			}
		}
	}//-------------------------
	
	void Behave_DecideToCatchForm(Vector3 ballPos){
		if( BallSCS.currentState != BallStateType.Default 
		   && BallSCS.currentState != BallStateType.PlayerUnitOwned
		) return;
		Vector3 pos = _itsT.position;
		//ball is on the end of Pz
		if( ballPos.z < pos.z && ballPos.z < _goalPostLinePosZ ){
			Vector3 velocity = BallSCS.instance.GetVelocity();
			// Floor of 1.25 avoids dividing by zero or by a tiny Z speed in the arrival time
			// below.
			if( velocity.z < 1.25f ) velocity.z = 1.25f;	//if only ball is so slow
			if( BallSCS.currentState == BallStateType.PlayerUnitOwned ){
				// With a dribbler, its X speed replaces the ball's for the prediction.
				Vector3 ballOccVelocity = MMSCS.instance.GetUnitVelocity(UnitGroupType.Players, BallSCS.occupationUnit);
				velocity.x = ballOccVelocity.x;
			}
			//if the position of unit is above on the position of ball (later)
			float nextBallPosZ = ballPos.z + (velocity.z * ESTIMATE_TIME_TP_PASS_X_LINE);
			// Commits only if the ball reaches the keeper's Z within the look-ahead time.
			if( nextBallPosZ >= pos.z ){
				// 잡힐수 있나? - 도달 아다리가 맞을 경우에만 잡는다.
				float arri = (pos.z - ballPos.z) / velocity.z;
				float atrri_x = ballPos.x + velocity.x * arri;
				float moveDistOnArri = NOMAL_VELOCITY * arri;
				float ourPos_on_arri = Mathf.Abs(pos.x - atrri_x);
				// Balls more than 3.6 off in X at arrival are ignored rather than chased.
				if( ourPos_on_arri > 3.6f ) return;// out of boundary
				// Leaps sideways when walking can't cover a gap over 0.45, or the gap exceeds 0.9;
				// otherwise jumps for high balls or swoops.
				if( ourPos_on_arri >= moveDistOnArri && ourPos_on_arri > 0.45f || ourPos_on_arri > 0.9f ){
					
					float xVelocityOnLeap = (atrri_x - pos.x) / arri;
					// Leap speed is 60% of what reaching the point exactly would need, clamped to
					// ±6.
					xVelocityOnLeap *= 0.6f;
					if( xVelocityOnLeap > 6f ) xVelocityOnLeap = 6f;
					if( xVelocityOnLeap < -6f ) xVelocityOnLeap = -6f;
					_moveVelocity = new Vector3( xVelocityOnLeap, 0f, 0f );
					
					//dead on leaping
					_currentBehaviour = BehaviourType.Leaping;
					StartCoroutine( ProcessLeap() );
					SoundManager.instance.SoundSliding2();
					
					if( ballPos.y > 1 ){
						if( xVelocityOnLeap > 0 ){
							// Positive X velocity plays the left clip; the clip names are mirrored
							// relative to the X sign.
							_anim.Play(C_LeftHighJump);
						}
						else if( xVelocityOnLeap < 0 ){
							_anim.Play(C_RightHighJump);
						}
					}
					else{
						if( xVelocityOnLeap > 0 ){
							_anim.Play(C_LeftLowJump);
						}
						else if( xVelocityOnLeap < 0 ){
							_anim.Play(C_RightLowJump);
						}
					}
					
					_currentAnim = U_AnimationType.Leaping;
				}
				else if( ballPos.y > 1.5f ){
					
					_moveVelocity = new Vector3( 0, 0, 0 );
					
					//dead on leaping
					_currentBehaviour = BehaviourType.Leaping;
					StartCoroutine( ProcessLeap() );
					SoundManager.instance.SoundSliding2();
					
					_anim.Play(C_Jump);
					
					_currentAnim = U_AnimationType.Leaping;
				}
				else{
					
					_moveVelocity = new Vector3( 0, 0, 0 );
					
					//dead on leaping
					_currentBehaviour = BehaviourType.Swooping;
					StartCoroutine( ProcessSwooping() );
					SoundManager.instance.SoundSliding2();
					
					_anim.Play(C_Swoop);
					
					_currentAnim = U_AnimationType.Swooping;
				}
			}
		}
	}//-------------------------
	
	/// <summary>
	/// First wait then damp to 45%, second wait then stand; the waits add to 0.74, ANIM_LEAP_TIME.
	/// Each step checks the state so a catch meanwhile is not overridden.
	/// </summary>
	IEnumerator ProcessLeap(){
		
		//ani 77 frame - 37 - 56 - 75
		yield return new WaitForSeconds(ANIM_LEAP_TIME * 0.4f);
		
		if( _currentBehaviour == BehaviourType.Leaping ) _moveVelocity *= 0.45f;
		
		yield return new WaitForSeconds(ANIM_LEAP_TIME * 0.6f);
		
		if( _currentBehaviour == BehaviourType.Leaping ){
			
			//end leaping
			_currentBehaviour = BehaviourType.Default;
			
			_moveVelocity = Vector3.zero;		
			
			_anim.Play(C_Standing);
			_currentAnim = U_AnimationType.Default;
		}
		
	}//-------------------------
	
	IEnumerator ProcessSwooping(){
		
		yield return new WaitForSeconds(ANIM_LEAP_TIME);
		
		// Only resets if still swooping, so a catch made meanwhile keeps its state.
		if( _currentBehaviour == BehaviourType.Swooping ){
			
			//end leaping
			_currentBehaviour = BehaviourType.Default;
			
			_moveVelocity = Vector3.zero;
			
			_anim.Play(C_Standing);
			_currentAnim = U_AnimationType.Default;
		}
	}//-------------------------
	
	#endregion
	

	#region UnitCS

	protected override void InitGO(){
		// cache
		_goalPostLinePosZ = MMSCS.instance.GetGoalLinePos().z;
		
		_currentBehaviour = BehaviourType.Default;
		
		_moveVelocity = Vector3.zero;
		
		// Starts facing negative Z, toward the incoming play.
		_itsT.forward = new Vector3( 0f, 0f, -1f );
		
		_anim.Play(C_Standing);
		_currentAnim = U_AnimationType.Default;
	}//-------------------------

	protected override void CloseGO(){
		
	}//-------------------------
	
	protected override void UpdateEach(){

		//behave
		Behave();
	}//-------------------------

	protected override void OnDestroyEach(){
		//instance
		_anim = null;
	}//-------------------------

	protected override Vector3 GetLetPos(){
		// Let position is two half-bulks in front of the body, raised 0.6 while leaping.
		Vector3 result = T_body.position + ((T_body.forward*NOMAL_UNIT_HALF_BULK)*2f);
		if( _currentBehaviour == BehaviourType.Leaping ){
			result += (T_body.up*0.6f);
		}
		
		return result;
	}//-------------------------

	#endregion

}//---------------------------
