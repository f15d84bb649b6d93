/*
 * Serializable house build stages in order, from unbuilt (0) to furnished (3).
 */
using System;

[Serializable]
public enum PlayerHouseState
{
	unbuilt,
	constructing,
	unfurnished,
	furnished
}
