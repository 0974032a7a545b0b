/*
 * Holds an indicator object and an InProgress flag that only this class can change.
 */
using UnityEngine;

namespace Entities
{
	public class SkillCaster : MonoBehaviour
	{
		public GameObject indicator;
		public bool InProgress { get; private set; }

		private void Update()
		{
			if (!InProgress)
			{
				return;
			}
		}
	}
}
