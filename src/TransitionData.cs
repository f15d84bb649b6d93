/*
 * Serializable struct holding a target GameObject; DEFAULT is the zero value, so its target is
 * null.
 */
using System;
using UnityEngine;

[Serializable]
public struct TransitionData
{
	public GameObject target;

	public static readonly TransitionData DEFAULT;
}
