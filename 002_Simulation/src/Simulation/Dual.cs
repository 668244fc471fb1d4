/*
 * Keeps a value in two slots: Next takes writes while Current is read, until ManagerDual.Flush
 * copies Next over Current. Each instance registers itself when constructed.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Simulation
{
    [Serializable]
    public class Dual<T> : IDual
    {
        public Dual(T defaultValue)
        {
            _Current = defaultValue;
            ManagerDual.Add(this);
        }


        public T Current
        {
            get { return _Current; }
        }


        public T Next
        {
            set { _Next = value; }
        }


        public void Remove()
        {
            ManagerDual.Remove(this);
        }


        #region IDual Members


        /// <summary>
        /// If Next was never assigned, this overwrites the constructor's value with default(T).
        /// </summary>
        void IDual.Flush()
        {
            _Current = _Next;
        }


        #endregion


        public T _Current;
        [DefaultValue]
        public T _Next;
    }
}
