/*
 * Tests the StateX machine by running the assembly's entry point, which must leave exactly one
 * machine in ManagerX.AllStateX, then stepping it with Update and Flush. Jumps maps a state to a
 * list of condition and target pairs, and CachedVarsOfState maps a state to named values read
 * through GetCachedVar.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.StateX;
using Xunit;

namespace Tests {

    // Part 004
    public class StateXFSharpTests {

        private static StateX<byte> Start() {
            // Assert.Single fails if the entry point registered no machine or more than one.
            typeof(ManagerX).Assembly.EntryPoint.Invoke(null, null);
            return (StateX<byte>)Assert.Single(ManagerX.AllStateX);
        }

        [Fact]
        public void StartBuildsOneMachineInStateOne() {
            StateX<byte> machine = Start();
            Assert.Equal((byte)1, machine.Current);
            Assert.Equal(2, machine.GetCachedVar("y1"));
            Assert.Equal(4.0, machine.GetCachedVar("y2"));
        }

        [Fact]
        public void JumpShowsAfterFlushAndCachedVarsAreComputedOncePerStep() {
            StateX<byte> machine = Start();
            int calls = 0;
            // Each evaluation of count increments calls, which shows how often it is computed.
            machine.CachedVarsOfState[2]["count"] = new CachedVarOfState(FSharpFunc<Unit, object>.FromConverter(_ => ++calls));
            machine.Update();
            machine.Flush();
            Assert.Equal((byte)1, machine.Current);

            // Putting an always-true condition first makes state 1 jump to 2 on the next step.
            machine.Jumps[1].Insert(0, Tuple.Create(FSharpFunc<Unit, bool>.FromConverter(_ => true), (byte)2));
            machine.Update();
            // Update decides the jump, but Current changes only at Flush.
            Assert.Equal((byte)1, machine.Current);
            machine.Flush();
            Assert.Equal((byte)2, machine.Current);
            // In state 2, y2 reads 6.0, where it read 4.0 in state 1.
            Assert.Equal(6.0, machine.GetCachedVar("y2"));
            Assert.Equal(1, machine.GetCachedVar("count"));
            // A second read in the same step is cached and stays 1.
            Assert.Equal(1, machine.GetCachedVar("count"));
            machine.Update();
            machine.Flush();
            // The next step recomputes count.
            Assert.Equal(2, machine.GetCachedVar("count"));
        }
    }
}
