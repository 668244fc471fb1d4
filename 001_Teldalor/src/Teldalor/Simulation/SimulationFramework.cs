/*
 * Provides a per-step evaluation model for simulations. Cached values are computed lazily and
 * reused until flushed. State values are double-buffered, so Update computes every Next from
 * Current and Flush commits them, while Diff values record how much an expression changed between
 * Updates. Each instance registers itself with a global singleton manager in its constructor and
 * stays there until Remove, so a manager call drives all instances at once. Callers run
 * ManagerState.Update, read values, then ManagerCached.Flush and ManagerState.Flush.
 */
using Teldalor;
using System.Collections.Generic;
using System;

namespace Teldalor.Simulation {

    // ManagerCached
    public class ManagerCached {

        public static ManagerCached TheManagerCached = new ManagerCached();

        public void Add(ICached cached) {
            this.Cacheds.AddLast(cached);
        }

        public void Remove(ICached cached) {
            this.Cacheds.Remove(cached);
        }

        /// <summary>
        /// Invalidates every registered Cached. Adding or removing one while this loop runs throws,
        /// because LinkedList enumeration fails on modification.
        /// </summary>
        public void Flush() {
            foreach (ICached cached in this.Cacheds)
                cached.Flush();
        }

        private LinkedList<ICached> Cacheds = new LinkedList<ICached>();
    }

    public interface ICached {
        void Flush();
    }

    public class Cached<T> : ICached {
        
        public Cached(Func<T> funcValue) {
            this.FuncValue = funcValue;
            this.Calculated = false;
            
            ManagerCached.TheManagerCached.Add(this);
        }

        public void Remove() {
            ManagerCached.TheManagerCached.Remove(this);
        }

        public T v() {

            if (this.Calculated)
                return this.Value;
            
            else {
                // Set before FuncValue runs, so a recursive read of this same value during
                // evaluation returns the previous Value instead of recursing. If FuncValue throws,
                // the flag stays set and reads return the previous Value until Flush.
                this.Calculated = true;
                
                return this.Value = this.FuncValue();
            }
        }

        public static implicit operator T(Cached<T> x) {
            return x.v();
        }

        public void Flush() {
            this.Calculated = false;
        }

        private Func<T> FuncValue;
        private T Value;

        private bool Calculated;
    }
    
    // ManagerState
    public class ManagerState {

        public static ManagerState TheManagerState = new ManagerState();

        public void Add(IState state) {
            this.States.AddLast(state);
        }

        public void Remove(IState state) {
            this.States.Remove(state);
        }

        /// <summary>
        /// Computes every Next before any Current changes, so the results do not depend on
        /// registration order.
        /// </summary>
        public void Update() {
            foreach (IState state in this.States)
                state.Update();
        }

        public void Flush() {
            foreach (IState state in this.States)
                state.Flush();
        }

        private LinkedList<IState> States = new LinkedList<IState>();
    }
    
    public interface IState {
        void Update();

        void Flush();
    }

    public class State<T> : IState {
        
        /// <summary>
        /// Next starts as default(T), so Update must run before the first Flush, or Current becomes
        /// default.
        /// </summary>
        public State(T defaultValue, Func<T, T> funcState) {
            this.Current = defaultValue;
            this.FuncState = funcState;
            
            ManagerState.TheManagerState.Add(this);
        }

        public void Remove() {
            ManagerState.TheManagerState.Remove(this);
        }

        public T v() {
            return this.Current;
        }

        public static implicit operator T(State<T> x) {
            return x.v();
        }

        public void Update() {
            this.Next = this.FuncState(this.Current);
        }

        public void Flush() {
            this.Current = this.Next;
        }

        private Func<T, T> FuncState;
        private T Current;
        private T Next;
    }
    
    // ManagerDiff
    public class ManagerDiff {

        public static ManagerDiff TheManagerDiff = new ManagerDiff();

        public void Add(IDiff diff) {
            this.Diffs.AddLast(diff);
        }

        public void Remove(IDiff diff) {
            this.Diffs.Remove(diff);
        }

        public void Update() {
            foreach (IDiff diff in this.Diffs)
                diff.Update();
        }

        private LinkedList<IDiff> Diffs = new LinkedList<IDiff>();
    }
    
    public interface IDiff {
        void Update();
    }

    public class Diff<T> : IDiff {

        /// <summary>
        /// Subtraction for T, shared by every Diff&lt;T&gt; of the same T; it must be set before
        /// any Update.
        /// </summary>
        public static Func<T, T, T> FuncSub;
        
        public Diff(T defaultValue, Func<T> funcValue) {
            this.Old = defaultValue;
            this.FuncValue = funcValue;
            
            ManagerDiff.TheManagerDiff.Add(this);
        }

        public void Remove() {
            ManagerDiff.TheManagerDiff.Remove(this);
        }

        public T d() {
            return this._d;
        }

        public static implicit operator T(Diff<T> x) {
            return x.d();
        }

        /// <summary>
        /// The first Update measures against defaultValue. For example, Old = 5 and FuncValue() = 8
        /// give d() = 3, and Old becomes 8.
        /// </summary>
        public void Update() {
            T value = this.FuncValue();
            this._d = Diff<T>.FuncSub(value, this.Old);
            this.Old = value;
        }

        private Func<T> FuncValue;
        private T Old;
        private T _d;
    }
    
    // Merge
    public delegate T Bind<T>();
    
    // Misc
    public interface ISimulationRemovable {
        void RemoveSimulation();
    }

}
