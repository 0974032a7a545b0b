using Cores;
using Cysharp.Threading.Tasks;
using Maps;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Screens.Gameplay
{
	/// <summary>
	/// Battle screen: gold, heroes over their cap, next day's gold and the time of day; restarting
	/// the level and leaving it for the map screen.
	/// </summary>
	public class ScreenBattle : MonoBehaviour
	{
		public static ScreenBattle Main;

		[SerializeField] TMP_Text goldTxt, heroesTxt, goldNextDayTxt, dayTimeTxt;
		[SerializeField] Button restartBtn, leaveBtn;

		void Awake()
		{
			Main = this;
			restartBtn.onClick.AddListener(() => TDGame.ReloadMap().Forget());
			leaveBtn.onClick.AddListener(Leave);
		}

		void Leave()
		{
			TDGame.UnloadMap().Forget();
			ScreenMap.Main.gameObject.SetActive(true);
		}

		public void UpdateGold() => goldTxt.SetText($"{TDGame.Battle.Gold}");
		public void UpdateHeroCount() => heroesTxt.SetText($"{TDGame.Battle.Heroes.Count}/{TDGame.Battle.MaxHeroesAmount}");
		public void UpdateCurrenciesNextDayTxt() => goldNextDayTxt.SetText($"+{TDGame.Battle.GoldNextDay}");
		public void OnDay() => dayTimeTxt.SetText("Day");
		public void OnNight() => dayTimeTxt.SetText("Night");
	}
}
