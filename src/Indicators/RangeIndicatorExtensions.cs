using System.Collections.Generic;
using UnityEngine;

namespace Indicators
{
	/// <summary>
	/// Range rings shown on a unit or a preview.
	/// </summary>
	public static class RangeIndicatorExtensions
	{
		static readonly Dictionary<RangeIndicator, Transform> homes = new();

		public static void Show(this RangeIndicator ring, float radius, Transform attach, Vector2 offset = default)
		{
			homes.TryAdd(ring, ring.transform.parent);
			ring.transform.SetParent(attach, false);
			ring.transform.localPosition = offset;
			// Scale is a diameter, as in Indicator.UseRange.
			ring.transform.localScale = radius * 2f * Vector3.one;
			ring.gameObject.SetActive(true);
		}

		/// <summary>
		/// Goes back under its own parent, so a dying unit does not take it along.
		/// </summary>
		public static void Hide(this RangeIndicator ring)
		{
			ring.gameObject.SetActive(false);
			if (homes.TryGetValue(ring, out var home))
				ring.transform.SetParent(home, false);
		}
	}
}
