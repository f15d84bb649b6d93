/// <summary>
/// Five source states: Off (0), then Hold, FadeIn, FadeOut and Delay.
/// </summary>
public enum MommySourceState
{
	Off,
	Hold,
	FadeIn,
	FadeOut,
	Delay
}
