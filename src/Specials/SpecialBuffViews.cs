using System.Linq;
using Cores;
using TMPro;
using UnityEngine;

namespace Specials
{
	/// <summary>
	/// Lists the special buildings standing in the battle, one a line; nothing once the battle is over.
	/// </summary>
	public class SpecialBuffViews : MonoBehaviour
	{
		public static SpecialBuffViews Main;

		[SerializeField] TMP_Text list;

		void Awake() => Main = this;

		public void Reload() => list.SetText(TDGame.InBattle ? string.Join("\n", TDGame.Battle.Specials.Select(special => special.ID)) : "");
	}
}
