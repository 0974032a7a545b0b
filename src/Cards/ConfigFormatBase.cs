/*
 * Card config data: a base class holds every stat field, and each card type has a subclass whose
 * marker interfaces (IHaveHP, IMovable, ICanAttack, ICanFindTarget, INoCost) decide which stat
 * groups apply. The Disable properties turn those interfaces into the conditions used by HideIf.
 * The constructor sets defaults only for the groups that apply. The Sync methods ask the running
 * battle to resync agents, attack ranges or finding ranges.
 */
using Attribute;
using Cores;
using Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

// Tips:
// 1. For CardConfig invisible values -> DisableXXX property

namespace Cards
{
    /// <summary>
    /// One named number with a note, read back through CardConfig.CustomValue.
    /// </summary>
    [Serializable]
    public class CustomData
    {
        public string key;
        public float value;
        public string note;
    }
    [Serializable]
    public class CardConfig
    {
        public string id;
        /// <summary>
        /// Cost and charge are disabled for the main_tower id and for every INoCost type.
        /// </summary>
        [HideIf(nameof(DisableCost))]
        public int cost;
        [HideIf(nameof(DisableCost))]
        public float charge;

        [HideIf(nameof(DisableHp))]
        public int hp;

        [HideIf(nameof(DisableAgent))]
        public AgentType agent = AgentType.Static;
        [HideIf(nameof(DisableAgent))]
        public float moveSpeed;

        /// <summary>
        /// Applies to attackers, and also to traps, which have no attack stats.
        /// </summary>
        [HideIf(nameof(DisableAttackFilter))]
        public AttackableFilter attackable;
        [HideIf(nameof(DisableAttack))]
        public AttackType atkType = AttackType.None;
        [HideIf(nameof(DisableAttack))]
        public Vector2 atkDamage;
        [HideIf(nameof(DisableAttack))]
        public float atkCooldown;
        [HideIf(nameof(DisableAttack))]
        public Vector2 atkRange;

        [HideIf(nameof(DisableFinding))]
        public float seekRange;

        public List<CustomData> customs = new List<CustomData>();

        // ---------------------

        bool DisableCost => id == "main_tower" || this is INoCost;
        bool DisableHp => this is not IHaveHP;
        bool DisableAgent => this is not IMovable;
        bool DisableAttack => this is not ICanAttack;
        bool DisableFinding => this is not ICanFindTarget;

        public void SyncMoveSpeed()
        {
            // Only forwards while a battle is running; TDGame.Battle is null before a map loads
            // and after it unloads.
            if (!TDGame.InBattle)
                return;
            TDGame.Battle.SyncAgent();
        }
        public void SyncAttackRange()
        {
            if (!Application.isPlaying)
                return;
            if (!TDGame.InBattle)
                return;
            TDGame.Battle.SyncAttackRange();
        }
        public void SyncFindingRange()
        {
            if (!Application.isPlaying)
                return;
            if (!TDGame.InBattle)
                return;
            TDGame.Battle.SyncFindingRange();
        }

        // Attack
        bool DisableAttackFilter => DisableAttack && this is not Config_TrapCard;

        // Custom
        static readonly List<string> HaveCustoms = new List<string> { "trap_001" };

        public float CustomValue(string key)
        {
            // The key must be present: Find returns null for a missing key, and reading value from
            // null throws. If a key appears twice, the first match wins.
            return customs.Find(custom => custom.key == key).value;
        }

        public CardConfig()
        {
            // This runs before the subclass constructor assigns id, so id is still null here and
            // only the interface checks decide which defaults are set.
            if (!DisableCost)
            {
                cost = 100;
                charge = 5;
            }
            if (!DisableHp)
                hp = 300;
            if (!DisableAgent)
            {
                agent = AgentType.Ground;
                moveSpeed = 1;
            }
            if (!DisableAttack)
            {
                atkType = AttackType.Melee;
                // Example: a tower card gets cost 100, charge 5, hp 300, a Ranged attack, damage
                // 25 to 35, cooldown 0.15 and range 0 to 2; it keeps agent Static and seekRange 0.
                if (this is Config_TowerCard)
                    atkType = AttackType.Ranged;
                atkDamage = new Vector2(25, 35);
                atkCooldown = 0.15f;
                atkRange = new Vector2(0, 2);
            }
            if (!DisableFinding)
                seekRange = 3;
        }
    }

    [Serializable]
    public class Config_HeroCard : CardConfig, IHaveHP, IMovable, ICanAttack, ICanFindTarget
    {
        /// <summary>
        /// Each subclass starts id with its type prefix.
        /// </summary>
        public Config_HeroCard() => id = "hero_";
    }
    [Serializable]
    public class Config_MinionCard : CardConfig, IHaveHP, IMovable, ICanAttack, ICanFindTarget
    {
        public Config_MinionCard() => id = "minion_";
    }
    [Serializable]
    public class Config_MonsterCard : CardConfig, INoCost, IHaveHP, IMovable, ICanAttack, ICanFindTarget
    {
        public Config_MonsterCard() => id = "enemy_";
    }
    [Serializable]
    public class Config_TowerCard : CardConfig, IHaveHP, ICanAttack
    {
        public Config_TowerCard() => id = "tower_";
    }
    [Serializable]
    public class Config_SpecialCard : CardConfig, IHaveHP
    {
        public Config_SpecialCard() => id = "special_";
    }
    [Serializable]
    public class Config_TrapCard : CardConfig, ICanFindTarget
    {
        public Config_TrapCard() => id = "trap_";
    }
    [Serializable]
    public class Config_SpellCard : CardConfig
    {
        public Config_SpellCard() => id = "spell_";
    }
}
