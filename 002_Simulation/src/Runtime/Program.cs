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
            // Current is read before the step, so it is 0 here and the pending value is 1.
            d.Next = d.Current + 1;
            ManagerDual.Flush();

            // Prints the flushed value, 1, as an integer using the "%d" format.
            Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormat<Microsoft.FSharp.Core.FSharpFunc<System.Int32, Microsoft.FSharp.Core.Unit>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<System.Int32, Microsoft.FSharp.Core.Unit>, TextWriter, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, Int32>("%d")).Invoke(d.Current);
            // This loop never exits, so Run never returns.
            while (true)
            {
            }
        }
    }
}
