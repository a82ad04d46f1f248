/*
 * Base for states: it holds the shared context, names the key it serves, and has async enter and
 * exit hooks that the machine awaits.
 */
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.StateMachine
{
    public abstract class BaseState<TState, TContext>
    {
        protected readonly TContext Context;

        protected BaseState(TContext context)
        {
            Context = context;
        }

        public abstract TState MyState { get; }
        public abstract UniTask EnterState();
        public abstract UniTask ExitState();
    }
}
