/*
 * Moves the point marker to the mouse, clamped to the manager's range radius when one is set. It
 * returns the marker's world position.
 */
using System.Numerics;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Indicators
{
	public class PointIndicator : Splat
	{
		public override Vector2 SetPosition(Vector2 mousePosition)
		{
			Vector2 localPosition = mousePosition - (Vector2) Manager.transform.position;
			if (Manager.UseRangedRadius)
			{
				// Example: an offset of (6, 8), length 10, with range 5 becomes (3, 4).
				localPosition = Vector2.ClampMagnitude(localPosition, Manager.rangeRadius);
			}
			
			
			transform.localPosition = localPosition;
			
			return transform.position;
		}
	}
}
