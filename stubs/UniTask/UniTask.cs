// Stand-in for Cysharp's UniTask (Cysharp.Threading.Tasks): UniTask and UniTask<T> over .NET tasks, resumed on the
// engine's frame thread; Yield resumes on the next frame. Only the members the game calls.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        /// <summary>
        /// Because it is backed by a Task, it can be awaited more than once here; a real UniTask
        /// may be awaited only once.
        /// </summary>
        private readonly Task _task;

        public UniTask(Task task) { _task = task; }

        public static UniTask CompletedTask => default;

        public Task AsTask() => _task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => AsTask().GetAwaiter();

        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        /// <summary>
        /// timing is ignored here; the real Yield uses it to pick the player loop phase that
        /// resumes it.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return new UniTask(Task.FromCanceled(cancellationToken));
            var source = new TaskCompletionSource();
            var registration = cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            Engine.AddContinuation(() =>
            {
                registration.Dispose();
                source.TrySetResult();
            });
            return new UniTask(source.Task);
        }

        public static UniTask WaitUntilCanceled(CancellationToken cancellationToken, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var source = new TaskCompletionSource();
            cancellationToken.Register(() => source.TrySetResult());
            return new UniTask(source.Task);
        }

        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        /// <summary>
        /// A default UniTask&lt;T&gt; has no task here, so awaiting it throws; in the real library
        /// it is already complete with default(T).
        /// </summary>
        private readonly Task<T> _task;

        public UniTask(Task<T> task) { _task = task; }

        public Task<T> AsTask() => _task;
        public TaskAwaiter<T> GetAwaiter() => _task.GetAwaiter();
        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task._task);
    }

    public static class UniTaskExtensions
    {
        public static async UniTask<bool> SuppressCancellationThrow(this UniTask task)
        {
            try
            {
                await task;
                return false;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
        }

        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken) =>
            new UniTask(task.AsTask().WaitAsync(cancellationToken));

        public static void Forget(this UniTask task) =>
            task.AsTask().ContinueWith(t =>
            {
                if (t.IsFaulted) Debug.LogException(t.Exception!.InnerException);
            }, TaskContinuationOptions.ExecuteSynchronously);

        public static UniTask AsUniTask(this Task task) => new UniTask(task);

        /// <summary>
        /// Reads Result at once, so a failed handle yields its default result here, while the real
        /// extension throws the operation's exception.
        /// </summary>
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle) => new UniTask<T>(Task.FromResult(handle.Result));
        public static TaskAwaiter<T> GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();
        /// <summary>
        /// Completes at once here; the real awaiter waits until the operation is done.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation) => Task.CompletedTask.GetAwaiter();
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder;

        public static AsyncUniTaskMethodBuilder Create() => new() { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> _builder;

        public static AsyncUniTaskMethodBuilder<T> Create() => new() { _builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => _builder.SetResult(result);
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
