/*
 * Keeps one process-wide list of buffers in DualRegistry and commits them in registration order.
 * Dual adds itself on construction, and Remove takes it out.
 */
using System.Collections.Generic;

namespace Simulation
{
    public static class ManagerDual
    {
        public static LinkedList<IDual> Duals
        {
            get { return Runtime.DualRegistry.Duals; }
        }


        public static void Add(IDual dual)
        {
            Duals.AddLast(dual);
        }


        public static void Remove(IDual dual)
        {
            // This removes only the first matching entry and does nothing if the entry is absent.
            Duals.Remove(dual);
        }


        public static void Flush()
        {
            // Adding or removing a Dual inside this loop changes the list during enumeration,
            // which throws InvalidOperationException.
            foreach (IDual dual in Duals)
                dual.Flush();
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
