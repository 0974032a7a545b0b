using System.Linq;
using Cards;
using Cores;
using Effects;
using Indicators;
using UnityEngine;

namespace Spell
{
	/// <summary>
	/// spell_speed: the allies within its radius of the point move faster for its duration.
	/// </summary>
	public class SpeedSpell : ISpellBase
	{
		readonly CardConfig config = CardsConfig.GetCard("spell_speed");

		float Radius => config.CustomValue("radius");

		public void UseIndicator(Indicator indicator) => indicator.UsePoint(Radius);

		public void StartCast() { }

		public void FinishCast(Vector2 point)
		{
			var effect = new Effect_MoveSpeed { duration = config.CustomValue("duration") };
			foreach (var ally in TDGame.Battle.Allies.Where(a => Vector2.Distance(a.transform.position, point) <= Radius).ToList())
				ally.AddEffect(effect);
		}
	}
}
