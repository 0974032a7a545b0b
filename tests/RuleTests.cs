/*
 * Checks the rules the job scenarios rely on: card config defaults and lookups, card panel paging,
 * team-wide effects, live config edits and indicator geometry. Some tests inspect objects
 * directly, and others first start Map1 through the shared host. LiveConfigEditsReachUnitsInBattle
 * edits card configs returned by CardsConfig.GetCard, then puts the old values back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using Effects;
using Entities;
using Indicators;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests : PlayTest
    {
        [Fact]
        public void CardConfigs()
        {
            var tower = new Config_TowerCard();
            Assert.Equal((100, 5f, 300, AgentType.Static), (tower.cost, tower.charge, tower.hp, tower.agent));
            Assert.Equal((AttackType.Ranged, new Vector2(0, 2), 0f), (tower.atkType, tower.atkRange, tower.seekRange));
            var monster = new Config_MonsterCard();
            Assert.Equal((0, AgentType.Ground, AttackType.Melee, 3f), (monster.cost, monster.agent, monster.atkType, monster.seekRange));
            var spell = new Config_SpellCard();
            Assert.Equal((100, 0, AttackType.None), (spell.cost, spell.hp, spell.atkType));

            // A custom value is read by name; asking for an unknown name throws
            // NullReferenceException, and an unknown card id throws KeyNotFoundException.
            Assert.Equal(3, CardsConfig.GetCard("spell_speed").CustomValue("radius"));
            Assert.Throws<NullReferenceException>(() => CardsConfig.GetCard("spell_speed").CustomValue("nope"));
            Assert.Throws<KeyNotFoundException>(() => CardsConfig.GetCard("nope"));
            // Init of a new config that names hero_prince throws ArgumentException.
            var repeated = new CardsConfig { heroes = new() { new Config_HeroCard { id = "hero_prince" } } };
            Assert.Throws<ArgumentException>(repeated.Init);
        }

        [Fact]
        public void CardPanelPages()
        {
            Do("ui Map1");
            var config = CardsConfig.GetCard("minion_001");
            // Seven minion cards at five per page make two pages, so the first page shows five
            // cards, each with a view.
            CardPanel.Main.MinionCards = Enumerable.Range(0, 7).Select(_ => new Card(config, EntityType.Minion)).ToList();
            CardPanel.Main.SwitchTab(EntityType.Minion, true);
            Assert.Equal((1, 2), (CardPanel.Main.currentPage, CardPanel.Main.maxPage));
            Assert.Equal(5, CardPanel.Main.DisplayCards.Count);
            Assert.Equal(5, Object.FindObjectsOfType<CardView>().Length);
        }

        [Fact]
        public void TeamEffects()
        {
            Do("ui Map1", "ui Tab.Hero", "ui Card1", "click -3 -1", "wait 0.5");
            var hero = Unit("hero_prince");
            var effect = new Effect_MoveSpeed();
            // An effect added without a team raises the hero from 2 to 3, and a minion placed
            // later also gets it, going from 1.5 to 2.25.
            Battle.AddGeneralEffect(effect);
            Assert.Equal(3, hero.MoveSpeed.Value, 3);

            Do("ui Tab.Minion", "ui Card1", "click 3 3", "wait 0.5");
            Assert.Equal(2.25f, Unit("minion_001").MoveSpeed.Value, 3);
            // An effect given to the enemy team leaves the hero at 3.
            Battle.AddGeneralEffect(new Effect_MoveSpeed(), EntityTeam.Enemy);
            Assert.Equal(3, hero.MoveSpeed.Value, 3);

            // Removing a fresh effect instance changes nothing; only removing the instance that
            // was added restores the base speeds.
            Battle.RemoveGeneralEffect(new Effect_MoveSpeed());
            Assert.Equal(3, hero.MoveSpeed.Value, 3);
            Battle.RemoveGeneralEffect(effect);
            Assert.Equal(2, hero.MoveSpeed.Value, 3);
            Assert.Equal(1.5f, Unit("minion_001").MoveSpeed.Value, 3);
        }

        [Fact]
        public void LiveConfigEditsReachUnitsInBattle()
        {
            var tower = CardsConfig.GetCard("tower_001");
            var hero = CardsConfig.GetCard("hero_prince");
            var (range, seek, speed) = (tower.atkRange, hero.seekRange, hero.moveSpeed);
            try
            {
                Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -4 0", "ui Tab.Hero", "ui Card1", "click 3 3", "wait 0.5");
                tower.atkRange = new Vector2(0, 9);
                // Each Sync call pushes one edited config value onto units already on the field:
                // tower range to 9, hero seek radius to 7, hero speed to 4.
                tower.SyncAttackRange();
                hero.seekRange = 7;
                hero.SyncFindingRange();
                hero.moveSpeed = 4;
                hero.SyncMoveSpeed();
                Assert.Equal(9, Unit("tower_001").attackRange.y);
                Assert.Equal(7, Unit("hero_prince").SeekRadius);
                Assert.Equal(4, Unit("hero_prince").MoveSpeed.Value, 3);

                Do("wait 13");
                // With range 9, the tower at (-4, 0) can hurt monsters beyond x = -8.
                Assert.Contains(Battle.Monsters, m => m.transform.position.x < -8 && m.HealthLostPercent > 0);
            }
            finally
            {
                (tower.atkRange, hero.seekRange, hero.moveSpeed) = (range, seek, speed);
            }
        }

        [Fact]
        public void Indicators()
        {
            var indicator = Cores.EntityPlacer.Main.indicator;
            // With a range of 2, a point at (10, 0) is pulled in to (2, 0), while (1, 1), already
            // inside, stays where it is.
            indicator.UseRange(2).UsePoint(.5f).Show();
            indicator.SetPosition(new Vector2(10, 0));
            Assert.Equal(new Vector2(2, 0), indicator.Result.point);
            indicator.SetPosition(new Vector2(1, 1));
            Assert.Equal(new Vector2(1, 1), indicator.Result.point);

            // In line mode the point is not limited by the range, and the line indicator turns
            // toward it.
            indicator.UseLine().SetPosition(new Vector2(5, 0));
            Assert.Equal(new Vector2(5, 0), indicator.Result.point);
            Assert.Equal(-90, Object.FindObjectsOfType<LineIndicator>().First().transform.rotation.eulerAngles.z, 3);
        }
    }
}
