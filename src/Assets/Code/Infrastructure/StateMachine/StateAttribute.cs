/*
 * Tags a state class with its key and context types; StateMachine creates one instance of each
 * matching class.
 */
using System;

namespace Code.Infrastructure.StateMachine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StateAttribute : Attribute
    {
        public Type StateType { get; }
        public Type ContextType { get; }

        public StateAttribute(Type stateType, Type contextType)
        {
            StateType = stateType;
            ContextType = contextType;
        }
    }
}
