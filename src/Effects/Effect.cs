/*
 * Base class for timed effects on an entity: hooks for add, stack and removal, and a duration.
 * CanAdd accepts every entity unless a subclass overrides it.
 */
using Entities;

namespace Effects
{
	public abstract class Effect
	{
		public const float Infinity = 0f;
		public float duration;
		
		public virtual bool CanAdd(Entity self) => true;
		public virtual void OnAdd(Entity self) { }
		public virtual void OnStack(Entity self) { }
		public virtual void OnRemove(Entity self) { }
	}
}
