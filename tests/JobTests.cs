/*
 * Drives the example host the way a player would, one short scenario per game job, through
 * commands such as ui, click, rclick, point and wait. Each test then reads the printed screen, the
 * log or the live game objects. The shared PlayTest base supplies those helpers, and every test
 * starts from the map screen by pressing a map button. Money and timing checks rest on the
 * configured cards and maps, so the numbers below only hold while those configs stay unchanged.
 */
using System.Linq;
using Cards;
using Cores;
using EnergySystem;
using Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// One short test a job, played as a player would.
    /// </summary>
    public class JobTests : PlayTest
    {
        [Fact]
        public void StartLevelFromMapScreen()
        {
            // Pressing the Map1 button starts a three-day level with 300 gold, opens the minion
            // tab and hides the map button itself.
            Do("ui Map1", "wait 0.1");
            Assert.Contains("Day: 1/3", Screen);
            Assert.Contains("Gold: 300", Screen);
            Assert.Contains("Card1: minion_001 cost 50 usable", Screen);
            Assert.Equal(EntityType.Minion, CardPanel.Main.CurrentTab);
            Assert.False(GameObject.Find("Map1"));
        }

        [Fact]
        public void SwitchCardTabs()
        {
            // The tab button for the shown tab turns non-interactable, and it comes back once
            // another tab is chosen; the trap tab shows no cards at all.
            Do("ui Map1", "ui Tab.Tower");
            Assert.Contains("Card1: tower_001", Screen);
            Assert.DoesNotContain("Card2:", Screen);
            Assert.False(GameObject.Find("Tab.Tower").GetComponent<Button>().interactable);
            Do("ui Tab.Trap");
            Assert.Empty(Object.FindObjectsOfType<CardView>());
            Assert.True(GameObject.Find("Tab.Tower").GetComponent<Button>().interactable);
        }

        [Fact]
        public void PlaceUnitFromCard()
        {
            // Placing the tower card at (-4, 0) takes its cost of 100 from 300 gold, leaving 200,
            // and the card starts charging until it can be used again.
            Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -4 0");
            Assert.Equal(new Vector2(-4, 0), (Vector2)Unit("tower_001").transform.position);
            Assert.Contains("Gold: 200", Screen);
            Assert.Contains("Card1: tower_001 cost 100 unusable charging", Screen);
            Do("wait 4.1");
            Assert.Contains("Card1: tower_001 cost 100 usable", Screen);

            // A second tower half a unit from the first is refused, so there is still one tower
            // and no gold is spent.
            Do("ui Card1", "click -4 0.5", "wait 0.1");
            Assert.Single(Units("tower_001"));
            Assert.Contains("Gold: 200", Screen);

            // Right click drops the pending placement; with gold forced to 50, below the cost of
            // 100, the card is shown unusable and a click places nothing.
            Do("rclick 0 0");
            Battle.Gold = 50;
            Do("ui Card1", "click 4 0");
            Assert.Contains("Card1: tower_001 cost 100 unusable", Screen);
            Assert.Single(Units("tower_001"));
        }

        [Fact]
        public void CancelPlacementWithRightClick()
        {
            // Right click before the placing click cancels, so no minion appears, no gold is taken
            // and the placer is idle again.
            Do("ui Map1", "ui Card1", "rclick 3 3", "click 3 3", "wait 1");
            Assert.Empty(Units("minion_001"));
            Assert.Contains("Gold: 300", Screen);
            Assert.False(EntityPlacer.Main.InProgress);
        }

        [Fact]
        public void CastSpellCard()
        {
            // A hero at (-3, -1) and a minion at (5, 3), then a spell cast on the hero's spot,
            // leave 50 of the 300 gold.
            Do("ui Map1", "ui Tab.Hero", "ui Card1", "click -3 -1", "wait 0.5", "ui Tab.Minion", "ui Card1", "click 5 3", "wait 2");
            var hero = Unit("hero_prince");
            var minion = Unit("minion_001");
            Do("ui Tab.Spell", "ui Card1", "click -3 -1");
            // The hero inside the spell goes from its base 2 to 3, a 50% rise, while the far
            // minion keeps its base 1.5 (TeamEffects shows these bases).
            Assert.Equal(3, hero.MoveSpeed.Value, 3);
            Assert.Equal(1.5f, minion.MoveSpeed.Value, 3);
            Assert.Contains("Gold: 50", Screen);
            // After a further 5.1 seconds the spell has worn off and the hero is back to 2.
            Do("wait 5.1");
            Assert.Equal(2, hero.MoveSpeed.Value, 3);
        }

        [Fact]
        public void SelectUnit()
        {
            // The first click at (-4, 0) places the tower and the second selects it, which draws
            // its attack range as a ring of radius 4 around it.
            Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -4 0", "click -4 0");
            Assert.Equal(Unit("tower_001"), SelectHandler.Main.SelectedEntity);
            Assert.Contains("AttackRange ring radius 4 at (-4.00, 0.00)", Screen);
            Do("click 5 5");
            Assert.Null(SelectHandler.Main.SelectedEntity);
            Assert.DoesNotContain("AttackRange", Screen);

            // A selected hero walks to a right-clicked point: about 4 seconds later it is within
            // 0.1 of (3, 3).
            Do("ui Tab.Hero", "ui Card1", "click -3 -1", "wait 2", "click -3 -1", "rclick 3 3", "wait 4");
            Assert.True(Distance(Unit("hero_prince"), new Vector2(3, 3)) < .1f);

            // A unit that dies while it is being moved leaves the selection.
            Do("click -4 0", "ui Move");
            Unit("tower_001").TakeDamage(10000);
            Do("rclick 0 0");
            Assert.Null(SelectHandler.Main.SelectedEntity);
        }

        [Fact]
        public void MovePlacedTowerByDay()
        {
            // With a tower selected, Move followed by a left click relocates it to the clicked
            // point.
            Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -4 0", "click -4 0", "ui Move", "click 4 2");
            var tower = Unit("tower_001");
            Assert.Equal(new Vector2(4, 2), (Vector2)tower.transform.position);
            // A second Move ended by a right click leaves the tower where it stood.
            Do("ui Move", "point 0 5", "rclick 0 5");
            Assert.Equal(new Vector2(4, 2), (Vector2)tower.transform.position);
            Do("wait 10");
            Assert.Contains("Move(off)", Screen);
        }

        [Fact]
        public void DayAndNight()
        {
            // On Map2 it is still day at 9.9 seconds and already night at 10.1.
            Do("ui Map2", "wait 9.9");
            Assert.Contains("Time: Day", Screen);
            Do("wait 0.2");
            Assert.Contains("Time: Night", Screen);
            Do("wait 4");
            // Six monsters spawn, every one of them more than 9 units from the centre line.
            Assert.Equal(6, Battle.TotalMonstersThisTurn);
            Assert.Equal(6, Battle.Monsters.Count);
            Assert.All(Battle.Monsters, monster => Assert.True(Mathf.Abs(monster.transform.position.x) > 9));
            var converted = Battle.Monsters[0];
            // A monster moved to the player's side and then killed still counts as a kill for this
            // turn.
            Battle.SwitchTeam(converted);
            converted.TakeDamage(10000);
            Assert.Equal(1, Battle.TotalKilledMonstersThisTurn);

            KillMonsters();
            // Winning day 1 raises gold from 300 to 400, and 2.1 seconds later it has reached 650.
            Assert.Contains("WIN DAY 1!", Log);
            Assert.Contains("Day: 2/2", Screen);
            Assert.Contains("Gold: 400", Screen);
            Do("wait 2.1");
            Assert.Contains("Gold: 650", Screen);

            // After 17 more seconds the second night's monsters are killed, which ends the level
            // and the battle.
            Do("wait 17");
            KillMonsters();
            Assert.Contains("WIN LEVEL!", Log);
            Assert.False(TDGame.InBattle);
        }

        [Fact]
        public void Combat()
        {
            // A tower at (-9, 0) and a hero at (7, 0) hold for 18 seconds: at least two kills, no
            // monster on the left half, and the hero has pushed right past 7.5.
            Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -9 0", "ui Tab.Hero", "ui Card1", "click 7 0", "wait 18");
            Assert.True(Battle.TotalKilledMonstersThisTurn >= 2);
            Assert.DoesNotContain(Battle.Monsters, monster => monster.transform.position.x < 0);
            Assert.True(Unit("hero_prince").transform.position.x > 7.5f);
        }

        [Fact]
        public void UndefendedMainTowerFalls()
        {
            // With nothing placed, 45 seconds are enough for monsters to destroy the main tower;
            // defeat is logged and the battle ends.
            Do("ui Map1", "wait 45");
            Assert.Contains("DEFEAT! :((", Log);
            Assert.Null(Battle.MainTower);
            Assert.False(TDGame.InBattle);
        }

        [Fact]
        public void EnergyFallsAndIsPickedUp()
        {
            // The first energy drops between 2.9 and 5.1 seconds into Map1.
            Do("ui Map1", "wait 2.9");
            Assert.Empty(Object.FindObjectsOfType<Energy>());
            Do("wait 2.2");
            var energy = Object.FindObjectsOfType<Energy>().Single();
            Vector2 at = energy.transform.position;
            // Clicking the energy pays nothing at once; the 25 gold, taking 300 to 325, only
            // arrives after its flight, and the energy is then deactivated.
            Do($"click {at.x} {at.y}");
            Assert.Contains("Gold: 300", Screen);
            // A second click near the end of its flight pays nothing more.
            Do("wait 0.4", "click 14 8.1", "wait 0.6");
            Assert.Contains("Gold: 325", Screen);
            Assert.False(energy.gameObject.activeSelf);
        }

        [Fact]
        public void MinerClaimsMushroomAndDropsEnergy()
        {
            // The detector's layer (8) meets units too, as in Unity's default layer matrix.
            Physics2D.IgnoreLayerCollision(8, 0, false);
            // Card2 of the minion tab is placed next to the mushroom at x = -3, and within 2
            // seconds the miner has claimed it.
            Do("ui Map1", "ui Card2", "click -3 1.8", "wait 2");
            var mushroom = Object.FindObjectsOfType<Mushroom>().Single(m => m.transform.position.x == -3);
            Assert.Same(Unit("minion_miner"), mushroom.Miner.Self);

            // A miner that dies frees its mushroom for the next one.
            Unit("minion_miner").TakeDamage(10000);
            Do("wait 4", "ui Card2", "click -3 1.8", "wait 2");
            var miner = Unit("minion_miner");
            Assert.Same(miner, mushroom.Miner.Self);
            bool EnergyByMiner() => Object.FindObjectsOfType<Energy>().Any(e => Vector2.Distance(e.transform.position, miner.FootPosition) < 1);
            // Counted from the second miner's placement, no energy lies near it at 10.9 seconds,
            // and by 14.9 seconds one does.
            Do("wait 8.9");
            Assert.False(EnergyByMiner());
            Do("wait 4");
            Assert.True(EnergyByMiner());
        }

        [Fact]
        public void SpecialBuildingSpeedsAlliesByNight()
        {
            // The speed building at (2, -2) shows in the specials list; by day the hero keeps its
            // base move speed of 2.
            Do("ui Map1", "ui Tab.Special", "ui Card1", "click 2 -2", "ui Tab.Hero", "ui Card1", "click -3 -1", "wait 2");
            Assert.Contains("Specials: special_speed", Screen);
            var hero = Unit("hero_prince");
            Assert.Equal(2, hero.MoveSpeed.Value, 3);
            Do("wait 10.5");
            // At night allies gain 30%, taking move speed from 2 to 2.6 and attack speed from 1 to
            // 1.3.
            Assert.Equal(2.6f, hero.MoveSpeed.Value, 3);
            Assert.Equal(1.3f, hero.AttackSpeed.Value, 3);
            // Losing 150 health lifts attack speed further, from 1.3 to 1.6.
            hero.TakeDamage(150);
            Assert.Equal(1.6f, hero.AttackSpeed.Value, 3);

            Do("wait 2");
            KillMonsters();
            // Killing the night's monsters ends it, and both stats drop back to 2 and 1.
            Assert.Equal(2, hero.MoveSpeed.Value, 3);
            Assert.Equal(1, hero.AttackSpeed.Value, 3);
        }

        [Fact]
        public void RestartAndLeave()
        {
            // Restart resets the day and gold, clears placed towers and leaves a single main
            // tower.
            Do("ui Map1", "ui Tab.Tower", "ui Card1", "click -4 0", "wait 3", "ui Restart", "wait 0.1");
            Assert.Contains("Day: 1/3", Screen);
            Assert.Contains("Gold: 300", Screen);
            Assert.Empty(Units("tower_001"));
            Assert.Single(Units("main_tower"));

            // Leave returns to the map screen, removes the main tower and the specials line, and a
            // second Leave only logs that there is no such button.
            Do("ui Tab.Special", "ui Card1", "click 0 -3", "wait 0.5", "ui Leave", "wait 0.1");
            Assert.True(GameObject.Find("Map1"));
            Assert.Empty(Units("main_tower"));
            Assert.DoesNotContain("Specials:", Screen);
            Do("ui Leave");
            Assert.Contains("no UI object named Leave on screen", Log);
            Do("ui Map2", "wait 0.1");
            Assert.Contains("Day: 1/2", Screen);
        }
    }
}
