/*
 * Publishes scene transforms assigned in the inspector as static fields on Awake, so code such as
 * Energy can parent new objects under them. They stay unset until this Awake runs.
 */
using UnityEngine;

namespace Maps
{
	public class LevelContainer : MonoBehaviour
	{
		public static Transform Entities;
		public static Transform Projectiles;
		public static Transform Simulator3D;

		[SerializeField] private Transform entities;
		[SerializeField] private Transform projectiles;
		[SerializeField] private Transform simulator3D;

		private void Awake()
		{
			Entities = entities;
			Projectiles = projectiles;
			Simulator3D = simulator3D;
		}
	}
}
