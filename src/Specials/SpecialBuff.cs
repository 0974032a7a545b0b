using Cores;
using Effects;

namespace Specials
{
	/// <summary>
	/// A special building's team effect: the allies have it by night.
	/// </summary>
	public class SpecialBuff
	{
		readonly Effect effect;

		public SpecialBuff(Effect effect) => this.effect = effect;

		public void OnEnterNight() => TDGame.Battle.AddGeneralEffect(effect);
		public void OnExitNight() => TDGame.Battle.RemoveGeneralEffect(effect);
	}
}
