/*
 * Keeps one navigation-surface prefab for the current level. Load instantiates it from
 * Addressables at "{id} Surfaces" and releases the previous instance first. A call for the level
 * already loaded returns at once. Main points to the last LevelSurfaces whose Awake ran.
 */
using Cores;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using Unity.AI.Navigation;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Maps
{
	public class LevelSurfaces : MonoBehaviour
	{
		#region 字段，静态

		public static LevelSurfaces Main;
		

		[SerializeField] private NavMeshSurface groundSurface;
		[SerializeField] private NavMeshSurface flySurface;
		[SerializeField] private NavMeshSurface waterSurface;

		private static int CurrentID { get; set; }
		public static GameObject CurrentSurfaces;

		#endregion

		#region 私有方法

		private void Awake()
		{
			Main = this;
		}
		
		#endregion

		#region 公有方法

		public void SaveSurfaces(int mapID, NavMeshSurface[] surfaces)
		{
			
		}
		#endregion

		#region 静态方法

		public static async UniTask Load()
		{
			if (CurrentID == TDGame.LevelID) return;
			Unload();
			// The ID is updated before the await, so a second Load for the same level during
			// loading returns early.
			CurrentID = TDGame.LevelID;
			CurrentSurfaces = await Addressables.InstantiateAsync(GetAddressOf(CurrentID));
		}

		private  static void Unload()
		{
			if (CurrentSurfaces)
			{
				// ReleaseInstance destroys an object created by Addressables.InstantiateAsync and
				// frees its assets.
				Addressables.ReleaseInstance(CurrentSurfaces);
			}
		}

		/// <summary>
		/// Example: map 3 gives the address "3 Surfaces".
		/// </summary>
		private static string GetAddressOf(int mapID) => $"{mapID} Surfaces";
		#endregion
	}
}
