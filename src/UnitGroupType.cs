/// <summary>
/// The groups of MMSCS's pools, in its order: the value is the pool's index.
/// </summary>
public enum UnitGroupType
{
	None = -1,

	Players = 0,
	Opp0 = 1,
	Opp1 = 2,
	Opp2 = 3,
	Opp3 = 4,
	Opp4 = 5,
	LineSign = 6,
	Block1 = 7,
	Block2 = 8,
	SpZone0 = 9,
	SpZone1 = 10,
}
