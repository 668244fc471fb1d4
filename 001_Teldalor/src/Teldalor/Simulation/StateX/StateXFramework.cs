/*
 * Runs finite-state machines in the same two phases as State: ManagerX.Update lets every StateX
 * choose its Next state, and ManagerX.Flush commits it. Transitions are listed per state in Jumps
 * as condition and target pairs. Each state can also carry named, lazily computed values in
 * CachedVarsOfState, which are read through GetCachedVar for the current state and invalidated on
 * every Flush.
 */
using System.Collections.Generic;
using System;
using Teldalor;

namespace Teldalor.Simulation.StateX {

    /// <summary>
    /// Untyped counterpart of Cached&lt;T&gt; that is not registered with any manager; the StateX
    /// that holds it flushes it.
    /// </summary>
    public class CachedVarOfState {

        private Func<object> FuncValue;
        private object Value;

        private bool Calculated;

        public CachedVarOfState(
            Func<object> funcValue
        ) {
            this.FuncValue = funcValue;
            this.Calculated = false;
        }

        public object v()
        {
            if (this.Calculated)
                return this.Value;
            
            else
            {
                this.Calculated = true;

                return this.Value = FuncValue();
            }
        }

        public void Flush() {
            this.Calculated = false;
        }

    }

    public class ManagerX {
        
        public static ManagerX TheManagerX = new ManagerX();

        public void Add(IStateX stateX) {
            this.AllStateX.AddLast(stateX);
        }

        public void Remove(IStateX stateX) {
            this.AllStateX.Remove(stateX);
        }

        public void Update() {
            foreach (var stateX in this.AllStateX)
                stateX.Update();
        }
        
        public void Flush() {
            foreach (var stateX in this.AllStateX)
                stateX.Flush();
        }


        private LinkedList<IStateX> AllStateX = new LinkedList<IStateX>();

    }

    public interface IStateX {

        void Update();

        void Flush();

    }
    
    public class StateX<S> : IStateX {
        
        public StateX(S defaultValue) {
            this.Current = defaultValue;

            ManagerX.TheManagerX.Add(this);
        }

        private void Remove() {
            ManagerX.TheManagerX.Remove(this);
        }

        public void Update() {
            // The first true condition in list order wins. A current state with no Jumps entry
            // makes the indexer throw KeyNotFoundException.
            foreach (var jump in this.Jumps[this.Current])
                if (jump._1())
                {
                    this.Next = jump._2;
                    return;
                }

            //All jumps were false
            this.Next = this.Current;
        }

        public void Flush() {
            this.Current = this.Next;

            // Invalidates the cached values of all states, not only the one just left or entered.
            foreach (var CachedVarsOfState in this.CachedVarsOfState)
                foreach (var CachedVarOfState in CachedVarsOfState.Value)
                    CachedVarOfState.Value.Flush();
        }
        
        public object GetCachedVar(string nameCachedVar) {
            // Throws KeyNotFoundException if the current state or the name has no entry.
            return this.CachedVarsOfState[this.Current][nameCachedVar].v();
        }

        public S Current;
        public S Next;
        public Dictionary<S, Dictionary<string, CachedVarOfState>> CachedVarsOfState
            = new Dictionary<S, Dictionary<string, CachedVarOfState>>();
        public Dictionary<S, List<Tuple<Func<bool>,S>>> Jumps 
            = new Dictionary<S, List<Tuple<Func<bool>,S>>>();
    }

}
