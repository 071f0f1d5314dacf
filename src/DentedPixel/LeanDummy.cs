/*
 * Declares an empty class that has no fields, members or behavior.
 */
using UnityEngine;

namespace DentedPixel {
	public class LeanDummy {

	}
}
