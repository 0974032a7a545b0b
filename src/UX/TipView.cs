using TMPro;
using UnityEngine;

namespace UX
{
	public enum TipContext { Unknown, ChoosePlaceToSummon, ChooseHeroToFollow, ChoosePlaceToBuild, ChoosePlaceToMove }

	/// <summary>
	/// Kinds of error tip; nothing reads it yet.
	/// </summary>
	public enum ErrorContext { None }

	/// <summary>
	/// One line of help for what the player is doing.
	/// </summary>
	public class TipView : MonoBehaviour
	{
		[SerializeField] TMP_Text text;

		public void Show(TipContext context)
		{
			text.SetText(context switch
			{
				TipContext.ChoosePlaceToSummon => "Choose a place to summon",
				TipContext.ChooseHeroToFollow => "Choose a hero to follow",
				TipContext.ChoosePlaceToBuild => "Choose a place to build",
				TipContext.ChoosePlaceToMove => "Choose a place to move to",
				_ => "Choose a target",
			});
			gameObject.SetActive(true);
		}

		public void Hide() => gameObject.SetActive(false);
	}
}
