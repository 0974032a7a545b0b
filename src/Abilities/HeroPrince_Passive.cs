namespace Abilities
{
	/// <summary>
	/// The prince hero's passive. Its stacks are shared by the battle and start again with each one.
	/// </summary>
	public class HeroPrince_Passive
	{
		public static int Stack { get; private set; }

		public static void ResetStack() => Stack = 0;
	}
}
