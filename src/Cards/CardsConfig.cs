/*
 * An asset listing card configs per entity type; Init merges them all into one static id lookup
 * that GetCard reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
    [CreateAssetMenu(menuName = "Create CardConfigs", fileName = "CardConfigs")]
    public class CardsConfig : ScriptableObject
    {
        /// <summary>
        /// Static, so every instance shares it and it keeps its entries; a second call to Init adds
        /// the same ids again, and Dictionary.Add throws.
        /// </summary>
        static Dictionary<string, CardConfig> Configs = new Dictionary<string, CardConfig>();

        public List<Config_HeroCard> heroes;
        [Space]
        public List<Config_MinionCard> minions;
        [Space]
        public List<Config_MonsterCard> monsters;
        [Space]
        public List<Config_TowerCard> towers;
        [Space]
        public List<Config_SpecialCard> specials;
        [Space]
        public List<Config_TrapCard> traps;
        [Space]
        public List<Config_SpellCard> spells;

        public void Init()
        {
            // Ids must be unique across all seven lists, because they share one dictionary.
            heroes.ForEach(c => Configs.Add(c.id, c));
            minions.ForEach(c => Configs.Add(c.id, c));
            monsters.ForEach(c => Configs.Add(c.id, c));
            towers.ForEach(c => Configs.Add(c.id, c));
            specials.ForEach(c => Configs.Add(c.id, c));
            traps.ForEach(c => Configs.Add(c.id, c));
            spells.ForEach(c => Configs.Add(c.id, c));
        }

        public static CardConfig GetCard(string id)
        {
            // Throws KeyNotFoundException for an id that Init has not registered.
            return Configs[id];
        }
    }
}
