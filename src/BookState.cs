/// <summary>
/// Five book layouts: single or double pages of text or image, plus a quest note.
/// </summary>
public enum BookState
{
	SingleText,
	SingleImage,
	DoubleText,
	DoubleImage,
	QuestNote
}
