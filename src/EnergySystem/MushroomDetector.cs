using System.Collections.Generic;
using UnityEngine;

namespace EnergySystem
{
	/// <summary>
	/// Tracks mushrooms inside the trigger; colliders without a Mushroom are skipped.
	/// </summary>
	public class MushroomDetector : MonoBehaviour
	{
		public List<Mushroom> mushrooms;

		public EnergyMiner Miner { get; set; }

		private void OnTriggerEnter2D(Collider2D other)
		{
			Mushroom mushroom = other.GetComponent<Mushroom>();
			if (mushroom)
				mushrooms.Add(mushroom);
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			Mushroom mushroom = other.GetComponent<Mushroom>();
			mushrooms.Remove(mushroom);
		}
	}
}
