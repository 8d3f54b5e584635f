using UnityEngine;

/// <summary>
/// The goal post ahead of the ball. LvFlowCS moves it further ahead only once the ball has
/// passed its line.
/// </summary>
public class GoalPostCS : MonoBehaviour
{
	public static bool isOverGoalLine = false;

	private Transform _itsT;
	private Vector3 _cachedPos;

	private void Awake()
	{
		_itsT = transform;
		_cachedPos = _itsT.position;
	}

	private void Update()
	{
		if (!isOverGoalLine && BallSCS.instance.currentPos.z > _cachedPos.z) {
			isOverGoalLine = true;
		}
	}

	/// <summary>
	/// Counts the ball as past this post, so that the first post gets placed.
	/// </summary>
	public void DoInitState()
	{
		_cachedPos = _itsT.position;
		isOverGoalLine = true;
	}

	public void Reset(Vector3 pos)
	{
		_itsT.position = pos;
		_cachedPos = pos;
		isOverGoalLine = false;
	}

	public Vector3 GetCachedPosition()
	{
		return _cachedPos;
	}
}
