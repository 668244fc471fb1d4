using System.Collections.Generic;

namespace Simulation
{
    public static class ManagerDual
    {
        /// <summary>
        /// Returns the same shared list every time, so changes made by callers alter the registry
        /// itself.
        /// </summary>
        public static LinkedList<IDual> Duals
        {
            get { return Runtime.DualRegistry.Duals; }
        }
    }
}

namespace Runtime
{
    internal static class DualRegistry
    {
        internal static readonly LinkedList<Simulation.IDual> Duals = new LinkedList<Simulation.IDual>();
    }
}
