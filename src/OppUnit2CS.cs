/*
 * Keeps a zero velocity and only catches. Each frame, if the ball is Free or PlayerUnitOwned and
 * no higher than 1.8, a ball within 1 horizontally is owned when it is at or below
 * NOMAL_UNIT_RADIUS, and knocked down when it is above it.
 */
using UnityEngine;

public class OppUnit2CS : UnitCS
{
	private const float CATCH_RANGE = 1f;

	private void Awake()
	{
		_itsT = transform;
	}

	private void Behave()
	{
		Vector3 currentPos = BallSCS.instance.currentPos;
		Vector3 position = _itsT.position;
		if (BallSCS.currentState == BallStateType.PlayerUnitOwned || BallSCS.currentState == BallStateType.Free)
		{
			if (currentPos.y > 1.8f)
			{
				return;
			}
			Vector3 flatPos = position;
			// Matching heights makes the distance check horizontal only.
			flatPos.y = currentPos.y;
			float sqrDist = Vector3.SqrMagnitude(flatPos - currentPos);
			if (sqrDist <= CATCH_RANGE * CATCH_RANGE)
			{
				if (currentPos.y > NOMAL_UNIT_RADIUS)
				{
					BallSCS.instance.DoDropDown();
				}
				else
				{
					BallSCS.instance.DoOwnBall(_groupId, _unitId);
				}
			}
		}
	}

	protected override void InitGO()
	{
		_moveVelocity = new Vector3(0f, 0f, 0f);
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
	}

	protected override Vector3 GetLetPos()
	{
		Vector3 position = _itsT.position;
		// Places the ball 0.5 toward -z at ball-radius height.
		position += new Vector3(0f, 0f, -0.5f);
		position.y = LvFlowCS.GROUND_POS_Y + BallSCS.instance.itsRadius;
		return position;
	}
}
