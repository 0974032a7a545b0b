namespace Entities
{
	public enum EntityType { MainTower, Hero, Minion, Tower, Special, Trap, Spell, Monster }
	public enum EntityTeam { Ally, Enemy }
	public enum AgentType { Static, Ground }
	public enum AttackType { None, Melee, Ranged }
	/// <summary>Inspector value of attacking configs; nothing reads it at run time.</summary>
	public enum AttackableFilter { All }

	/// <summary>Card configs of units that can be hit.</summary>
	public interface IHaveHP { }
	/// <summary>Card configs of units that walk.</summary>
	public interface IMovable { }
	/// <summary>Card configs of units that attack.</summary>
	public interface ICanAttack { }
	/// <summary>Card configs of units that look for targets within their seek range.</summary>
	public interface ICanFindTarget { }
	/// <summary>Card configs that are never bought.</summary>
	public interface INoCost { }
}
