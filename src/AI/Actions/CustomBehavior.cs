using BehaviorDesigner.Runtime.Tasks;
using Entities;

namespace AI.Actions
{
	/// <summary>
	/// A unit's own behaviour. Its unit starts it when ShouldEnter holds and does nothing else while
	/// it runs.
	/// </summary>
	public abstract class CustomBehavior : Action
	{
		public Entity Self { get; set; }

		public abstract bool ShouldEnter();

		/// <summary>
		/// Lets callers test a behaviour as they test a Unity object.
		/// </summary>
		public static implicit operator bool(CustomBehavior behavior) => behavior != null;
	}
}
