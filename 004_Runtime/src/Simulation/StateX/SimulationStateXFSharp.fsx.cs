/*
 * Supplies the function objects the state machine is wired with, plus the registry that machines
 * join when constructed. Each class under Main is an F# function from unit that stores its
 * argument when built and, when invoked, ignores the input and returns a boxed number for a cached
 * variable or the stored bool for a jump guard. ManagerX has no storage of its own and works on
 * the list held in Runtime.SharedState, so that list must exist before any StateX is created.
 */
using System;
namespace Simulation.StateX {
	public static class Main {
		public static Microsoft.FSharp.Core.Unit Startup {
			get {
				// Initialize sets this to null, which is how F# represents the unit value.
				return Runtime.SharedState.UnitValue;
			}
		}
		[System.Serializable]
		internal class IntPlusOne : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> {
			public int Operand;
			internal IntPlusOne(int operand) {
				this.Operand = operand;
			}
			public override object Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				// The int is boxed to object, so callers of GetCachedVar must unbox it; with
				// operand 1 this returns 2.
				return Operand + 1;
			}
		}
		[System.Serializable]
		internal class DoubleTimesTwo : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> {
			public double Operand;
			internal DoubleTimesTwo(double operand) {
				this.Operand = operand;
			}
			public override object Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Operand * 2d;
			}
		}
		[System.Serializable]
		internal class IntPlusOneCopy : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> {
			public int Operand;
			internal IntPlusOneCopy(int operand) {
				this.Operand = operand;
			}
			public override object Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Operand + 1;
			}
		}
		[System.Serializable]
		internal class DoubleTimesThree : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, object> {
			public double Operand;
			internal DoubleTimesThree(double operand) {
				this.Operand = operand;
			}
			public override object Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Operand * 3d;
			}
		}
		[System.Serializable]
		internal class ReturnFlagA : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> {
			public bool Flag;
			internal ReturnFlagA(bool flag) {
				this.Flag = flag;
			}
			public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				// Flag is a public field, so setting it after construction makes this guard fire
				// on the next Update.
				return Flag;
			}
		}
		[System.Serializable]
		internal class ReturnFlagB : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> {
			public bool Flag;
			internal ReturnFlagB(bool flag) {
				this.Flag = flag;
			}
			public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Flag;
			}
		}
		[System.Serializable]
		internal class ReturnFlagC : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> {
			public bool Flag;
			internal ReturnFlagC(bool flag) {
				this.Flag = flag;
			}
			public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Flag;
			}
		}
		[System.Serializable]
		internal class ReturnFlagD : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> {
			public bool Flag;
			internal ReturnFlagD(bool flag) {
				this.Flag = flag;
			}
			public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0) {
				return Flag;
			}
		}
	}
	public static partial class ManagerX {
		public static System.Collections.Generic.LinkedList<IStateX> AllStateX {
			get {
				// Null until SharedState.Initialize has run.
				return Runtime.SharedState.AllStates;
			}
		}
		public static void Add(IStateX stateX) {
			AllStateX.AddLast(stateX);
		}
	}
}
namespace Simulation.StateX {
	/// <summary>
	/// Update decides the next state without changing the current one and Flush commits it, so
	/// every registered machine can decide before any of them moves.
	/// </summary>
	public interface IStateX {
		void Update();
		void Flush();
	}
}
