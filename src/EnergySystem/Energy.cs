/*
 * Clickable energy pickups, kept in a static pool of inactive instances. GetEnergy reuses a pooled
 * one or instantiates a new one under LevelContainer.Projectiles. SummonAt places it, and FallAt
 * drops it from y = 9 to a target height. A click flies it to a fixed screen corner, adds its
 * value to gold and deactivates it. Deactivation puts it back in the pool.
 */
using System.Collections.Generic;
using System.Linq;
using Cores;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Maps;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UX;

namespace EnergySystem
{
	public class Energy : MonoBehaviour
	{
		/// <summary>
		/// Shared by all instances; OnDisable adds to it and GetEnergy takes from it.
		/// </summary>
		private static readonly List<Energy> pool = new List<Energy>();
		
		public int value = 25;
		public float fallSpeed = 1f;
		[SerializeField] private SpriteRenderer spriteRenderer;

		private Tween fallTween;
		
		public static async UniTask SummonAt(Vector2 position)
		{
			
			Energy energy = await GetEnergy();
			energy.transform.position = position;
		}

		public static async UniTask FallAt(Vector2 position)
		{
			Energy energy = await GetEnergy();
			Vector2 startPos = new Vector2(position.x, 9f);
			energy.transform.position = startPos;
			energy.StartFall(position.y);
		}
		
		public static async UniTask<Energy> GetEnergy()
		{
			// A reused instance was faded to 0.15 alpha by its last pickup, so alpha is restored
			// to 1 before it is shown again.
			if (pool.Any())
			{
				Energy t = pool.First();
				pool.Remove(t);
				Color color = t.spriteRenderer.color;
				color.a = 1f;
				t.spriteRenderer.color = color;
				t.gameObject.SetActive(true);
				return t;
			}
			GameObject instance = await Addressables.InstantiateAsync("energy", LevelContainer.Projectiles);

			return instance.GetComponent<Energy>();
		}

		private void OnDisable()
		{
			// Disabling is how an instance returns to the pool.
			pool.Add(this);
		}

		private void OnDestroy()
		{
			// Keeps destroyed objects from being handed out again.
			pool.Remove(this);
		}
		
		private void OnMouseUpAsButton()
		{
			// Also stops the flight of an earlier click, so the value is added once.
			transform.DOKill();
			AudioManager.Main.PlayPickupEnergy();
			spriteRenderer.DOFade(0.15f, 0.5f);
			// Gold is added only when the flight completes.
			this.transform.DOMove(new Vector3(14.25f, 8.12f), 0.5f).onComplete += () =>
			{
				TDGame.Battle.Gold += value;
				gameObject.SetActive(false);
			};
		}

		public void StartFall(float yTarget)
		{
			Vector3 startPos = transform.position;
			// Example: starting at y 9 with target y 2 and fallSpeed 1 gives a distance of 7, so
			// the fall takes 7 seconds at linear speed.
			float duration = Vector2.Distance(startPos, new Vector2(startPos.x, yTarget)) / fallSpeed;
			// Stops any earlier fall, so two tweens never drive the same object.
			fallTween?.Kill();
			fallTween = transform.DOMoveY(yTarget, duration).SetEase(Ease.Linear);
		}
	}
}
