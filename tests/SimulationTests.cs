/*
 * Tests two double-buffered value libraries: the C# Dual, whose Next becomes Current only at
 * ManagerDual.Flush, and the Cached, State and Diff types under the SimulationFSharp alias. The
 * alias types are stepped by looping over the shared registries ManagerCached.Cacheds,
 * ManagerState.States and ManagerDiff.Diffs and calling Flush or Update on each item. The tests
 * reach their own objects only through those loops, so they rely on each constructor adding the
 * object to its registry. Remove takes it out again. Functions are passed as FSharpFunc values
 * built from C# lambdas.
 */
extern alias SimulationFSharp;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.FSharp.Core;
using Simulation;
using Xunit;
using Cacheds = SimulationFSharp::Simulation;

namespace Tests {

    // Part 002
    public class DualTests {

        [Fact]
        public void DualReadsOldValueUntilFlushAndNotAfterRemove() {
            var dual = new Dual<int>(5);
            dual.Next = 7;
            // Writing Next leaves Current at 5 until the flush publishes 7.
            Assert.Equal(5, dual.Current);
            ManagerDual.Flush();
            Assert.Equal(7, dual.Current);
            // After Remove the flush no longer reaches this Dual, so the 9 written to Next never
            // shows and Current stays 7.
            dual.Remove();
            dual.Next = 9;
            ManagerDual.Flush();
            Assert.Equal(7, dual.Current);
        }
    }

    // Part 003, stepped through its module registries
    public class SimulationFSharpTests {

        [Fact]
        public void CachedComputesOnceUntilFlushedAndRemoveUnregisters() {
            int calls = 0;
            // The function returns the new call count, so each value read shows how many times it
            // has run.
            var cached = new Cacheds.Cached<int>(FSharpFunc<Unit, int>.FromConverter(_ => ++calls));
            Assert.Equal(1, cached.GetValue());
            // The second read returns the cached 1 without calling the function again.
            Assert.Equal(1, cached.GetValue());
            // Flushing every registered Cached clears this cache, so the next read recomputes and
            // gives 2.
            foreach (Cacheds.ICached item in Cacheds.ManagerCached.Cacheds)
                item.Flush();
            Assert.Equal(2, cached.GetValue());
            cached.Remove();
            Assert.DoesNotContain(cached, Cacheds.ManagerCached.Cacheds);
        }

        [Fact]
        public void StateUpdatesFromOldValuesAndFlushPublishes() {
            Cacheds.State<int> a = null, b = null;
            // Each update reads the other's current value; the variables start null so both
            // lambdas can capture them before the objects exist.
            a = new Cacheds.State<int>(1, FSharpFunc<int, int>.FromConverter(_ => b.GetCurrent()));
            b = new Cacheds.State<int>(2, FSharpFunc<int, int>.FromConverter(_ => a.GetCurrent()));
            // Update computes next values from current ones: a gets b's 2 and b gets a's
            // still-unchanged 1, while a's current stays 1.
            foreach (Cacheds.IState item in Cacheds.ManagerState.States)
                item.Update();
            Assert.Equal(1, a.GetCurrent());
            foreach (Cacheds.IState item in Cacheds.ManagerState.States)
                item.Flush();
            // Because both updates read old values, Flush swaps them to 2 and 1 rather than
            // leaving both at 2.
            Assert.Equal(new[] { 2, 1 }, new[] { a.GetCurrent(), b.GetCurrent() });
            a.Remove();
            b.Remove();
        }

        [Fact]
        public void DiffGivesNewReadingMinusPrevious() {
            var readings = new Queue<int>(new[] { 4, 10 });
            // Starts at 1, takes readings 4 and then 10 from the queue, and subtracts with the
            // given function.
            var diff = new Cacheds.Diff<int>(1, FSharpFunc<Unit, int>.FromConverter(_ => readings.Dequeue()),
                FuncConvert.FromFunc<int, int, int>((x, y) => x - y));
            foreach (Cacheds.IDiff item in Cacheds.ManagerDiff.Diffs)
                item.Update();
            // First update: reading 4 minus the initial 1 gives 3.
            Assert.Equal(3, diff.GetDifference());
            foreach (Cacheds.IDiff item in Cacheds.ManagerDiff.Diffs)
                item.Update();
            // Second update: reading 10 minus the previous reading 4 gives 6.
            Assert.Equal(6, diff.GetDifference());
            diff.Remove();
        }

        [Fact]
        public void RemoveSimulationThroughTheInterfaceNamesTheDerivedClass() {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured to read what RemoveSimulation prints and is restored in
            // finally even if the call throws.
            Console.SetOut(output);
            try {
                ((Cacheds.ISimulationRemovable)new SimulationFSharp::Program.RemovableDerived()).RemoveSimulation();
            }
            finally {
                Console.SetOut(console);
            }
            // The expected text is the runtime class name followed by a newline, even though the
            // call went through the interface.
            Assert.Equal("RemovableDerived" + Environment.NewLine, output.ToString());
        }
    }
}
