/// <summary>
/// Two outcomes for a null fact: Hides (0, the default) or Reveals.
/// </summary>
public enum EIfFactIsNull
{
	Hides,
	Reveals
}
