/*
 * A runtime card built from a CardConfig that tracks whether it can be used: it needs enough
 * battle gold to pay the config cost and must not be charging. StartCharge starts a cooldown that
 * the attached CardView times, and the view calls EndCharge once it runs out.
 */
using Cores;
using Entities;
using System;
using UnityEngine;

namespace Cards
{
    [Serializable]
    public class Card
    {
        public string id;
        public EntityType type;
        public CardView View { get; set; }
        public CardConfig Config;
        public bool CanUse;

        public Card(CardConfig config, EntityType type)
        {
            Config = config;
            id = config.id;
            this.type = type;
        }
        public void RecalculateUsable()
        {
            CanUse = EnoughCurrency && !Charging;
        }
        public bool Charging { get; private set; }
        public float ChargeStart { get; private set; }
        public void StartCharge()
        {
            ChargeStart = Time.time;
            Charging = true;
            RecalculateUsable();
            if (View)
                View.EnableCharge();
        }
        public void EndCharge()
        {
            Charging = false;
            RecalculateUsable();
        }

        /// <summary>
        /// Reads TDGame.Battle.Gold, so a battle must already be loaded whenever usability is
        /// recomputed.
        /// </summary>
        bool EnoughCurrency => TDGame.Battle.Gold >= Config.cost;
    }
}
