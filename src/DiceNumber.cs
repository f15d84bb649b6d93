/// <summary>
/// Die faces one to six, stored as values 0 to 5, so each value is one less than its face.
/// </summary>
public enum DiceNumber
{
	one,
	two,
	three,
	four,
	five,
	six
}
