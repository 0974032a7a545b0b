/*
 * Tracks the selected entity and the selected card, and reacts to mouse clicks on both each frame.
 * Setting SelectedEntity moves the selection marker, the range rings and the action panel, and
 * subscribes to the new entity's death so it is dropped when it dies. HandleCardSelection drops
 * the card selection on clicks outside registered focus UI. HandleEntitySelection drops the entity
 * selection on clicks on empty ground or non-action UI, and turns a right click into a move order.
 * EntityPlacer calls the range methods to show rings on its preview.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;

using Entities;
using Abilities;
using Cards;
using Indicators;
using UX;
using System;

namespace Cores
{
	public class SelectHandler : MonoBehaviour
	{
		public static SelectHandler Main;
		static Camera MainCamera;

		[SerializeField] Transform selectedSignal;
		[SerializeField] RangeIndicator attackRangeIndicator;
		[SerializeField] RangeIndicator attackMinRangeIndicator;

		public List<Transform> FocusUIs = new();

		/// <summary>
		/// Registers the root and every descendant found by a depth-first walk. A click whose top
		/// UI hit is one of these keeps the card selected.
		/// </summary>
		public void AddFocusUIs(Transform root)
		{
			IEnumerable<Transform> GetAllChild(Transform _t)
			{
				List<Transform> result = new();
				foreach (Transform child in _t)
				{
					result.Add(child);
					if (child.childCount > 0)
						result.AddRange(GetAllChild(child));
				}

				return result;
			}
			FocusUIs.Add(root);
			FocusUIs.AddRange(GetAllChild(root));
		}

		public void StopFocusUIs()
		{
			FocusUIs.Clear();
		}

		void Awake ()
		{
			Main = this;
			MainCamera = Camera.main;
		}

		Entity _selectedEntity;
		bool IsSelectingEntity;
		bool IsSelectingMovable;
		/// <summary>
		/// Set only inside UnSelect, so that a death can clear the selection even during an action.
		/// </summary>
		bool IsUnselectingDead;

		public Entity SelectedEntity
		{
			get => _selectedEntity;
			set
			{
				// Selection cannot change while a place, move or cast is running, unless the
				// selected entity dies.
				if (EntityPlacer.Main.InProgress && !IsUnselectingDead) return;

				// Reassigning the same entity returns early, so there is no double subscription to
				// OnDeath and no repeated tap sound.
				if (_selectedEntity == value) return;

				if (_selectedEntity != null)
				{
					// The old entity is unsubscribed before switching, so its later death cannot
					// clear a newer selection.
					_selectedEntity.OnDeath -= UnSelect;
					HideAttackRange();
					EntityActions.Main.Hide();
					HideSignal();
				}

				_selectedEntity = value;
				IsSelectingEntity = _selectedEntity != null;
				// Only heroes and minions count as movable, which enables right-click move orders.
				IsSelectingMovable = _selectedEntity && _selectedEntity.type is EntityType.Hero or EntityType.Minion;

				if (IsSelectingEntity)
				{
					_selectedEntity.OnDeath += UnSelect;
					ShowAttackRange(_selectedEntity);
					EntityActions.Main.Show();
					AudioManager.Main.PlayTap();
					ShowSignal();
				}
				else
				{
					HideSignal();
				}
			}
		}

		void UnSelect(Entity entity)
		{
			IsUnselectingDead = true;
			SelectedEntity = null;
			IsUnselectingDead = false;
		}

		public void ShowAttackRange(Entity entity)
		{
			if (entity.Attackable)
			{
				// attackRange.y is used as the outer radius. The inner ring uses x and is shown
				// only when UseAttackMinRange is set.
				attackRangeIndicator.Show(entity.attackRange.y, entity.transform);
				if (entity.UseAttackMinRange)
					attackMinRangeIndicator.Show(entity.attackRange.x, entity.transform);
			}
			else if (entity.type == EntityType.Trap)
			{
				// Traps cannot attack, so their seek radius is shown instead.
				attackRangeIndicator.Show(entity.SeekRadius, entity.transform);
			}
		}

		/// <summary>
		/// Uses card config data instead of a live entity, for previews. Here the inner ring is
		/// shown whenever atkRange.x is above zero.
		/// </summary>
		public void ShowAttackRange (string id, Transform attach, Vector2 offset)
		{
			CardConfig _cfg = Cards.CardsConfig.GetCard(id);

			if (_cfg is ICanAttack)
			{
				attackRangeIndicator.Show(_cfg.atkRange.y, attach, offset);
				if (_cfg.atkRange.x > 0)
					attackMinRangeIndicator.Show(_cfg.atkRange.x, attach, offset);
			}
			else if (_cfg is Config_TrapCard)
			{
				attackRangeIndicator.Show(_cfg.seekRange, attach, offset);
			}
		}

		public void HideAttackRange () { attackRangeIndicator.Hide(); attackMinRangeIndicator.Hide(); }


		void ShowSignal()
		{
			selectedSignal.gameObject.SetActive(true);
			selectedSignal.SetParent(SelectedEntity.transform);
			selectedSignal.localPosition = SelectedEntity.shadow.localPosition;
			// The marker sits on the entity's shadow and is 0.1 larger on x and y. A shadow scale
			// of (1,0.5) gives (1.1,0.6).
			selectedSignal.localScale    = SelectedEntity.shadow.localScale + new Vector3(.1f, .1f);
		}

		void HideSignal()
		{
			selectedSignal.gameObject.SetActive(false);
			// Re-parents the marker back under this handler, so it no longer follows the old
			// entity.
			selectedSignal.transform.SetParent(transform);
		}

		bool ClickedUI => EventSystem.current.IsPointerOverGameObject();


		void Update ()
		{
			HandleCardSelection();
			HandleEntitySelection();
		}

		void HandleCardSelection ()
		{
			bool _tryingClickCard = Input.GetMouseButtonUp(0);
			bool _tryingSetBack   = Input.GetMouseButtonDown(1);

			// Only a left release or a right press is considered, and only while the card panel
			// has a selection.
			if (!_tryingClickCard && !_tryingSetBack) return;

			if (!CardPanel.Main.IsSelecting) return;


			if (!ClickedUI)
			{
				CardPanel.Main.UnSelect();
				return;
			}


			List<RaycastResult> raycastResults = new List<RaycastResult>();

			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = Input.mousePosition;
			EventSystem.current.RaycastAll(eventData, raycastResults);


			// Only the topmost UI hit is compared. Any UI outside the registered list deselects
			// the card.
			if (raycastResults.Any())
			{
				var _transform = raycastResults.First().gameObject.transform;

				if (FocusUIs.Contains(_transform)) return;

				CardPanel.Main.UnSelect();
			}
		}

		void HandleEntitySelection ()
		{
			if (!IsSelectingEntity) return;

			if (ClickedUI)
			{
				// Over UI, any press or release of either button drops the selection unless the
				// topmost hit belongs to the action panel. Pointer movement without a click is
				// ignored.
				bool _clicked = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1);

				if (_clicked)
				{
					List<RaycastResult> raycastResults = new List<RaycastResult>();

					PointerEventData eventData = new PointerEventData(EventSystem.current);
					eventData.position = Input.mousePosition;
					EventSystem.current.RaycastAll(eventData, raycastResults);


					if (raycastResults.Any())
					{
						var _transform = raycastResults.First().gameObject.transform;

						if (EntityActions.Main.FocusUIs.Contains(_transform)) return;
					}

					SelectedEntity = null;
					return;
				}
				else return;
			}


			if (Input.GetMouseButtonUp(0))
			{
				var _mousePos  = (Vector2) MainCamera.ScreenToWorldPoint(Input.mousePosition);
				// A zero-direction ray checks only the point under the pointer. Releasing on any
				// 2D collider keeps the selection, while empty ground clears it.
				var _collision = Physics2D.Raycast(_mousePos, Vector2.zero).collider;

				if (_collision) return;

				SelectedEntity = null;
			}
			else if (IsSelectingMovable && Input.GetMouseButtonDown(1))
			{
				// Right clicks on a hovered monster are skipped. Anywhere else, a hero or minion
				// is ordered to move to the pointer.
				if (!Entity.HoveringEntity || Entity.HoveringEntity.type != EntityType.Monster)
				{
					var _mousePos = (Vector2) MainCamera.ScreenToWorldPoint(Input.mousePosition);
					SelectedEntity.Request_MoveTo(_mousePos);
				}
			}
		}
	}
}
