using System.Collections.Generic;
using UnityEngine;

namespace Spawns
{
	public enum RegionID { Left, Right }

	/// <summary>
	/// Where the monsters of a wave group appear: random points in a box of its size around it.
	/// </summary>
	public class SpawnRegion : MonoBehaviour
	{
		public static readonly Dictionary<RegionID, SpawnRegion> Regions = new();

		[SerializeField] RegionID id;
		[SerializeField] Vector2 size;

		void Awake() => Regions[id] = this;

		public List<Vector2> GenPoints(int amount)
		{
			var points = new List<Vector2>();
			for (int i = 0; i < amount; i++)
				points.Add((Vector2)transform.position + new Vector2(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y)) / 2);
			return points;
		}
	}
}
