using UnityEngine;


/**
 * the script about linesigns
 * 
 * actually, linesigns is just a soccer player model.
 * but it has no physics. 
 */
public class LineSignCS : UnitCS {

	#region System Event

	/// <summary>
	/// Caches the transform used by InitGO.
	/// </summary>
	void Awake(){
		_itsT = transform;
	}//-------------------------

	#endregion



	#region UnitCS

	/// <summary>
	/// Mirrors the model on X so the sign faces the other way; any other role resets to normal
	/// scale, undoing an earlier flip on reuse.
	/// </summary>
	protected override void InitGO(){
		if( _playingState == RoleType.ReverseXScale ){
			_itsT.localScale = new Vector3(-1f, 1f, 1f);
		}
		else{
			_itsT.localScale = new Vector3(1f, 1f, 1f);
		}
	}//-------------------------

	protected override void CloseGO(){
		
	}//-------------------------
	
	protected override void UpdateEach(){

	}//-------------------------

	protected override void OnDestroyEach(){
	}//-------------------------

	/// <summary>
	/// Signs report the origin as their let position since they have no body to offset from.
	/// </summary>
	protected override Vector3 GetLetPos(){
		return Vector3.zero;
	}//-------------------------

	#endregion

}//---------------------------
