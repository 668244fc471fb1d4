/*
 * Creates one double-buffered int, stages an incremented value, commits every registered buffer,
 * prints the committed value and then never returns.
 */
using System;
using System.IO;
using Microsoft.FSharp.Core;
using Simulation;

public static class Program
{
    public static Unit main
    {
        get { return Runtime.Driver.MainResult; }
    }

    public static void Main()
    {
        Runtime.Driver.Run();
    }
}

namespace Runtime
{
    internal static class Driver
    {
        internal static Unit MainResult;

        public static void Run()
        {
            var d = new Dual<int>(0);
            d.Next = d.Current + 1;
            // This copies Next into Current: Current goes from 0 to 1, so 1 is printed; without
            // the Flush, 0 would print.
            ManagerDual.Flush();

            ExtraTopLevelOperators.PrintFormat<FSharpFunc<int, Unit>>(new PrintfFormat<FSharpFunc<int, Unit>, TextWriter, Unit, Unit, int>("%d")).Invoke(d.Current);
            while (true)
            {
            }
        }
    }
}
