/*
 * Serializable world progression stages in declared order, from NewGame (0) to GameComplete (7).
 */
using System;

[Serializable]
public enum CharWorldState
{
	NewGame,
	InqCell,
	Tutorial,
	CharQuests,
	MidGame,
	LateGame,
	Ending,
	GameComplete
}
