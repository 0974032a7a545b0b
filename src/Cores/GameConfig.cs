/*
 * Loads the shared card configuration once from Addressables under the key "cards_config" and runs
 * its Init. While Entities is already set, later calls return without loading again.
 */
using System;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using UniTask = Cysharp.Threading.Tasks.UniTask;

namespace Cores
{
	public class GameConfig
	{
		public static Cards.CardsConfig Entities { get; private set; } = null;

		public static async UniTask LoadCardConfigs()
		{
			if (Entities == null)
			{
				Entities = await Addressables.LoadAssetAsync<Cards.CardsConfig>("cards_config");
				Entities.Init();
				await UniTask.CompletedTask;
			}
		}
	}
}
