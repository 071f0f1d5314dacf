/*
 * Orders 2D points clockwise around a fixed origin, farther points first when two share a
 * direction; the Vector3 overload drops z and reuses the Vector2 comparison.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClockwiseComparer : IComparer<Vector2>, IComparer<Vector3>
{
	private Vector2	origin;

	// ----- public -----

	public ClockwiseComparer(Vector2 _origin)
	{
		this.origin = _origin;
	}

	public int Compare(Vector2 a, Vector2 b)
	{
		if (a == b)
		{
			return 0; 
		}

		Vector2 diffrenceA    = a - origin;
		Vector2 diffrenceB    = b - origin;
		// Atan2(x, y) measures from the +y axis toward +x, so with origin (0,0) the point (0,1)
		// gets 0 and (1,0) gets π/2.
		float   angleA        = Mathf.Atan2(diffrenceA.x, diffrenceA.y);
		float   angleB        = Mathf.Atan2(diffrenceB.x, diffrenceB.y);

		// A smaller angle sorts first, which gives the clockwise order.
		if (angleA < angleB)
			return -1;

		if (angleA > angleB)
			return 1;

		// On the same bearing the nearer point returns 1, so it sorts after the farther one.
		return (diffrenceA.sqrMagnitude < diffrenceB.sqrMagnitude) ? 1 : -1;
	}

	public int Compare(Vector3 a, Vector3 b)
	{
		return Compare((Vector2)a, (Vector2)b);
	}
}
