/*
 * Runs the player's place, move and cast interactions, one at a time, for the shared instance in
 * Main. StartPlace, StartMove or a StartCast overload stores its target and sets InMode and
 * InProgress. From then on, Update moves the preview or cast indicator to the pointer each frame
 * and decides whether the action may finish. A left release on a valid spot runs FinishProgress,
 * which spawns, teleports or casts. A right click, or a left press over UI, runs CancelProgress
 * instead. Both paths hide the visuals and end with ClearData, so the next action starts empty.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

using Entities;
using Cards;
using Spell;
using UX;
using Indicators;
using Cysharp.Threading.Tasks;

namespace Cores
{
	public class EntityPlacer : MonoBehaviour
	{
		/// <summary>
		/// Where a moved entity is parked while its previews stand in for it.
		/// </summary>
		static readonly Vector2 OffMapPosition = new (1000,1000);
		public enum Mode
		{
			Place,
			Move,
			CastSkill
		}

		public static EntityPlacer Main;
		public Indicator indicator;

		[SerializeField] GameObject gird;
		[SerializeField] EntityPreview preview, previewOld;
		[SerializeField] Color safeColor, unSafeColor, oldColor;

		public bool InProgress { get; private set; }
		public Mode InMode { get; private set; }

		public Card CardToPlace { get; private set; } = null;

		public Entity EntityToMove { get; private set; } = null;
		Vector3 CancelMovePosition { get; set; }

		public ISpellBase SpellToCast { get; private set; } = null;
		public Card CardToCast { get; private set; } = null;

		/// <summary>
		/// Other classes reach this component through Main, so only the last instance to wake is
		/// used.
		/// </summary>
		void Awake () => Main = this;

		bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

		void Update ()
		{
			if (!InProgress) return;

			// Cancelling is checked before the finish check, so a left press over UI ends the
			// action before it can complete.
			if (Input.GetMouseButtonDown(1) || (ClickedUI && Input.GetMouseButton(0)))
			{
				CancelProgress();
				return;
			}

			bool _canFinish = false;
			switch (InMode)
			{
				case Mode.Place:
				case Mode.Move:
					var _mp = (Vector2) TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
					preview.            transform.position = _mp;
					// Placing or moving is allowed only when the pointer is off the UI and the
					// preview overlaps nothing. The color updates every frame to show this.
					_canFinish         = !UIManager.IsOverUI && !preview.AnyCollision;
					preview.SetColor(_canFinish ? safeColor : unSafeColor);
					break;
				case Mode.CastSkill:
					var _position = (Vector2) TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition);
					indicator.SetPosition(_position);
					_canFinish = !UIManager.IsOverUI;
					break;
			}

			// Finishing needs the left button released on this exact frame while the spot is
			// valid. Holding the button or releasing on a blocked spot does nothing.
			if (!Input.GetMouseButtonUp(0) || !_canFinish) return;
			FinishProgress();
		}

		public void StartPlace (Card card)
		{
			CardToPlace = card;
			// The callback shows the card's range ring on the preview, shifted by the negated
			// preview offset.
			preview.PreviewFor(card.id, null, () => SelectHandler.Main.ShowAttackRange(card.id, preview.transform, -preview.Offset));
			gird.SetActive(true);

			switch (card.type)
			{
				case EntityType.Hero:    UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToSummon); break;
				case EntityType.Minion:  UIManager.Main.tipView.Show(UX.TipContext.ChooseHeroToFollow); break;
				case EntityType.Tower:   UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild); break;
				case EntityType.Special: UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToBuild); break;
				case EntityType.Trap:    UIManager.Main.tipView.Show(UX.TipContext.Unknown);             break;
				case EntityType.Spell:   UIManager.Main.tipView.Show(UX.TipContext.Unknown);             break;
				default:                 UIManager.Main.tipView.Show(UX.TipContext.Unknown);             break;
			}

			InMode = Mode.Place;
			InProgress = true;
		}

		/// <summary>
		/// Records the start position so that CancelProgress can put the entity back. previewOld
		/// marks that old spot in oldColor, and the entity itself is teleported to OffMapPosition
		/// until the action ends.
		/// </summary>
		public void StartMove (Entity entity)
		{
			EntityToMove = entity;
			CancelMovePosition = entity.transform.position;
			preview.PreviewFor(EntityToMove.ID, null, () => SelectHandler.Main.ShowAttackRange(EntityToMove.ID, preview.transform, -preview.Offset));

			previewOld.PreviewFor(EntityToMove.ID, CancelMovePosition);
			previewOld.SetColor(oldColor);

			EntityToMove.Teleport(OffMapPosition);
			UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

			InMode = Mode.Move;
			InProgress = true;
		}

		public void StartCast(Card cardToCast)
		{
			StartCast(ISpellBase.GetSpell(cardToCast.id), cardToCast);
		}

		public void StartCast (ISpellBase spell, Entity owner)
		{
			SpellToCast = spell;
			SpellToCast.UseIndicator(indicator);
			indicator.Show();
			SpellToCast.StartCast();

			UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

			InMode = Mode.CastSkill;
			InProgress = true;
		}
		
		public void StartCast (ISpellBase spell, Card cardToCast = null)
		{
			SpellToCast = spell;
			CardToCast = cardToCast;
			SpellToCast.UseIndicator(indicator);
			indicator.Show();
			SpellToCast.StartCast();

			UIManager.Main.tipView.Show(UX.TipContext.ChoosePlaceToMove);

			InMode = Mode.CastSkill;
			InProgress = true;
		}

		/// <summary>
		/// InProgress is cleared first, so Update cannot call this again while the spawn below is
		/// awaited. It also lets SelectHandler accept the new selection in Move mode, since its
		/// setter ignores changes while an action is in progress. ClearData runs only after the
		/// await, because CardToPlace is still read afterwards.
		/// </summary>
		async void FinishProgress ()
		{
			InProgress = false;
			AudioManager.Main.PlayPlace();
			UIManager.Main.tipView.Hide();
			ReleasePreviews();

			switch (InMode)
			{
				case Mode.Place:
					// Only monster cards pass true, which the spawner stores as IsSummoned.
					if (CardToPlace.type == EntityType.Monster)
						await SpawnSystem.Main.Spawn(CardToPlace.id, CardToPlace.type, CurrentPosition, true);
					else
						await SpawnSystem.Main.Spawn(CardToPlace.id, CardToPlace.type, CurrentPosition);
					
					CardPanel.Main.OnPlace(CardToPlace);
					CardToPlace.StartCharge();
					break;
				case Mode.Move:
					EntityToMove.Teleport(CurrentPosition);
					SelectHandler.Main.SelectedEntity = EntityToMove;
					break;
				case Mode.CastSkill:
					if (CardToCast != null)
						CardPanel.Main.OnPlace(CardToCast);
					// The spell receives the point chosen by the indicator, and the indicator is
					// hidden only afterwards.
					SpellToCast.FinishCast(indicator.Result.point);

					ReleaseCastIndicator();
					break;
			}


			ClearData();
		}

		/// <summary>
		/// The entity lands at the pointer minus the preview offset. For example, a pointer at
		/// (5,3) with offset (0,0.5) gives (5,2.5).
		/// </summary>
		Vector2 CurrentPosition => (Vector2) TDGame.MainCamera.ScreenToWorldPoint(Input.mousePosition) - preview.Offset;

		void CancelProgress ()
		{
			InProgress = false;
			UIManager.Main.tipView.Hide();
			ReleasePreviews();
			ReleaseCastIndicator();

			// Only a move has something to restore. Place and cast leave EntityToMove null, so
			// this is skipped.
			if (EntityToMove) EntityToMove.Teleport(CancelMovePosition);
			ClearData();
		}

		void ReleasePreviews ()
		{
			preview.Release();
			previewOld.Release();
			SelectHandler.Main.HideAttackRange();
			gird.SetActive(false);
		}

		void ReleaseCastIndicator()
		{
			indicator.Hide();
		}

		void ClearData ()
		{
			CardToPlace = null;
			EntityToMove = null;
			SpellToCast = null;
			CardToCast = null;
		}
	}
}
