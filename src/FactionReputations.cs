/*
 * Serializable reputation levels; Neutral is value 0 and comes before Hated, so the numbers do not
 * run from hate to love.
 */
using System;

[Serializable]
public enum FactionReputations
{
	Neutral,
	Hated,
	Enemy,
	Disliked,
	Accepted,
	Friendly,
	Loved
}
