/*
 * Static game state: the camera, the current level, the BattleProgress and the map lifecycle.
 * LoadMap instantiates map_ plus the level id, loads the surfaces, starts a new battle and only
 * then sets InBattle. UnloadMap undoes these steps in reverse.
 */
using Cards;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cores
{
    public class TDGame : MonoBehaviour
    {
        public static Camera MainCamera;
        public static int LevelID { get; private set; }
        public static BattleProgress Battle { get; private set; }

        static bool _InBattle;
        public static bool InBattle
        {
            get => _InBattle;
            set
            {
                // Only a change of value counts, and only the switch to false has effects: it ends
                // BattleTask and raises OnBattleEnd.
                if (_InBattle == value)
                    return;
                _InBattle = value;
                if (!InBattle)
                {
                    BattleTask.End();
                    OnBattleEnd?.Invoke();
                }
            }
        }

        public static Action OnBattleEnd;

        public void TestAgent()
        {
            var agentObj = new GameObject();
            agentObj.AddComponent<NavMeshAgent>();
        }

        async void Awake()
        {
            MainCamera = Camera.main;
            Application.targetFrameRate = 1000;
            await GameConfig.LoadCardConfigs();
        }

        static GameObject Map;
        /// <summary>
        /// async void, so callers cannot await it; InBattle becomes true only after every loading
        /// step has finished.
        /// </summary>
        public async static void LoadMap(int levelID)
        {
            LevelID = levelID;
            BattleTask.Start();
            Map = await Addressables.InstantiateAsync($"map_{LevelID}");
            await LevelSurfaces.Load();
            Battle = new BattleProgress();
            await Battle.StartGame();
            InBattle = true;
        }
        public async static UniTask UnloadMap()
        {
            // Ends the battle first, so OnBattleEnd handlers still see Battle before it is
            // cleared.
            InBattle = false;
            Battle.Clear();
            Battle = null;
            Addressables.ReleaseInstance(Map);
        }

        public async static UniTask ReloadMap()
        {
            await UnloadMap();
            // Not awaited, so ReloadMap completes as soon as loading has started.
            LoadMap(LevelID);
        }
    }
}
