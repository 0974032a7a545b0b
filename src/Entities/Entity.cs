using System;
using System.Collections.Generic;
using System.Linq;
using AI.Actions;
using Animancer;
using BehaviorDesigner.Runtime.Tasks;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Effects;
using Kryz.CharacterStats;
using Maps;
using Specials;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Entities
{
	/// <summary>
	/// A unit on the field. Its card id picks its config. It joins the battle on Start and leaves it
	/// once, when it dies; being destroyed any other way (unloading the map) does not touch the battle.
	/// </summary>
	public class Entity : MonoBehaviour
	{
		public static Entity HoveringEntity;

		public string ID;
		public EntityType type;
		public EntityTeam Team;
		public Transform shadow;
		[SerializeField] List<CustomBehavior> behaviors;

		public CardConfig Config => CardsConfig.GetCard(ID);
		public bool IsSummoned { get; set; }
		public SpecialBuff specialBuff;

		public event Action<Entity> OnDeath;
		public event Action<Entity> OnHealthChanged;

		public CharacterStat MoveSpeed { get; private set; }
		public CharacterStat AttackSpeed { get; private set; }
		public Vector2 attackRange;
		public float SeekRadius { get; private set; }

		public bool Movable => Config is IMovable;
		public bool Attackable => Config is ICanAttack;
		public bool UseAttackMinRange => attackRange.x > 0;
		public Vector2 FootPosition => shadow.position;
		/// <summary>
		/// 0 at full health, 100 at none.
		/// </summary>
		public float HealthLostPercent => 100f * (1 - health / Config.hp);

		NavMeshAgent agent;
		AnimancerComponent animancer;
		float health, shield, lastAttackTime = float.NegativeInfinity;
		readonly StateMachine state = new() { IsAlive = true };
		readonly List<Effects.Effect> effects = new();
		CustomBehavior runningBehavior;

		void Awake()
		{
			agent = GetComponent<NavMeshAgent>();
			animancer = GetComponent<AnimancerComponent>();
			health = Config.hp;
			MoveSpeed = new CharacterStat(Config.moveSpeed);
			AttackSpeed = new CharacterStat(1);
			SyncSpeedToAgent();
			SyncAttackDetector();
			SyncFindingDetector();
			foreach (var behavior in behaviors)
			{
				behavior.Self = this;
				behavior.OnAwake();
			}
		}

		/// <summary>
		/// The battle exists by now, even for the main tower that comes with the map.
		/// </summary>
		void Start() => TDGame.Battle.AddEntity(this);

		void Update()
		{
			if (!state.IsAlive || UpdateBehavior() || !TDGame.InBattle || !Attackable) return;
			Fight();
		}

		/// <summary>
		/// Attacks the nearest foe in range once the cooldown has run. With none in range, a unit that
		/// moves and seeks walks to the nearest foe it sees, and a monster walks to the main tower.
		/// </summary>
		void Fight()
		{
			var foes = Team == EntityTeam.Ally ? TDGame.Battle.Enemies : TDGame.Battle.Allies;
			state.AttackTarget = Nearest(foes, attackRange.x, attackRange.y);
			state.HaveAttackTarget = state.AttackTarget;
			state.IsAttackCooldown = Time.time - lastAttackTime < Config.atkCooldown / AttackSpeed.Value;
			if (state.HaveAttackTarget)
			{
				if (agent) agent.ResetPath();
				Look(state.AttackTarget.transform.position);
				if (state.IsAttackCooldown) return;
				lastAttackTime = Time.time;
				state.AttackTarget.TakeDamage(Random.Range(Config.atkDamage.x, Config.atkDamage.y));
				return;
			}
			if (!Movable) return;
			if (Config is ICanFindTarget)
			{
				state.FindingTarget = Nearest(foes, 0, SeekRadius);
				state.HaveFindingTarget = state.FindingTarget;
				if (state.HaveFindingTarget)
				{
					Request_MoveTo(state.FindingTarget.transform.position);
					return;
				}
			}
			if (type != EntityType.Monster) return;
			state.MainTower = TDGame.Battle.MainTower;
			state.HaveMainTower = state.MainTower;
			if (state.HaveMainTower) Request_MoveTo(state.MainTower.transform.position);
		}

		/// <summary>
		/// The nearest living foe that can be hit, not nearer than min and up to max away.
		/// </summary>
		Entity Nearest(List<Entity> foes, float min, float max) => foes
			.Where(foe => foe && foe.state.IsAlive && foe.Config is IHaveHP)
			.Select(foe => (foe, distance: Vector2.Distance(transform.position, foe.transform.position)))
			.Where(pair => pair.distance >= min && pair.distance <= max)
			.OrderBy(pair => pair.distance)
			.Select(pair => pair.foe)
			.FirstOrDefault();

		/// <summary>
		/// With none running, the first behaviour that should enter starts. The running one ends on
		/// any status but Running. Returns whether one ran this frame.
		/// </summary>
		bool UpdateBehavior()
		{
			if (runningBehavior == null)
			{
				runningBehavior = behaviors.FirstOrDefault(behavior => behavior.ShouldEnter());
				runningBehavior?.OnStart();
			}
			if (runningBehavior == null) return false;
			if (runningBehavior.OnUpdate() != TaskStatus.Running)
			{
				runningBehavior.OnEnd();
				runningBehavior = null;
			}
			return true;
		}

		#region ==========Config==============
		public void SyncSpeedToAgent()
		{
			MoveSpeed.BaseValue = Config.moveSpeed;
			if (agent) agent.speed = MoveSpeed.Value;
		}

		public void SyncAttackDetector() => attackRange = Config.atkRange;

		public void SyncFindingDetector() => SeekRadius = Config.seekRange;
		#endregion

		#region ==========Stats and effects==============
		public void AddModify_MoveSpeed(StatModifier modifier)
		{
			MoveSpeed.AddModifier(modifier);
			SyncSpeedToAgent();
		}

		public void RemoveModify_MoveSpeed(StatModifier modifier)
		{
			MoveSpeed.RemoveModifier(modifier);
			SyncSpeedToAgent();
		}

		public void AddModify_AttackSpeed(StatModifier modifier) => AttackSpeed.AddModifier(modifier);

		public void RemoveModify_AttackSpeed(StatModifier modifier) => AttackSpeed.RemoveModifier(modifier);

		public void AttackSpeed_SetDirty() => AttackSpeed.SetDirty();

		/// <summary>
		/// An effect the unit has already stacks. One with a duration is removed when it runs out.
		/// </summary>
		public void AddEffect(Effects.Effect effect)
		{
			if (!effect.CanAdd(this)) return;
			if (effects.Contains(effect))
			{
				effect.OnStack(this);
				return;
			}
			effects.Add(effect);
			effect.OnAdd(this);
			if (effect.duration > 0)
				RemoveEffectLater(effect).Forget();
		}

		async UniTask RemoveEffectLater(Effects.Effect effect)
		{
			await BattleTask.Delay(effect.duration);
			RemoveEffect(effect);
		}

		public void RemoveEffect(Effects.Effect effect)
		{
			if (effects.Remove(effect))
				effect.OnRemove(this);
		}
		#endregion

		#region ==========Health==============
		/// <summary>
		/// The shield takes damage first, then health.
		/// </summary>
		public void TakeDamage(float damage)
		{
			var absorbed = Mathf.Min(shield, damage);
			shield -= absorbed;
			health = Mathf.Max(0, health - (damage - absorbed));
			OnHealthChanged?.Invoke(this);
			if (health <= 0)
				OnStartDeath(true);
		}

		public void ClearShield() => shield = 0;

		/// <summary>
		/// Runs once, from a kill or from the end of the night. The running behaviour ends with its unit.
		/// </summary>
		public void OnStartDeath(bool isKilled)
		{
			if (!state.IsAlive) return;
			state.IsAlive = false;
			runningBehavior?.OnEnd();
			runningBehavior = null;
			OnDeath?.Invoke(this);
			TDGame.Battle.RemoveEntity(this);
			Destroy(gameObject);
		}
		#endregion

		#region ==========Moving==============
		public void DisableAgent()
		{
			if (agent) agent.enabled = false;
		}

		public void EnableAgent()
		{
			if (agent) agent.enabled = true;
		}

		public void Teleport(Vector2 position)
		{
			transform.position = position;
			if (agent) agent.ResetPath();
		}

		public void Request_MoveTo(Vector2 position)
		{
			if (agent) agent.SetDestination(position);
		}

		/// <summary>
		/// Faces the target by flipping.
		/// </summary>
		public void Look(Vector3 target)
		{
			var scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * (target.x < transform.position.x ? -1 : 1);
			transform.localScale = scale;
		}

		public void Play(ClipTransition clip) => animancer.Play(clip);
		#endregion

		#region ==========Pointer==============
		void OnMouseEnter() => HoveringEntity = this;

		void OnMouseExit()
		{
			if (HoveringEntity == this) HoveringEntity = null;
		}

		void OnMouseUpAsButton() => SelectHandler.Main.SelectedEntity = this;
		#endregion

		public void ActiveSpecialBuff()
		{
			if (ID == "special_speed")
				specialBuff = new SpecialBuff(new Effect_SpecialSpeed());
		}
	}
}
