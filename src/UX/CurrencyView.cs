/*
 * Writes an integer amount, in plain digits, to its text label.
 */
using TMPro;
using UnityEngine;

namespace UX
{
	public class CurrencyView : MonoBehaviour
	{
		[SerializeField] TMP_Text amountTxt;

		public void Set(int amount) => amountTxt.SetText($"{amount}");
	}
}
