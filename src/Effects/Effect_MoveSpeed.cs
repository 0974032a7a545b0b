/*
 * Raises an entity's move speed by a PercentAdd modifier of 0.5 on add and removes that same
 * modifier on remove.
 */
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Effects
{
	public class Effect_MoveSpeed : Effect
	{
		/// <summary>
		/// One modifier instance per effect object, so OnRemove hands the entity the exact object
		/// that OnAdd added.
		/// </summary>
		private readonly StatModifier modifier = new StatModifier(0.5f, StatModType.PercentAdd);
		public override void OnAdd(Entity self)
		{
			self.AddModify_MoveSpeed(modifier);
		}

		public override void OnRemove(Entity self)
		{
			self.RemoveModify_MoveSpeed(modifier);
		}
	}
}
