/*
 * Carries the state before and after a state machine change together with its transition value,
 * all fixed at construction.
 */
namespace NormeTra.UaServer;

using System;

public class StateMachineEventArgs<TState, TTransition> : EventArgs
{
    public StateMachineEventArgs(TState oldState, TState newState, TTransition transition)
    {
        this.OldState = oldState;
        this.NewState = newState;
        this.Transition = transition;
    }

    public TState OldState { get; }
    public TState NewState { get; }
    public TTransition Transition { get; }
}
