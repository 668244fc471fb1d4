/*
 * Builds a state machine whose per-state values are computed lazily and whose state changes in two
 * steps. Initialize creates the shared registry before any machine, because the StateX constructor
 * appends itself to it through ManagerX.Add. GetCachedVar reads the current state's cached values.
 * Update picks Next from the first guard that returns true, and Flush then commits Next and clears
 * every cache.
 */
using System;
namespace Runtime {
	internal static class SharedState {
		internal static System.Collections.Generic.LinkedList<Simulation.StateX.IStateX> AllStates;
		internal static Microsoft.FSharp.Core.Unit UnitValue;
		internal static int Counter;
		public static void Initialize() {
			// Must be assigned before the StateX below is built, or its constructor would call
			// AddLast on null.
			AllStates = new System.Collections.Generic.LinkedList<Simulation.StateX.IStateX>();
			Simulation.StateX.StateX<byte> stateX1 = new Simulation.StateX.StateX<byte>(1);
			int x1 = 1;
			double x2 = 2d;
			bool a = false;
			bool b = false;
			bool c = false;
			stateX1.CachedVarsOfState[1] = new System.Collections.Generic.Dictionary<string, Simulation.StateX.CachedVarOfState>();
			// Computed on first read: y1 gives 1 + 1 = 2 and y2 gives 2.0 * 2 = 4.0; state 2 below
			// yields 2 and 6.0.
			stateX1.CachedVarsOfState[1]["y1"] = new Simulation.StateX.CachedVarOfState(new Simulation.StateX.Main.IntPlusOne(x1));
			stateX1.CachedVarsOfState[1]["y2"] = new Simulation.StateX.CachedVarOfState(new Simulation.StateX.Main.DoubleTimesTwo(x2));
			stateX1.CachedVarsOfState[2] = new System.Collections.Generic.Dictionary<string, Simulation.StateX.CachedVarOfState>();
			stateX1.CachedVarsOfState[2]["y1"] = new Simulation.StateX.CachedVarOfState(new Simulation.StateX.Main.IntPlusOneCopy(x1));
			stateX1.CachedVarsOfState[2]["y2"] = new Simulation.StateX.CachedVarOfState(new Simulation.StateX.Main.DoubleTimesThree(x2));
			stateX1.Jumps[1] = new System.Collections.Generic.List<System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>>();
			// Each guard copies its bool when built, so later changes to a, b or c do not reach
			// it; with all three false, Update keeps the current state.
			stateX1.Jumps[1].Add(new System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>(new Simulation.StateX.Main.ReturnFlagA(a), 2));
			stateX1.Jumps[1].Add(new System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>(new Simulation.StateX.Main.ReturnFlagB(b), 1));
			stateX1.Jumps[2] = new System.Collections.Generic.List<System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>>();
			stateX1.Jumps[2].Add(new System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>(new Simulation.StateX.Main.ReturnFlagC(a), 1));
			stateX1.Jumps[2].Add(new System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, byte>(new Simulation.StateX.Main.ReturnFlagD(c), 2));
			UnitValue = null;
		}
		public static void Main() {
			Initialize();
		}
	}
}
namespace Simulation.StateX {
	[System.Serializable]
	public class CachedVarOfState {
		public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> FuncValue;
		[Microsoft.FSharp.Core.DefaultValue]
		public object Value;
		public bool Calculated;
		public CachedVarOfState(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> funcValue) {
			FuncValue = funcValue;
			Calculated = false;
		}
		/// <summary>
		/// The function runs only on the first call after construction or after Flush, and later
		/// calls return the stored Value.
		/// </summary>
		public object GetValue() {
			if (!Calculated) {
				Calculated = true;
				Value = FuncValue.Invoke(null);
			}
			return Value;
		}
		public void Flush() {
			Calculated = false;
		}
	}
	[System.Serializable]
	public partial class StateX<S> : IStateX {
		/// <summary>
		/// GetCachedVar and Update index this and Jumps with Current directly, so a state with no
		/// entry throws KeyNotFoundException.
		/// </summary>
		public System.Collections.Generic.Dictionary<S, System.Collections.Generic.Dictionary<string, CachedVarOfState>> CachedVarsOfState;
		public System.Collections.Generic.Dictionary<S, System.Collections.Generic.List<System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, S>>> Jumps;
		public S Current;
		[Microsoft.FSharp.Core.DefaultValue]
		public S Next;
		internal int initState;
		public StateX(S defaultValue) {
			CachedVarsOfState = new System.Collections.Generic.Dictionary<S, System.Collections.Generic.Dictionary<string, CachedVarOfState>>();
			Jumps = new System.Collections.Generic.Dictionary<S, System.Collections.Generic.List<System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, S>>>();
			Current = defaultValue;
			initState = 1;
			ManagerX.Add(this);
		}
		public object GetCachedVar(string nameCachedVar) {
			if (initState < 1) {
				Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return CachedVarsOfState[Current][nameCachedVar].GetValue();
		}
		public void Update() {
			// Guards are tried in list order and the first true one wins; in state 1 with both a
			// and b true, Next becomes 2.
			foreach (System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>, S> jump in Jumps[Current]) {
				if (jump.Item1.Invoke(null)) {
					Next = jump.Item2;
					return;
				}
			}
			Next = Current;
		}
		public void Flush() {
			// Caches of every state are cleared, not only the one just left, so any value read
			// after this step is recomputed.
			Current = Next;
			foreach (System.Collections.Generic.Dictionary<string, CachedVarOfState> cachedVarsOfState in CachedVarsOfState.Values) {
				foreach (CachedVarOfState cachedVarOfState in cachedVarsOfState.Values) {
					cachedVarOfState.Flush();
				}
			}
		}
	}
}
