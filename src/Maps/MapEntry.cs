/*
 * On click, hides the map screen and asks TDGame to load the map whose id is set in the inspector;
 * ScreenMap.Main must exist by then.
 */
using Cores;
using UnityEngine;
using UnityEngine.UI;

namespace Maps
{
	public class MapEntry : MonoBehaviour
	{
		[SerializeField] private Button button;
		[SerializeField] private int id;
		private void Awake()
		{
			button.onClick.AddListener(LoadMap);
		}

		private void LoadMap()
		{
			ScreenMap.Main.gameObject.SetActive(false);
			TDGame.LoadMap(id);
		}
	}
}
