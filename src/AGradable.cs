/*
 * Base component that exposes a failure flag and a weapon grade, both settable only by subclasses.
 */
using UnityEngine;

public abstract class AGradable : MonoBehaviour
{
	public bool         IsFailed { get; protected set; } = false;
	public Weapon.Grade Grade    { get; protected set; } = Weapon.Grade.None;
}
