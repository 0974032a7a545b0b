/*
 * Serializable holder for a target point and direction; Indicator.SetPosition writes only point.
 */
using UnityEngine;

namespace Indicators
{
	[System.Serializable]
	public class IndicatorResult
	{
		public Vector2 point;
		public Vector2 direction;
	}
}
