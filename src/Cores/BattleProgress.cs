/*
 * Runs one battle level: StartGame loads the level config, builds the card lists, and starts a
 * day/night loop and a background energy drop. Every spawned or removed entity passes through
 * AddEntity and RemoveEntity, which keep the team and type lists in step, give newcomers the
 * stored team effects and count monster deaths. When the night's kill count reaches
 * TotalMonstersThisTurn, the battle moves to the next day, or on the last day ends in victory.
 * Losing the main tower ends it in defeat. Each round runs Day, a 10 s wait, Night, then the
 * spawn, and repeats after every cleared night.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abilities;
using Cards;
using Cysharp.Threading.Tasks;
using EnergySystem;
using Entities;
using Screens.Gameplay;
using Specials;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;

namespace Cores
{
    [DefaultExecutionOrder(int.MinValue)]
    public sealed class BattleProgress
    {
        /// <summary>
        /// Entities holds every added entity, Allies or Enemies split it by team, and the type
        /// lists split it by type. A normal entity therefore sits in three lists, while the main
        /// tower sits in two lists plus this field.
        /// </summary>
        public Entity MainTower;
        public List<Entity> Heroes = new();
        public List<Entity> Minions = new();
        public List<Entity> Monsters = new();
        public List<Entity> Specials = new();
        public List<Entity> Towers = new();
        public List<Entity> Allies = new();
        public List<Entity> Enemies = new();
        public List<Entity> Entities = new();
        
        // All Effect need to be stored to add for new summoned
        public List<Effects.Effect> AlliesEffects = new();
        /// <summary>
        /// Mirrors AlliesEffects for the enemy side. AddEntity applies it to any entity whose team
        /// is not Ally.
        /// </summary>
        public List<Effects.Effect> EnemiesEffects = new();
        /// <summary>
        /// Filled from Config.MaxHero in StartGame and checked by ReachMaximumHeroesNumber.
        /// </summary>
        public int MaxHeroesAmount;

        public LevelConfig Config { get; private set; }
        
        /// <summary>
        /// Stores the effect so AddEntity can give it to entities that arrive later, then applies
        /// it now to each current member of the team. A team that is neither Ally nor Enemy matches
        /// no branch, so the effect is neither stored nor applied.
        /// </summary>
        public void AddGeneralEffect(Effects.Effect effect, EntityTeam team = EntityTeam.Ally)
        {
            if (team == EntityTeam.Ally)
            {
                AlliesEffects.Add(effect);
                
                Allies.ForEach(entity =>
                {
                    entity.AddEffect(effect);    
                });
            }
            else if (team == EntityTeam.Enemy)
            {
                EnemiesEffects.Add(effect);        
                
                Enemies.ForEach(entity =>
                {
                    entity.AddEffect(effect);
                });
            }
        }
        
        /// <summary>
        /// Reverses AddGeneralEffect: it drops the stored effect so new entities stop receiving it,
        /// then removes it from each current member. List.Remove takes out only the first matching
        /// entry.
        /// </summary>
        public void RemoveGeneralEffect(Effects.Effect effect, EntityTeam team = EntityTeam.Ally)
        {
            if (team == EntityTeam.Ally)
            {
                AlliesEffects.Remove(effect);
                
                Allies.ForEach(entity =>
                {
                    entity.RemoveEffect(effect);    
                });
            }
            else if (team == EntityTeam.Enemy)
            {
                EnemiesEffects.Remove(effect);
                
                Enemies.ForEach(entity =>
                {
                    entity.RemoveEffect(effect);
                });
            }
        }

        /// <summary>
        /// Becomes true when the hero count meets the cap, for example 3 heroes with
        /// MaxHeroesAmount 3.
        /// </summary>
        public bool ReachMaximumHeroesNumber => Heroes.Count >= MaxHeroesAmount;
        
        public async UniTask StartGame()
        {
            // The config must load first, because the day count, the hero cap and the day gold all
            // read from it.
            await LoadConfig();
            ResetEffectStack();

            TotalDays = Config.days.Count;
            CurrentDay = 1;
            
            MaxHeroesAmount = Config.MaxHero;
            ScreenBattle.Main.UpdateHeroCount();
            LoadCards();
            
            SwitchFirstDay();
            // Started without awaiting, so StartGame returns while the drops go on.
            IdleEnergySpawner().Forget();
        }

        /// <summary>
        /// Alternates two waits, 3 to 5 s and then 8 to 12 s, with one drop after each. The loop
        /// ends only when BattleTask.End cancels the current delay, which throws out of the await.
        /// </summary>
        async UniTask IdleEnergySpawner()
        {
            while (true)
            {
                await BattleTask.DelayRandom(3, 5);
                FallEnergy();
                await BattleTask.DelayRandom(8, 12);
                FallEnergy();
            }
        }

        void FallEnergy()
        {
            // x spans -15 to 15 and y spans -4.5 to 7.5 (1.5 plus or minus 6).
            Energy.FallAt(new Vector2(Random.Range(-15f, 15f), 1.5f + Random.Range(-6f, 6f))).Forget();
        }

        void ResetEffectStack()
        {
            HeroPrince_Passive.ResetStack();
        }

        async UniTask LoadConfig()
        {
            // For LevelID 4 the Addressables key is "level_4".
            var address = $"level_{TDGame.LevelID}";
            Config = await Addressables.LoadAssetAsync<LevelConfig>(address);
        }

        void LoadCards()
        {
            // Each config category becomes a list of Card tagged with its EntityType. The tower
            // whose id is "main_tower" is left out of the tower cards.
            CardPanel.Main.HeroCards = GameConfig.Entities.heroes.Select(c =>
                new Card(c, EntityType.Hero)).ToList();
            CardPanel.Main.MinionCards = GameConfig.Entities.minions.Select(c =>
                new Card(c, EntityType.Minion)).ToList();
            CardPanel.Main.TowerCards = GameConfig.Entities.towers
                .Where(c => c.id != "main_tower")
                .Select(c =>
                    new Card(c, EntityType.Tower)).ToList();
            CardPanel.Main.SpecialsCards = GameConfig.Entities.specials.Select(c =>
                new Card(c, EntityType.Special)).ToList();
            CardPanel.Main.TrapCards = GameConfig.Entities.traps.Select(c =>
                new Card(c, EntityType.Trap)).ToList();
            CardPanel.Main.SpellCards = GameConfig.Entities.spells.Select(c =>
                new Card(c, EntityType.Spell)).ToList();
            CardPanel.Main.EnemiesCards = GameConfig.Entities.monsters.Select(c =>
                new Card(c, EntityType.Monster)).ToList();
            
            // Runs after every list is filled and opens the Minion tab.
            CardPanel.Main.SwitchTab(EntityType.Minion, true);
        }
        
        public void Clear()
        {
            SpecialBuffViews.Main.Reload();
        }

        /// <summary>
        /// Stored team effects are applied here, so a unit summoned after AddGeneralEffect still
        /// gets them. Any team other than Ally goes to Enemies and receives EnemiesEffects. Types
        /// the switch does not list stay only in Entities and the team list.
        /// </summary>
        public void AddEntity(Entity entity)
        {
            Entities.Add(entity);
            
            if (entity.Team == EntityTeam.Ally)
            {
                Allies.Add(entity);
                
                // Effect process
                AlliesEffects.ForEach(entity.AddEffect);
            }
            else
            {
                Enemies.Add(entity);
                EnemiesEffects.ForEach(entity.AddEffect);
            }
            
            switch (entity.type)
            {
                case EntityType.MainTower:
                    MainTower = entity;
                    break;
                case EntityType.Hero:
                    Heroes.Add(entity);
                    ScreenBattle.Main.UpdateHeroCount();
                    break;
                case EntityType.Minion:
                    Minions.Add(entity);
                    break;
                case EntityType.Tower:
                    Towers.Add(entity);
                    break;
                case EntityType.Special:
                    Specials.Add(entity);
                    entity.ActiveSpecialBuff();
                    SpecialBuffViews.Main.Reload();
                    break;
                case EntityType.Monster:
                    Monsters.Add(entity);
                    break;
            }
        }

        /// <summary>
        /// Removing the main tower ends the battle as a defeat. Removing a monster that is still
        /// an enemy counts toward the night's kill target.
        /// </summary>
        public void RemoveEntity(Entity entity)
        {
            Entities.Remove(entity);
            
            // Which team list is used depends on the entity's Team at removal time, mirroring
            // AddEntity.
            if (entity.Team == EntityTeam.Ally)
                Allies.Remove(entity);
            else Enemies.Remove(entity);
            
            switch (entity.type)
            {
                case EntityType.MainTower:
                    MainTower = null;
                    OnDefeated();
                    break;
                case EntityType.Hero:
                    Heroes.Remove(entity);
                    ScreenBattle.Main.UpdateHeroCount();
                    break;
                case EntityType.Minion:
                    Minions.Remove(entity);
                    break;
                case EntityType.Tower:
                    Towers.Remove(entity);
                    break;
                case EntityType.Special:
                    Specials.Remove(entity);
                    SpecialBuffViews.Main.Reload();
                    break;
                
                case EntityType.Monster:
                    // A monster converted by SwitchTeam was counted when it changed sides.
                    if (Monsters.Remove(entity))
                        OnEnemyDeath(entity);
                    break;
            }
        }

        /// <summary>
        /// Only monsters switch. The monster counts as killed toward the night target at once, then
        /// moves from Enemies and Monsters to Allies, so a later RemoveEntity doesn't find it in
        /// Monsters and doesn't count it twice.
        /// </summary>
        public void SwitchTeam(Entity entity)
        {
            if (entity.type == EntityType.Monster)
            {
                OnEnemyDeath(entity);
                Enemies.Remove(entity);
                Monsters.Remove(entity);
                Allies.Add(entity);
            }
        }

        /// <summary>
        /// Summoned monsters never count. Example: with TotalMonstersThisTurn 5, the fifth
        /// non-summoned kill makes the count 5, which meets the target. On the last day that means
        /// victory, otherwise NextDay.
        /// </summary>
        void OnEnemyDeath(Entity entity)
        {
            if (entity.IsSummoned) return;
            
            TotalKilledMonstersThisTurn++;
            if (TotalKilledMonstersThisTurn >= TotalMonstersThisTurn)
            {
                if (IsLastDay) OnVictory();
                else NextDay();
            }
        }
        
        int _gold;
        public Action OnCurrencyChanged;
        /// <summary>
        /// Every assignment, including the += in SwitchDay, refreshes the gold display and which
        /// cards are usable.
        /// </summary>
        public int Gold
        {
            get => _gold;
            set
            {
                _gold = value;
                ScreenBattle.Main.UpdateGold();
                CardPanel.Main.RecalculateUsable();
            }
        }

        DayTime _dayTime;
        public Action OnDay;
        public Action OnNight;
        public DayTime DayTime
        {
            get => _dayTime;
            // The battle screen is told here, while the OnDay and OnNight actions are invoked
            // separately in SwitchDay and SwitchNight.
            private set
            {
                _dayTime = value;
                if (IsDay) ScreenBattle.Main.OnDay();
                else if (IsNight) ScreenBattle.Main.OnNight();
            }
        }
        
        public bool IsDay => DayTime == DayTime.Day;
        public bool IsNight => DayTime == DayTime.Night;
        /// <summary>
        /// TotalDays is the count of configured days, so on day 3 of 3 this is true.
        /// </summary>
        public bool IsLastDay => CurrentDay == TotalDays;
        
        int _bonusGoldNextDay;
        public int BonusGoldNextDay 
        {
            get => _bonusGoldNextDay;
            set
            {
                _bonusGoldNextDay = value;
                
                ScreenBattle.Main.UpdateCurrenciesNextDayTxt();
            }
        }

        /// <summary>
        /// Gold paid at the start of the current day plus the stored bonus, the last day included.
        /// </summary>
        public int GoldThisDay => Config.GetDay(CurrentDay).gold + BonusGoldNextDay;
        
        /// <summary>
        /// Example: on day 2 of 3, with day 3 paying 100 gold and a bonus of 20, this gives 120. On
        /// the last day it is 0, since there is no next day.
        /// </summary>
        public int GoldNextDay => IsLastDay ? 0 : Config.GetDay(CurrentDay + 1).gold + BonusGoldNextDay;

        int _currentDay;
        public int CurrentDay
        {
            get => _currentDay;
            // Each change refreshes the day text and the next-day currency text, including the
            // increment in NextDay.
            private set
            {
                _currentDay = value;
                
                UIManager.Main.UpdateDayText();
                ScreenBattle.Main.UpdateCurrenciesNextDayTxt();
            }
        }
        
        public int TotalDays { get; private set; }
        /// <summary>
        /// Set outside this class, and compared with the kill count in OnEnemyDeath.
        /// </summary>
        public int TotalMonstersThisTurn { get; set; }
        public int TotalKilledMonstersThisTurn { get; set; }

        /// <summary>
        /// The day advances first, so IsLastDay and the gold read the new day. Then the remaining
        /// monsters start dying, all shields clear, specials leave night, and the new day starts
        /// without waiting.
        /// </summary>
        void NextDay()
        {
            Debug.Log($"<color=cyan>WIN DAY {CurrentDay}!</color>");
            CurrentDay++;

            OnLateNight();
            foreach (var entity in Entities) entity.ClearShield();
            Specials.ForEach(special => special.specialBuff.OnExitNight());

            SwitchDay().Forget();
        }

        void OnVictory()
        {
            // Ends the battle only by clearing TDGame.InBattle and logging.
            TDGame.InBattle = false;
            Debug.Log("<color=yellow>WIN LEVEL!</color>");
        }

        void OnDefeated()
        {
            TDGame.InBattle = false;
            Debug.Log("<color=orange>DEFEAT! :((</color>");
        }

        /// <summary>
        /// Unlike SwitchDay, this sets gold to the first day's amount instead of adding it, and
        /// goes straight to the night countdown without the 2 s pause.
        /// </summary>
        async void SwitchFirstDay()
        {
            DayTime = DayTime.Day;
            DayCycle.Main.SetTime(DayTime);
            Gold = GoldThisDay;
            
            SwitchNight().Forget();
        }
        
        /// <summary>
        /// Gold is added to what is left: with 30 remaining and a day paying 100 plus a 20 bonus,
        /// Gold becomes 150 after the 2 s pause.
        /// </summary>
        async UniTask SwitchDay()
        {
            DayTime = DayTime.Day;
            OnDay?.Invoke();
            EntityActions.Main.Refresh();

            DayCycle.Main.SetTime(DayTime);
            await BattleTask.Delay(2f);
            Gold += GoldThisDay;
            
            SwitchNight().Forget();
        }
        
        /// <summary>
        /// Gives 10 s of day before night. Specials enter night and the current day's wave spawns 2
        /// s after the light fade begins. All waits use BattleTask, so BattleTask.End stops the
        /// sequence.
        /// </summary>
        public async UniTask SwitchNight()
        {
            await BattleTask.Delay(10f);
            DayTime = DayTime.Night;
            OnNight?.Invoke();
            EntityActions.Main.Refresh();

            DayCycle.Main.SetTime(DayTime);
            await BattleTask.Delay(2f);
            Specials.ForEach(special => special.specialBuff.OnEnterNight());
            
            SpawnSystem.Main.StartSpawn(CurrentDay);
        }
        
        void OnLateNight()
        {
            // ToList takes a snapshot of the monsters, so the loop still works if OnStartDeath
            // removes entities from Entities.
            foreach (Entity entity in Entities.Where(e => e.type == EntityType.Monster).ToList())
                entity.OnStartDeath(false);
        }

        /// <summary>
        /// These three sync methods cover every entity through Allies and Enemies and push one stat
        /// into each entity's component.
        /// </summary>
        public void SyncAgent()
        {
            foreach (var entity in Allies) entity.SyncSpeedToAgent();
            foreach (var entity in Enemies) entity.SyncSpeedToAgent();
        }
        
        public void SyncAttackRange()
        {
            foreach (var entity in Allies) entity.SyncAttackDetector();
            foreach (var entity in Enemies) entity.SyncAttackDetector();
        }

        public void SyncFindingRange()
        {
            foreach (var entity in Allies) entity.SyncFindingDetector();
            foreach (var entity in Enemies) entity.SyncFindingDetector();
        }
    }
}
