/*
 * Shows whether a mushroom is being mined by switching between two colors. The caller assigns
 * Miner; StartMining only recolors, while StopMining both clears Miner and restores the normal
 * color.
 */
using Entities;
using UnityEngine;

namespace EnergySystem
{
	public class Mushroom : MonoBehaviour
	{
		[SerializeField] private UnityEngine.Color normalColor = Color.gray;
		[SerializeField] private UnityEngine.Color miningColor = Color.white;
		[SerializeField] private SpriteRenderer renderer;
		[SerializeField] private Collider2D collider;

		public EnergyMiner Miner { get; set; }

		private void Awake()
		{
			renderer.color = normalColor;
		}

		public void StartMining()
		{
			renderer.color = miningColor;
		}
		
		public void StopMining()
		{
			Miner = null;
			renderer.color = normalColor;
		}
	}
}
