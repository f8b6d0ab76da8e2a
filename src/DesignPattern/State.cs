/*
 * Runs one active state at a time from a table of keyed states, each with enter, run and exit
 * steps. Callers Add states, switch with SetState, then call Execute repeatedly to run the current
 * state's step.
 */
using System;
using System.Collections.Generic;

namespace Seal.DesignPattern
{
	public class StateMachine<T>
	{
		#region Field
		private State CurrentState;
		Dictionary<T, State> StateTable = new Dictionary<T, State>();
		#endregion

		#region State Class
		class State
		{
			private readonly Action EnterAction;
			private readonly Action ExecuteAction;
			private readonly Action ExitAction;

			/// <summary>
			/// Missing steps become empty actions, so Enter, Execute and Exit can always be called
			/// without null checks.
			/// </summary>
			public State(Action enter = null, Action execute = null, Action exit = null)
			{
				EnterAction = enter ?? (() => { });
				ExecuteAction = execute ?? (() => { });
				ExitAction = exit ?? (() => { });
			}

			public void Enter() => EnterAction();

			public void Execute() => ExecuteAction();

			public void Exit() => ExitAction();
		}

		#endregion

		#region Method
		public void Add(T key, Action enterAction = null, Action execAction = null, Action exitAction = null)
		{
			StateTable.Add(key, new State(enterAction, execAction, exitAction));
		}

		public bool isEnable()
		{
			return CurrentState != null;
		}

		public void SetState(T key)
		{
			if (CurrentState != null)
			{
				CurrentState.Exit();
			}
			// A key that was never added throws on lookup, and that exception, like one thrown by
			// an enter step, is caught here, leaving no current state so Execute does nothing.
			try
			{
				CurrentState = StateTable[key];
				CurrentState.Enter();
			}
			catch
			{
				CurrentState = null;
			}

		}

		public void Execute()
		{
			if (CurrentState == null) return;

			CurrentState.Execute();
		}

		public void Exit()
		{
			if(CurrentState == null) return;

			CurrentState.Exit();
		}

		public void Clear()
		{
			StateTable.Clear();
			CurrentState = null;
		}
		#endregion
	}
}
