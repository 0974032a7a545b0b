using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Entities
{
	/// <summary>
	/// Picture of a unit while it is placed or moved. Offset goes from where the unit stands to the
	/// preview.
	/// </summary>
	public class EntityPreview : MonoBehaviour
	{
		[SerializeField] SpriteRenderer spriteRenderer;
		[SerializeField] Vector2 offset;
		[SerializeField] float radius = .5f;

		public Vector2 Offset => offset;

		/// <summary>
		/// A collider lies within the radius of the spot the unit would stand on.
		/// </summary>
		public bool AnyCollision => Physics2D.OverlapCircle((Vector2)transform.position - offset, radius);

		public async void PreviewFor(string id, Vector3? position = null, Action onLoaded = null)
		{
			spriteRenderer.sprite = await Addressables.LoadAssetAsync<Sprite>($"art_{id}");
			gameObject.SetActive(true);
			if (position.HasValue)
				transform.position = position.Value + (Vector3)offset;
			onLoaded?.Invoke();
		}

		public void SetColor(Color color) => spriteRenderer.color = color;

		public void Release() => gameObject.SetActive(false);
	}
}
