/*
 * Spawns entities from Addressables and runs a day's monster waves. StartSpawn counts the day's
 * monsters for the battle and then starts every wave without waiting for it. Each wave waits for
 * its time, then spawns its groups one monster at a time at points generated in the group's
 * region. Spawn is also used by EntityPlacer for cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using Spawns;
using Random = UnityEngine.Random;
using UniTask = Cysharp.Threading.Tasks.UniTask;

namespace Cores
{
	public class SpawnSystem : MonoBehaviour
	{
		public static SpawnSystem Main;

		void Awake () => Main = this;


		public void StartSpawn (int day)
		{
			// Days are 1-based here too. The counters are reset before adding up every unit's
			// amount; for example, groups of 2+1 and 3 give 6.
			DayConfig _cfg = TDGame.Battle.Config.days[day - 1];
			TDGame.Battle.TotalMonstersThisTurn = 0;
			TDGame.Battle.TotalKilledMonstersThisTurn = 0;
			foreach (var _wave in _cfg.waves)
			{
				foreach (var _group in _wave.groups)
				{
					foreach (var _unit in _group.monsters)
					{
						TDGame.Battle.TotalMonstersThisTurn += _unit.amount;
					}
				}
			}
			
			foreach (var _wave in _cfg.waves)
				SpawnWave(_wave).Forget();
		}

		public async UniTask SpawnWave (SpawnWave wave)
		{
			await BattleTask.Delay(wave.time);

			foreach (SpawnGroup _group in wave.groups)
			{
				// One point is generated per monster in the group. _pointIndex walks through them,
				// so each monster gets its own point.
				int        _sum     = _group.monsters.Sum(monsters => monsters.amount);
				List<Vector2> _points  = SpawnRegion.Regions[_group.region].GenPoints(_sum);
				int        _pointIndex = 0;

				foreach (SpawnUnit _monster in _group.monsters)
				{
					for (int i = 0; i < _monster.amount; i++)
					{
						// Spawns are spaced 0.15–0.35 s apart but not awaited, so instantiation
						// can overlap the next delay.
						await BattleTask.Delay(Random.Range(0.15f, 0.35f));
						Spawn(_monster.id, EntityType.Monster, _points[_pointIndex]).Forget();
						_pointIndex++;
					}
				}
			}
		}

		public async UniTask<Entity> Spawn (string id, EntityType type, Vector2 destination, bool isSummoned = false)
		{
			GameObject _go = await Addressables.InstantiateAsync(id, LevelContainer.Entities, false);

			Entity _entity = _go.GetComponent<Entity>();
			_entity.name = $"{_entity.ID} ({_entity.GetInstanceID()})";

			_entity.IsSummoned = isSummoned;

			if (type == EntityType.Minion || type == EntityType.Hero)
			{
				Vector2 _center = TDGame.Battle.MainTower.transform.position;
				// Heroes and minions appear 2–3.5 units from the main tower toward the destination
				// and then walk there. With the tower at (0,0), destination (10,0) and a roll of
				// 3, they appear at (3,0).
				Vector2 _doorPoint = _center + (destination - _center).normalized * Random.Range(2f, 3.5f);
				// The agent is turned off during each teleport and turned back on after it.
				_entity.DisableAgent();
				_entity.Teleport(_doorPoint);
				_entity.EnableAgent();
				await BattleTask.DelayRandom(.15f, .25f);
				_entity.Request_MoveTo(destination);
			}
			else
			{
				_entity.DisableAgent();
				_entity.Teleport(destination);
				_entity.EnableAgent();
			}

			return _entity;
		}
	}
}
