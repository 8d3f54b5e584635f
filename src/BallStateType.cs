/// <summary>
/// The ball's state. The loose ball is read as NoOneOwned, Default and Free: one state.
/// </summary>
public enum BallStateType
{
	NoOneOwned = 0,
	Default = NoOneOwned,
	Free = NoOneOwned,

	PlayerUnitOwned,
	OppUnitOwned,
	// A lob from a kick zone, out of everyone's reach until it comes back down.
	Receive_IdleAir,
	GoalIn,
	OutLined,
	OutEnerge,
}
