/*
 * Finds by reflection every class in this assembly tagged with State for this key and context
 * type, creates each one with the context, and indexes them by MyState. SwitchState awaits the
 * current state's exit, then the next state's entry, and only then records the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.StateMachine
{
    public class StateMachine<TState, TContext>
    {
        private readonly Dictionary<TState, BaseState<TState, TContext>> _states;

        public TState CurrentState { get; private set; }
        public TState NextState { get; private set; }
        public BaseState<TState, TContext> CurrentBaseState { get; private set; }

        public StateMachine(TContext context)
        {
            // Each state needs a public constructor that takes the context; two states with the
            // same MyState make ToDictionary throw.
            _states = typeof(StateMachine<,>).Assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<StateAttribute>() is { } state &&
                            state.StateType == typeof(TState) && state.ContextType == typeof(TContext))
                .Select(t => (BaseState<TState, TContext>)Activator.CreateInstance(t, context))
                .ToDictionary(s => s.MyState);
        }

        public async UniTask SwitchState(TState nextState)
        {
            // NextState is set first, so during the exit and entry it names the target while
            // CurrentState still names the old state.
            NextState = nextState;
            if (CurrentBaseState != null)
                await CurrentBaseState.ExitState();

            // An unknown key throws KeyNotFoundException after the old state has already exited.
            var next = _states[nextState];
            await next.EnterState();
            CurrentState = nextState;
            CurrentBaseState = next;
        }
    }
}
