/*
 * Keeps three kinds of simulation value in shared global lists so that code walking those lists
 * can flush or update every instance together. Cached memoizes the result of a function until it
 * is flushed, State computes its next value from its current one in two phases, and Diff records
 * how much a sampled value changed since its last update. Each constructor appends the new object
 * to its list in ManagerLists, reached through ManagerCached, ManagerState or ManagerDiff, and
 * Remove takes it out again. Main goes through EntryLauncher.Launch to main, which calls
 * RemoveSimulation on one RemovableDerived object through three static types.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Simulation;

namespace Simulation
{
    /// <summary>
    /// Computes FuncValue on the first GetValue and returns that same result on later calls until
    /// ICached.Flush clears Calculated.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public class Cached<T> : ICached
    {
        public FSharpFunc<Unit, T> FuncValue;
        [DefaultValue]
        public T Value;
        public bool Calculated;
        /// <summary>
        /// Set to 1 during construction; every member fails through FailInit while it is still
        /// below 1, that is, before the constructor has reached that assignment.
        /// </summary>
        internal int InitState;
        public Cached(FSharpFunc<Unit, T> funcValue)
        {
            this.FuncValue = funcValue;
            this.Calculated = false;
            this.InitState = 1;
            // Registering in the constructor keeps each instance in the shared list, and reachable
            // from it, until Remove is called.
            ManagerCached.Cacheds.AddLast(this);
        }

        /// <summary>
        /// LinkedList.Remove drops the first matching node and returns false if the object is no
        /// longer listed, so a second call has no effect.
        /// </summary>
        public void Remove()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            ManagerCached.Cacheds.Remove(this);
        }

        public T GetValue()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (this.Calculated)
            {
                return this.Value;
            }
            // The flag is set before FuncValue runs, so a nested GetValue made from inside
            // FuncValue returns the current Value instead of recursing.
            this.Calculated = true;
            this.Value = this.FuncValue.Invoke(null);
            return this.Value;
        }

        /// <summary>
        /// Only the flag is cleared; the old Value stays stored until the next GetValue replaces
        /// it.
        /// </summary>
        void ICached.Flush()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            this.Calculated = false;
        }
    }

    /// <summary>
    /// Steps a value in two phases. With Current 3 and FuncState adding 1, Update sets Next to 4
    /// while GetCurrent still returns 3; after Flush it returns 4. Calling Update on every
    /// registered state before Flush on any lets GetCurrent calls made during the updates see the
    /// previous step's values.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public class State<T> : IState
    {
        public FSharpFunc<T, T> FuncState;
        public T Current;
        [DefaultValue]
        public T Next;
        internal int InitState;
        public State(T defaultValue, FSharpFunc<T, T> funcState)
        {
            this.FuncState = funcState;
            this.Current = defaultValue;
            this.InitState = 1;
            ManagerState.States.AddLast(this);
        }

        public void Remove()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            ManagerState.States.Remove(this);
        }

        public T GetCurrent()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.Current;
        }

        void IState.Update()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            this.Next = this.FuncState.Invoke(this.Current);
        }

        /// <summary>
        /// Before the first Update, Next holds the default of T, so an early Flush would replace
        /// Current with that default.
        /// </summary>
        void IState.Flush()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            this.Current = this.Next;
        }
    }

    /// <summary>
    /// Samples FuncValue on each Update and stores the change since the previous sample. The first
    /// Update measures against the defaultValue given to the constructor, and GetDifference returns
    /// the default of T until then.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public class Diff<T> : IDiff
    {
        [DefaultValue]
        internal FSharpFunc<T, FSharpFunc<T, T>> SubtractFunc;
        public FSharpFunc<Unit, T> FuncValue;
        public T Old;
        [DefaultValue]
        public T Difference;
        internal int InitState;
        /// <summary>
        /// Reads and writes the same curried subtraction stored in SubtractFunc.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal FSharpFunc<T, FSharpFunc<T, T>> FuncSub
        {
            get
            {
                return SubtractFunc;
            }
            set
            {
                SubtractFunc = value;
            }
        }
        public Diff(T defaultValue, FSharpFunc<Unit, T> funcValue, FSharpFunc<T, FSharpFunc<T, T>> funcSub)
        {
            this.FuncValue = funcValue;
            this.Old = defaultValue;
            // Each Diff keeps its own subtraction.
            SubtractFunc = funcSub;
            this.InitState = 1;
            ManagerDiff.Diffs.AddLast(this);
        }

        public void Remove()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            ManagerDiff.Diffs.Remove(this);
        }

        public T GetDifference()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            return this.Difference;
        }

        void IDiff.Update()
        {
            if (this.InitState < 1)
            {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            T value = this.FuncValue.Invoke(null);
            // The curried call passes the new value first, then Old; with Old 10, a sample of 13
            // and subtraction a - b, Difference becomes 3 and Old becomes 13 for the next step.
            this.Difference = FSharpFunc<T, T>.InvokeFast<T>(SubtractFunc, value, this.Old);
            this.Old = value;
        }
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Program
{
    /// <summary>
    /// Each call prints RemovableDerived, because GetType reports the runtime type whatever static
    /// type is used to reach the single non-virtual RemoveSimulation. Neither TArg nor the argument
    /// is read.
    /// </summary>
    public static void main<TArg>(TArg unused)
    {
        RemovableDerived derived = new RemovableDerived();
        derived.RemoveSimulation();
        RemovableBase removableBase = derived;
        removableBase.RemoveSimulation();
        ISimulationRemovable removable = derived;
        removable.RemoveSimulation();
        while (true)
        {
        }
    }

    public static void Main()
    {
        Bootstrap.EntryLauncher.Launch();
    }

    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class RemovableBase : ISimulationRemovable
    {
        public void RemoveSimulation()
        {
            Console.WriteLine(this.GetType().Name);
        }
    }

    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class RemovableDerived : RemovableBase
    {
    }
}

namespace Bootstrap
{
    internal static class EntryLauncher
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int StartupCount;

        /// <summary>
        /// Supplies int as the type argument and 0 as the ignored argument of main.
        /// </summary>
        public static void Launch()
        {
            Program.main<int>(0);
        }
    }
}

namespace Simulation
{
    /// <summary>
    /// The three manager modules only expose the lists held by ManagerLists, so every read of a
    /// given property yields the same list instance.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ManagerDiff
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static LinkedList<IDiff> Diffs
        {
            get
            {
                return Bootstrap.ManagerLists.DiffList;
            }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ManagerState
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static LinkedList<IState> States
        {
            get
            {
                return Bootstrap.ManagerLists.StateList;
            }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ManagerCached
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static LinkedList<ICached> Cacheds
        {
            get
            {
                return Bootstrap.ManagerLists.CachedList;
            }
        }
    }
}

namespace Bootstrap
{
    internal static class ManagerLists
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LinkedList<ICached> CachedList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LinkedList<IState> StateList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LinkedList<IDiff> DiffList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;
        /// <summary>
        /// The static constructor creates all three lists before ManagerLists is first used, so the
        /// manager getters never return null.
        /// </summary>
        static ManagerLists()
        {
            CachedList = new LinkedList<ICached>();
            StateList = new LinkedList<IState>();
            DiffList = new LinkedList<IDiff>();
        }
    }
}

namespace Simulation
{
    /// <summary>
    /// Flush marks a cached value stale so that its next read recomputes it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ICached
    {
        void Flush();
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IDiff
    {
        void Update();
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ISimulationRemovable
    {
        void RemoveSimulation();
    }

    /// <summary>
    /// Splits a step into Update, which computes the next value without publishing it, and Flush,
    /// which publishes it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IState
    {
        void Update();
        void Flush();
    }
}
