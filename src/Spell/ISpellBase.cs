using System;
using Indicators;
using UnityEngine;

namespace Spell
{
	/// <summary>
	/// A spell cast from a spell card: it aims with the indicator and acts on the point it is cast at.
	/// </summary>
	public interface ISpellBase
	{
		static ISpellBase GetSpell(string id) => id switch
		{
			"spell_speed" => new SpeedSpell(),
			_ => throw new ArgumentException($"No spell for the card {id}"),
		};

		void UseIndicator(Indicator indicator);
		void StartCast();
		void FinishCast(Vector2 point);
	}
}
