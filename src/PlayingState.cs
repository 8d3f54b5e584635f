/// <summary>
/// The level's state: waiting for the first touch, playing, or ended.
/// </summary>
public enum PlayingState
{
	Ready,
	Playing,
	End,
}
