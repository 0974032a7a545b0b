using System.Collections.Generic;
using Cores;
using UnityEngine;
using UnityEngine.UI;

namespace Abilities
{
	/// <summary>
	/// Action panel of the selected unit. Clicks on its FocusUIs keep the selection.
	/// </summary>
	public class EntityActions : MonoBehaviour
	{
		public static EntityActions Main;

		[SerializeField] GameObject panel;
		[SerializeField] Button moveBtn;

		public List<Transform> FocusUIs { get; } = new();

		void Awake()
		{
			Main = this;
			moveBtn.onClick.AddListener(Move);
			AddFocusUIs(panel.transform);
		}

		void AddFocusUIs(Transform root)
		{
			FocusUIs.Add(root);
			foreach (Transform child in root)
				AddFocusUIs(child);
		}

		public void Show()
		{
			panel.SetActive(true);
			Refresh();
		}

		public void Hide() => panel.SetActive(false);

		/// <summary>
		/// Units can be moved by day only.
		/// </summary>
		public void Refresh() => moveBtn.interactable = TDGame.Battle.IsDay;

		void Move() => EntityPlacer.Main.StartMove(SelectHandler.Main.SelectedEntity);
	}
}
