// Stand-in for UniTask (Cysharp.Threading.Tasks), not the real library: UniTask wraps a Task, so it can be
// awaited and returned from async methods; Delay, Yield and WaitUntil run on the engine loop's game time.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;
        public UniTask(Task task) => this.task = task;
        public Task AsTask() => task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => AsTask().GetAwaiter();

        public static UniTask CompletedTask => default;

        public static UniTask Delay(TimeSpan delay, CancellationToken cancellationToken = default)
        {
            var end = Time.time + (float)delay.TotalSeconds;
            return new(Engine.Wait(() => Time.time >= end, cancellationToken));
        }

        public static UniTask Yield(CancellationToken cancellationToken = default)
        {
            var frame = Engine.frame;
            return new(Engine.Wait(() => Engine.frame > frame, cancellationToken));
        }

        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default) =>
            new(Engine.Wait(predicate, cancellationToken));

        public static UniTask WhenAll(params UniTask[] tasks) => new(Task.WhenAll(tasks.Select(t => t.AsTask())));
        /// <summary>
        /// Gives a plain UniTask, whereas UniTask's own WhenAny returns the index of the first task
        /// to finish.
        /// </summary>
        public static UniTask WhenAny(params UniTask[] tasks) => new(Task.WhenAny(tasks.Select(t => t.AsTask())));
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        public UniTask(Task<T> task) => this.task = task;
        public Task<T> AsTask() => task;
        /// <summary>
        /// A default UniTask&lt;T&gt; has no Task here, so awaiting it throws, unlike UniTask,
        /// where a default completes with the default result.
        /// </summary>
        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    public static class UniTaskExtensions
    {
        /// <summary>Prints an exception, ignores a cancellation.</summary>
        public static async void Forget(this UniTask task)
        {
            try { await task; }
            catch (OperationCanceledException) { }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void Forget<T>(this UniTask<T> task) => new UniTask(task.AsTask()).Forget();
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder inner;
        public static UniTaskMethodBuilder Create() => new() { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> inner;
        public static UniTaskMethodBuilder<T> Create() => new() { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
