/*
 * Boosts move and attack speed with flat values read from the "special_speed" card. It also adds
 * an attack-speed bonus that grows with lost health. OnAdd attaches the modifiers, then subscribes
 * to health changes and recalculates straight away. OnRemove detaches them in the same
 * Movable/Attackable branches.
 */
using System.Collections.Generic;
using Cards;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Effects
{
	public class Effect_SpecialSpeed : Effect
	{
		private readonly StatModifier MoveSpeedModifier;
		private readonly StatModifier AttackSpeedModifier;
		private readonly float HealthLossRate;
		private readonly float AttackSpeedBase;
		/// <summary>
		/// Holds one health-based modifier per entity, so a single effect object can serve several
		/// entities whose health differs.
		/// </summary>
		private readonly Dictionary<Entity, StatModifier> AttackSpeedModifiers = new Dictionary<Entity, StatModifier>();
		/// <summary>
		/// Reads all tuning values from card config once, at construction, and never expires by
		/// time.
		/// </summary>
		public Effect_SpecialSpeed()
		{
			duration = Infinity;
			CardConfig config = CardsConfig.GetCard("special_speed");
			float moveSpeed = config.CustomValue("move_speed");
			MoveSpeedModifier = new StatModifier(moveSpeed, StatModType.PercentAdd);
			float attackSpeed = config.CustomValue("attack_speed");
			AttackSpeedModifier = new StatModifier(attackSpeed, StatModType.PercentAdd);
			HealthLossRate = config.CustomValue("health_loss_rate");
			AttackSpeedBase = config.CustomValue("attack_speed_by_hp");
		}

		public override void OnAdd(Entity self)
		{
			if (self.Movable)
			{
				self.AddModify_MoveSpeed(MoveSpeedModifier);
			}


			if (self.Attackable)
			{
				self.AddModify_AttackSpeed(AttackSpeedModifier);
				StatModifier modifier = new StatModifier(0f, StatModType.PercentAdd);
				// Dictionary.Add throws if this entity is already present, so OnAdd must not run
				// twice for one entity without an OnRemove between.
				AttackSpeedModifiers.Add(self, modifier);
				self.AddModify_AttackSpeed(modifier);
				
				// Removing before adding keeps exactly one subscription even if OnAdd runs again
				// after a removal.
				self.OnHealthChanged -= CalculateAttackSpeed;
				self.OnHealthChanged += CalculateAttackSpeed;
				// Runs once now so the bonus matches current health before any health change
				// arrives.
				CalculateAttackSpeed(self);
			}
		}

		public override void OnRemove(Entity self)
		{
			if (self.Movable)
			{
				self.RemoveModify_MoveSpeed(MoveSpeedModifier);
			}


			if (self.Attackable)
			{
				self.RemoveModify_AttackSpeed(AttackSpeedModifier);
				self.OnHealthChanged -= CalculateAttackSpeed;
				StatModifier modifier = AttackSpeedModifiers[self];
				AttackSpeedModifiers.Remove(self);
				self.RemoveModify_AttackSpeed(modifier);
			}
		}

		private void CalculateAttackSpeed(Entity self)
		{
			if (!self.Attackable) return;
			// Example: HealthLostPercent 0.3, HealthLossRate 0.1 and AttackSpeedBase 0.05 give
			// (0.3 / 0.1) * 0.05 = 0.15 added attack speed.
			AttackSpeedModifiers[self].Value = (self.HealthLostPercent / HealthLossRate) * AttackSpeedBase;
			// The modifier is edited in place rather than re-added, so the entity is told
			// afterwards to refresh its attack speed.
			self.AttackSpeed_SetDirty();
		}
	}
}
