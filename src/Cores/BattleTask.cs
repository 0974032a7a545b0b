/*
 * Wraps UniTask waits so they share one cancellation source: Start makes a fresh source for a
 * battle, and End cancels it. That makes each pending Delay, DelayRandom, Yield and WaitUntil
 * throw OperationCanceledException. WhenAll and WhenAny pass no token, so they finish only when
 * their own tasks do.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace Cores
{
    public static class BattleTask
    {
        /// <summary>
        /// Once cancelled, a source stays cancelled, so waits begun after End and before the next
        /// Start cancel at once.
        /// </summary>
        public static CancellationTokenSource cancellation = new();

        public static void Start()
        {
            cancellation = new CancellationTokenSource();
        }
        
        public static void End()
        {
            cancellation.Cancel();
        }
        
        public static async UniTask Yield()
            => await UniTask.Yield(cancellation.Token);
        
        [UsedImplicitly]
        public static async UniTask Delay(float seconds)
            => await UniTask.Delay(TimeSpan.FromSeconds(seconds), cancellationToken: cancellation.Token);

        [UsedImplicitly] 
        public static async UniTask DelayRandom(float minSeconds, float maxSeconds)
            => await Delay(UnityEngine.Random.Range(minSeconds, maxSeconds));
        
        [UsedImplicitly]
        public static async UniTask DelayRandom(Vector2 secondRange)
            => await DelayRandom(secondRange.x, secondRange.y);
        
        public static async UniTask WaitUntil(Func<bool> predicate)
            => await UniTask.WaitUntil(predicate, cancellationToken: cancellation.Token);

        public static async UniTask WhenAll(params UniTask[] tasks)
            => await UniTask.WhenAll(tasks);
        
        public static async UniTask WhenAny(params UniTask[] tasks)
            => await UniTask.WhenAny(tasks);
    }
}
