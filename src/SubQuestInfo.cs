/// <summary>
/// Value-type sub-quest record holding completion, whether it is mandatory, and a description.
/// </summary>
public struct SubQuestInfo
{
	public bool Completed;

	public bool Mandatory;

	public string Description;
}
