/// <summary>
/// Four comparison kinds for fact values; Equal is value 0 and so the default.
/// </summary>
public enum EFactValueCondition
{
	Equal,
	More,
	Less,
	NotEqual
}
