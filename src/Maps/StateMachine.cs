/*
 * Plain data shared by an entity's AI. It holds requested moves and targets, the found enemy,
 * commander, main tower, the single attack target, and alive and stun state. Each group pairs
 * values with Action callbacks that other code assigns and invokes; this class calls none of them.
 */
using System;
using Entities;
using UnityEngine;

namespace Maps
{
	public class StateMachine
	{
		#region 请求 需自己实现

		public Vector2 RequestedPoint;
		public Action Request_MoveToPoint;

		public Entity RequestedTarget;
		public Action Request_MoveToTarget;

		public Action RequestedTarget_OnDie;

		#endregion
		
		#region 我找到的敌人

		public Entity FindingTarget;
		/// <summary>
		/// Have flags are stored apart from the references and nothing here keeps them in sync, so
		/// code that sets a reference must also set its flag.
		/// </summary>
		public bool HaveFindingTarget;

		/// <summary>通知检测进入</summary>
		public Action FindingDetector_OnEnter;
		
		/// <summary>通知检测离开</summary>
		public Action FindingDetector_OnExit;
		
		/// <summary>通知敌人死亡，可能调用多次</summary>
		public Action FindingTarget_OnDie;
		
		#endregion
		
		#region 指挥塔
		
		public Entity Commander;
		public bool HaveCommander;
		public bool IsTooFarCommander;
		public Action Commander_OnTooFar;
		public Action Commander_OnDie;
		
		#endregion
		
		#region 主塔

		public Entity MainTower;
		public bool HaveMainTower;
		
		#endregion
		
		#region 我攻击到的敌人 一次只能有一个

		public Entity AttackTarget;
		public bool HaveAttackTarget;
		public bool IsAttackCooldown;
		public Action AttackDetector_OnEnter;
		public Action AttackDetector_OnExit;
		public Action AttackTarget_OnDie;
		public Action AttackCooldown_Completed;

		#endregion
		
		#region 状态 需自己实现

		public bool IsAlive;
		public Action OnDie;
		
		public bool IsStunned;
		public Action OnStun;

		#endregion
	}
}
