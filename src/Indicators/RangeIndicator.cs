/*
 * Range circle that ignores the mouse and always reports the zero vector.
 */
using UnityEngine;

namespace Indicators
{
	public class RangeIndicator : Splat
	{
		public override Vector2 SetPosition(Vector2 localPosition) => Vector2.zero;
	}
}
