/*
 * Holds a level's list of day configs and its hero limit, as an asset created from the editor
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Spawns;

namespace Cores
{
	[CreateAssetMenu(menuName = "Configs/Spawn Level", fileName = "spawn_")]
	public class LevelConfig : ScriptableObject
	{
		[Space] public List<DayConfig> days;

		[Space]
		public int MaxHero = 3;


		/// <summary>
		/// Days are 1-based: day 1 reads days[0], and day 0 is out of range.
		/// </summary>
		public DayConfig GetDay(int day)
		{
			return days[day - 1];
		}

		/// <summary>
		/// Renumbers every entry in the editor so that each day field matches its 1-based position
		/// in the list.
		/// </summary>
		void OnValidate()
		{
			for (int i = 0; i < days.Count; i++)
			{
				days[i].day = i + 1;
			}
		}
	}
}
